/*
 * A button that spins its particle container without end. While enabled, it counts down the time
 * left on the PEARLOFFERPACK promotion and asks UIManager to hide it once that time runs out.
 */
using DG.Tweening;
using UnityEngine;

public class PearlValuePackOfferButton : SpriteButton
{
	protected override void Start()
	{
		base.Start();
		// Rotates by -270 degrees each second relative to the current angle. Incremental, endless
		// loops make the rotation keep adding up at a linear rate.
		this.particleSystemContainer.DOLocalRotate(new Vector3(0f, 0f, -270f), 1f, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRelative(true).SetRecyclable(true);
	}

	public override bool IsEnabled
	{
		get
		{
			return base.IsEnabled;
		}
		set
		{
			// Enabling the button reloads the remaining time from PromotionManager.
			base.IsEnabled = value;
			if (value)
			{
				this.CheckRemainingTime();
			}
		}
	}

	private void Update()
	{
		if (this.IsEnabled && this.isCountingDown)
		{
			// The check runs before the subtraction, so the hide request comes on the frame after
			// the time drops below zero. It repeats every frame while the button stays enabled and
			// counting.
			if (this.timeRemaining < 0f)
			{
				MonoSingleton<UIManager>.Instance.HidePearlValuePackOfferButton(true);
			}
			this.timeRemaining -= Time.deltaTime;
		}
	}

	private void OnDestroy()
	{
		// Stops the rotation tween when this object is destroyed.
		this.particleSystemContainer.DOKill(false);
	}

	public void CheckRemainingTime()
	{
		if (MonoSingleton<PromotionManager>.Instance.IsPromotionActive("PEARLOFFERPACK"))
		{
			this.timeRemaining = MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime("PEARLOFFERPACK");
			this.isCountingDown = true;
		}
		else
		{
			this.isCountingDown = false;
		}
	}

	public Transform particleSystemContainer;

	private float timeRemaining;

	private bool isCountingDown;
}
