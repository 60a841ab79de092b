/*
 * Shows a short pop-up of an icon over a spinning glow, then hides itself and reports completion.
 * Awake starts the endless glow spin, PlayEffect runs one 1.6 second scale-in, hold and scale-out
 * sequence, and OnDestroy kills the spin tween.
 */
using DG.Tweening;
using UnityEngine;

public class FairyEventTriggerEffect : VisualEffect
{
    public tk2dUIItem overlay;

    public Transform glowEffectContainer;
    public Transform iconContainer;

    private void Awake()
	{
        // SetRelative with incremental loops adds another -30 degrees each second, so the glow
        // keeps turning instead of snapping back.
        glowEffectContainer.DORotate(new Vector3(0, 0, -30), 1f).SetRelative().SetLoops(-1, LoopType.Incremental);
	}

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
		base.PlayEffect(onCompleteHandler, onTriggerHandler);

		glowEffectContainer.localScale = Vector3.zero;
		iconContainer.localScale = Vector3.zero;

		DOTween.Sequence()
			 // Animation of icon, etc
			 .Append(glowEffectContainer.DOScale(1, 0.3f)) // Popup
			 .Join(iconContainer.DOScale(1, 0.3f)) // Popup
			 .AppendInterval(1f) // Wait 1 second
			 .Append(glowEffectContainer.DOScale(0, 0.3f))
			 .Join(iconContainer.DOScale(0, 0.3f))
			 .OnComplete(() => {
				 gameObject.SetActive(false);
				 InvokeCompleteEvent();
			 });

		gameObject.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ARTIFACT_BOUGHT);
    }
    
    private void OnDestroy()
    {
        glowEffectContainer.DOKill();
    }
}
