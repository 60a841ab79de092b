/*
 * Extends a slide button with a fading drag backdrop and instruction text, click sounds while
 * sliding, and a burrow crab count label. Pressing fades the backdrop in and releasing fades it
 * out; if the fade-in is still running, a coroutine on GameManager waits for it before hiding. The
 * two flags keep at most one fade-in and one pending hide at a time.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BurrowCrabLaunchButton : SlideButton {
    public tk2dBaseSprite dragBackground;
    public tk2dTextMesh instructionText;
    public tk2dTextMesh countText;
    public float backgroundMaxAlpha;
    public float textMaxAlpha;
    public Audio slideClickAudio;
    public float slideClickInterval = 0.25f;

    private bool isBackgroundAppearing = false;
    private bool isWaitingToHideBackground = false;

    protected override void Awake() {
        base.Awake();
        dragBackground.SetAlpha(0f);
        instructionText.SetAlpha(0f);
        dragBackground.gameObject.SetActiveWithCheck(false);
        instructionText.gameObject.SetActiveWithCheck(false);
    }

    protected override void UIItemDownHandler() {
        base.UIItemDownHandler();
        ShowBackground();
    }

    protected override void UiItemReleaseHandler() {
        base.UiItemReleaseHandler();
        HideBackground();
    }

    protected override void UIItemDragHandler() {
        var lastSlideValue = SlideValue;
        base.UIItemDragHandler();
        var newSlideValue = SlideValue;

        // Clicks each time the slide value crosses a multiple of slideClickInterval in either
        // direction, unless it lands at 0 or below. With 0.25, moving from 0.2 to 0.3 crosses 0.25
        // and clicks.
        if (Mathf.FloorToInt(lastSlideValue / slideClickInterval) != Mathf.FloorToInt(newSlideValue / slideClickInterval)) {
            if (newSlideValue > 0f) {
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(slideClickAudio, false, 1f);
            }
        }
    }

    private void ShowBackground() {
        if (!isBackgroundAppearing) {
            // Kills a running fade-out so its completion does not deactivate the backdrop just
            // shown.
            dragBackground.DOKill(false);
            dragBackground.gameObject.SetActiveWithCheck(true);
            instructionText.gameObject.SetActiveWithCheck(true);
            isBackgroundAppearing = true;

            // Fade-in time shrinks with how far the slider already is: 0.5s at 0, 0.4s at 0.2.
            DOTween.Sequence()
                .Append(dragBackground.DOToAlpha(backgroundMaxAlpha, 0.5f * (1f - SlideValue)))
                .Join(instructionText.DOToAlpha(textMaxAlpha, 0.5f * (1f - SlideValue)))
                .SetEase(Ease.OutCubic)
            .SetId(dragBackground)
            .OnComplete(() => {
                isBackgroundAppearing = false;
            });
        }
    }

    private void HideBackground() {
        if (isBackgroundAppearing) {
            if (!isWaitingToHideBackground) {
                isWaitingToHideBackground = true;
                MonoSingleton<GameManager>.Instance.StartCoroutine(WaitAndHideBackground());
            }
        } else {
            HideBackgroundInternal();
        }
    }

    private IEnumerator WaitAndHideBackground() {
        while (isBackgroundAppearing) {
            yield return null;
        }
        isWaitingToHideBackground = false;
        HideBackgroundInternal();
    }

    private void HideBackgroundInternal() {
        dragBackground.DOKill(false);
        // Fade-out takes 2s at slide value 0, down to 1s at 1.
        DOTween.Sequence()
            .Append(dragBackground.DOToAlpha(0f, Mathf.Lerp(2f, 1f, SlideValue)))
            .Join(instructionText.DOToAlpha(0f, Mathf.Lerp(2f, 1f, SlideValue)))
            .SetEase(Ease.InSine)
        .SetId(dragBackground)
        .OnComplete(() => {
            dragBackground.gameObject.SetActiveWithCheck(false);
            instructionText.gameObject.SetActiveWithCheck(false);
        });
    }

    public void UpdateCountText() {
        countText.SetText(PlayerSystem.Instance.BurrowCrabCount.ToString(), true);
    }
}
