/*
 * Celebrates a newly unlocked custom creature. Pressing close plays a 1.4 s sequence. The creature
 * grows to 5× while fading out, jumps to the end position, then shrinks back and fades in while
 * the black overlay fades out. It then shakes, and the popup hides when the sequence ends.
 * isClosing blocks a second sequence, and PrepareBeforeShowPopUp restores the flag, the hidden
 * objects, the start position and the overlay alpha.
 */
using UnityEngine;
using DG.Tweening;

public class CustomCreatureUnlockedPopUp : PopUp
{
    public tk2dBaseSprite blackOverlaySprite;
    public Transform animationEndPosition;
    public CustomCreatureUI customCreatureUI;
    public GameObject[] objectsToHide;

    private Vector3 animationStartPosition;
    private bool isClosing;

    public override bool Init()
    {
        if (base.Init())
        {
            // Read once at Init so each show can undo the move made by the closing animation.
            this.animationStartPosition = this.customCreatureUI.transform.localPosition;
            return true;
        }

        return false;
    }

    protected override void CloseButtonClickHandler()
    {
        // Extra clicks while the sequence runs are ignored; the flag is cleared only in
        // PrepareBeforeShowPopUp.
        if (this.isClosing)
        {
            return;
        }

        this.isClosing = true;

        for (int i = 0; i < this.objectsToHide.Length; i++)
        {
            this.objectsToHide[i].SetActiveWithCheck(false);
        }

        // Each Join runs alongside the step appended just before it. The phases last 0.5 s, 0.5 s
        // and 0.4 s, and the position jump falls between the first two, while the creature is
        // invisible.
        DOTween.Sequence()
            .Append(this.customCreatureUI.transform.DOScale(new Vector3(5f, 5f, 1f), 0.5f)
                .SetEase(Ease.InQuart))
            .Join(this.customCreatureUI.GetAlphaTween(0f, 0.5f)
                .SetEase(Ease.InQuart))
            .AppendCallback(() =>
            {
                this.customCreatureUI.transform.localPosition = this.animationEndPosition.localPosition;
            })
            .Append(this.customCreatureUI.transform.DOScale(Vector3.one, 0.5f)
                .SetEase(Ease.InQuart))
            .Join(this.customCreatureUI.GetAlphaTween(1f, 0.5f)
                .SetEase(Ease.InQuart))
            .Join(DOTweenUtils.DOToAlpha(this.blackOverlaySprite, 0f, 0.5f)
                .SetEase(Ease.InQuart))
            .Append(this.customCreatureUI.transform.DOShakePosition(0.4f, new Vector3(10f, 10f, 0f), 10, 90f, false, true))
            .OnComplete(() =>
            {
                this.HidePopUp(true);
            });
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        this.isClosing = false;

        for (int i = 0; i < this.objectsToHide.Length; i++)
        {
            this.objectsToHide[i].SetActiveWithCheck(true);
        }

        if (MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData != null)
        {
            this.customCreatureUI.AssembleCustomCreatureUI(MonoSingleton<CustomCreatureManager>.Instance.PlayerCustomCreatureData);
        }

        this.customCreatureUI.transform.localPosition = this.animationStartPosition;
        // Resets the overlay to 0.8 alpha because the closing sequence faded it to 0.
        this.blackOverlaySprite.SetAlpha(0.8f);
    }

    public override void DisableButtons()
    {
        base.DisableButtons();
        // The close button's object is hidden as well as disabled, and EnableButtons shows it
        // again.
        this.closeButton.gameObject.SetActiveWithCheck(false);
    }

    public override void EnableButtons()
    {
        base.EnableButtons();
        this.closeButton.gameObject.SetActiveWithCheck(true);
    }
}
