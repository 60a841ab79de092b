/*
 * An offer button that spins its particle container without end. While enabled, it counts down the
 * offer's remaining time and asks UIManager to hide it once that time goes negative. Setting
 * IsEnabled to true reruns CheckRemainingTime, which starts the countdown only within 72 hours of
 * the last offer date and picks the promo or normal sprite.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class EvmevanCrabOfferButton : SpriteButton 
{
	public Transform particleSystemContainer;
	public tk2dBaseSprite buttonSprite;

	public tk2dSpriteData normalSpriteData;
	public tk2dSpriteData promoSpriteData;

	private float timeRemaining;
	private bool isCountingDown;

	protected override void Start()
	{
		base.Start();

		// Rotates -270 degrees relative per second, with infinite incremental loops; the tween is
		// killed in OnDestroy.
		particleSystemContainer.DOLocalRotate(new Vector3(0, 0, -270), 1f, RotateMode.FastBeyond360).SetRelative(true).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRecyclable(true);
	}

	public override bool IsEnabled 
	{
		get 
		{
			return base.IsEnabled;
		}
		set 
		{
			base.IsEnabled = value;

			if (value == true)
			{
				CheckRemainingTime();
			}
		}
	}

	private void Update()
	{
		if (IsEnabled == true && isCountingDown == true)
		{
			// Checked before the decrement, so the hide request comes one frame after the time
			// goes negative and repeats every frame while the button stays enabled and counting.
			if (timeRemaining < 0)
			{
				MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	private void OnDestroy()
	{
		particleSystemContainer.DOKill();
	}

	public new void CheckRemainingTime()
	{
		// True while server time is at most 72 hours after the last offer date; an offer made at
		// noon keeps counting until noon three days later.
		if (PlayerSystem.Instance.LastEvmevanCrabOfferDate.AddHours(72).CompareTo(MonoSingleton<TimeManager>.Instance.ServerUtcTime) >= 0)
		{
			timeRemaining = PlayerSystem.Instance.EvmevanCrabOfferRemainingTime;
			isCountingDown = true;
		}
		else
		{
			isCountingDown = false;
		}

		if (MonoSingleton<PromotionManager>.Instance.GetIsEvmevanPackPromoActive() == true) {
			buttonSprite.SetSprite(promoSpriteData);
		} else {
			buttonSprite.SetSprite(normalSpriteData);
		}
	}
}
