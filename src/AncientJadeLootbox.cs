/*
 * Animates a chest that opens as its wings spread, its head drops and an effect sprite fades in,
 * and closes by reversing those moves. Open and close wrap one shared step builder in an outer
 * sequence so callers can attach a completion callback. Awake starts the chest in the closed pose
 * and records the local position that the overlay toggle offsets along z.
 */
using System;
using DG.Tweening;
using DOTweenExtension;
using UnityEngine;

public class AncientJadeLootbox : MonoBehaviour
{
    public SpriteButton button;

    [Space(5)]
    public tk2dSprite head;
    public tk2dSprite behindThing;
    public tk2dSprite wingLeft;
    public tk2dSprite wingRight;
    public tk2dSprite spriteEffect;

    [Space(1)]
    public AlertIcon alertIcon;
    public tk2dTextMesh alertText;
    public tk2dSlicedSprite effectOverlay;

    private const float ZADJUSTMENT = -1f;

    private Vector3 initialLocalPos;

    public void ToggleEffectOverlay(bool isActive)
    {
        effectOverlay.gameObject.SetActiveWithCheck(isActive);

        // Active moves the chest one unit along z from the position saved in Awake, e.g. z 0
        // becomes -1; inactive restores the saved z.
        var zPos = isActive ? initialLocalPos.z + ZADJUSTMENT : initialLocalPos.z;
        transform.SetLocalPositionZ(zPos);
    }

    public void SetAlertText(string text)
    {
        alertText.SetText(text);
    }

    public void PlayOpenChestEffect(Action onComplete = null)
    {
        // The callback runs after the full 0.6 second open, and a null callback is ignored.
        OpenChestSequence()
            .OnComplete(() =>
            {
                CallActionWithCheck(onComplete);
            });
    }

    public void PlayCloseChestEffect(Action onComplete = null)
    {
        CloseChestSequence()
            .OnComplete(() =>
            {
                CallActionWithCheck(onComplete);
            });
    }

    private void CallActionWithCheck(Action action)
    {
        if (action != null) action();
    }

    public void GiveRewards()
    {
        
    }

    public void ToggleAlertIcon(bool isActive)
    {
        alertIcon.gameObject.SetActiveWithCheck(isActive);
    }

    public Sequence OpenChestSequence()
    {
        var seq = DOTween.Sequence();
        seq.Append(ChestSequence(true));
        return seq;
    }

    public Sequence CloseChestSequence()
    {
        var seq = DOTween.Sequence();
        seq.Append(ChestSequence(false));
        return seq;
    }

    /// <summary>
    /// Builds two 0.3 second steps: first the wings rotate to mirrored angles (55 and -55 degrees
    /// to open, 0 to close), then the effect fades and the head moves to local y -85 or 0.
    /// </summary>
    private Sequence ChestSequence(bool isActive)
    {
        var seq = DOTween.Sequence();

        float angle = 55f;
        float tweenDuration = 0.3f;
        float alphaToTween = 1f;
        float headAdjustment = -85f;

        if (!isActive)
        {
            angle = 0f;
            tweenDuration = 0.3f;
            alphaToTween = 0f;
            headAdjustment = 0f;
        }

        seq.Append(wingLeft.transform.DOLocalRotate(new Vector3(0, 0, angle), tweenDuration));
        seq.Join(wingRight.transform.DOLocalRotate(new Vector3(0, 0, -angle), tweenDuration));

        seq.Append(spriteEffect.DOToAlpha(alphaToTween, 0.3f));
        seq.Join(head.transform.DOLocalMoveY(headAdjustment, 0.3f));

        return seq;
    }

    private void Init()
    {
        spriteEffect.SetAlpha(0f);
        // Builds a closing sequence that brings the wings, head and effect to the closed pose at
        // start.
        CloseChestSequence();

        initialLocalPos = transform.localPosition;
        effectOverlay.gameObject.SetActiveWithCheck(false);
    }

    private void Awake()
    {
        Init();
    }
}
