/*
 * Animates spending one crystal to get another: the used crystal pops in and its count ticks down,
 * it shakes while particle stages run, then it swaps to the acquired crystal, whose count ticks
 * up. After the sequence ends the effect waits for an overlay tap, which calls StopEffect to
 * shrink the gem, hide the object and report completion. A skip button can jump to the end while
 * the middle part is playing.
 */
using UnityEngine;
using DG.Tweening;

public class GemRerollEffect : VisualEffect
{
    public tk2dUIItem overlay;

	public tk2dBaseSprite gemSprite;
	public tk2dTextMesh gemCountText;

	public ParticleSystem particleSystem1;
	public ParticleSystem particleSystem2;
	public ParticleSystem particleSystem3;

	public CrystalData crystalUsed;
	public CrystalData crystalAcquired;
    public tk2dUIItem skipButton;

    private Sequence sequence;
    /// <summary>
    /// True only from the first count change until the one-second hold after the swap ends;
    /// SkipEffect does nothing outside that window.
    /// </summary>
    private bool isAnimSkippable = false;
    private bool isSkippingAnim = false;

	/// <summary>
	/// Set once the animation has finished; overlay taps stop the effect only while it is true.
	/// </summary>
	private bool isWaitingToStop;

	private void Awake()
    {
        overlay.OnClick += OverlayClickHandler;
        if (skipButton != null)
            skipButton.OnClick += SkipEffect;
	}

	private void OverlayClickHandler()
	{
		if(isWaitingToStop)
		{
			StopEffect();
		}
	}

    void SkipEffect()
    {
        if (!isAnimSkippable)
            return;

        isAnimSkippable = false;
        isSkippingAnim = true;
        // Complete(true) runs every remaining callback at once, including the last one;
        // isSkippingAnim is still true at that point, so that callback does not call
        // OnEffectComplete, and the delayed call below does it half a second later instead.
        if (sequence.IsPlaying())
        {
            sequence.Complete(true);
        }

        float t = 0.5f;
        DOTween.Sequence()
            .InsertCallback(t, ()=> {
                OnEffectComplete();
            });

        isSkippingAnim = false;
    }

    public override void PlayEffect(System.Action onCompleteHandler, System.Action onTriggerHandler)
    {
        base.PlayEffect(onCompleteHandler, onTriggerHandler);
        InvokeTriggerEvent();
        gemSprite.transform.localScale = Vector3.zero;
        gemSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalUsed));
        int usedCurrentCount = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByIndex(crystalUsed.crystalIndex).crystalCount;
        // The counts are read after the exchange is applied, so the used crystal is shown one
        // higher first (a current count of 4 shows 5, then ticks to 4), and the acquired crystal
        // is shown one lower before ticking up.
        int usedPreviousCount = usedCurrentCount + 1;

        int acquiredCurrentCount = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByIndex(crystalAcquired.crystalIndex).crystalCount;
        int acquiredPreviousCount = acquiredCurrentCount - 1;

        gemCountText.SetText(usedPreviousCount.ToString());

        sequence = DOTween.Sequence()
			.Append(gemSprite.transform.DOScale(1, 0.5f).SetEase(Ease.InSine))
			.AppendInterval(0.3f)
			.AppendCallback(() =>
            {
				gemCountText.SetText(usedCurrentCount.ToString());
			})
            .AppendCallback(()=> {
                isAnimSkippable = true;
            })
			.Append(gemCountText.transform.DOPunchScale(Vector3.one * 2, 0.5f).SetEase(Ease.InOutSine))
			.AppendCallback(() => {
				particleSystem1.Play();
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.GEM_REROLL);
			})
			.AppendInterval(0.5f)
			.AppendCallback(() =>
			{
				particleSystem2.Play();
				particleSystem1.Stop();
			})
			.Append(gemSprite.transform.DOShakePosition(2, new Vector3(20, 20, 0)))
		    .AppendCallback(()=>{
                particleSystem2.Stop();
                particleSystem3.Play();
                gemSprite.SetSprite(MonoSingleton<CrystalManager>.Instance.GetCrystalSprite(crystalAcquired));
                gemCountText.SetText(acquiredPreviousCount.ToString());
            })
            .AppendInterval(1f)
            .AppendCallback(() => {
                isAnimSkippable = false;
            })
            .AppendCallback(() =>
            {
				gemCountText.SetText(acquiredCurrentCount.ToString());
			})
			.Append(gemCountText.transform.DOPunchScale(Vector3.one * 2, 0.5f).SetEase(Ease.InOutSine))
			.AppendCallback(() =>
			{
                // Skipped when SkipEffect forces completion, since SkipEffect schedules its own
                // delayed OnEffectComplete.
                if (!isSkippingAnim)
                    OnEffectComplete();
			});

		gameObject.SetActiveWithCheck(true);
    }

    void OnEffectComplete()
    {
		isWaitingToStop = true;
    }

    public override void StopEffect()
    {
		base.StopEffect();
        isWaitingToStop = false;

		particleSystem1.Stop();
		particleSystem2.Stop();
		particleSystem3.Stop();

        gemSprite.transform.DOScale(0, 0.3f).OnComplete(()=> {
            gameObject.SetActiveWithCheck(false);
            InvokeCompleteEvent();
        }).SetEase(Ease.InSine);
    }
}
