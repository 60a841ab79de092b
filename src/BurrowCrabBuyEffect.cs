/*
 * Scales a glow and an icon up from nothing over 0.3 seconds, holds them for one second, then
 * shrinks them away and hides the object, while the glow spins the whole time.
 */
using UnityEngine;
using DG.Tweening;

public class BurrowCrabBuyEffect : VisualEffect
{
    public tk2dUIItem overlay;
    public Transform glowEffectContainer;
    public Transform iconContainer;

    private void Awake()
    {
        // Relative, incremental, endless loops add another -30 degrees each second, so the glow
        // keeps turning.
        glowEffectContainer.DORotate(new Vector3(0, 0, -30), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
    }
    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);

        // Resetting to zero lets a replay start from nothing.
        glowEffectContainer.localScale = Vector3.zero;
        iconContainer.localScale = Vector3.zero;

        Sequence seq = DOTween.Sequence()
            .Append(glowEffectContainer.DOScale(1f, 0.3f))
            .Join(iconContainer.DOScale(1f, 0.3f))
            .AppendInterval(1f)
            .Append(glowEffectContainer.DOScale(0f, 0.3f))
            .Join(iconContainer.DOScale(0f, 0.3f))
            .OnComplete(() =>
            {
                // Hides the object once the shrink finishes.
                gameObject.SetActive(false);
            });

        gameObject.SetActive(true);
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT, false, 1f);
    }
}
