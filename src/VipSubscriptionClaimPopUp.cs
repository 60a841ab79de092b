/*
 * Shows the VIP subscription's daily reward calendar and claims the days that are unlocked but not
 * yet collected. Before each showing, the button and the day slots are set by comparing the
 * collected days with the days since the start date, counted in server UTC dates. While nothing is
 * claimable, Update counts down to the next UTC midnight on the button. A claim grants the items
 * at once, then animates the slots, closes the menu and plays the gem effect.
 */
using System;
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class VipSubscriptionClaimPopUp : PopUp
{
	public SpriteButton claimButton;
	public tk2dTextMesh claimButtonText;
	public VipSubscriptionClaimPopUpDayItem[] dayItems;

	/// <summary>
	/// Seconds until the next server UTC midnight. UpdateClaimButton sets it and Update lowers it
	/// each frame.
	/// </summary>
	private float timeRemaining;
	public override bool Init()
	{
		if (!base.Init())
		{
			return false;
		}
		var vipPackSubscriptionShopItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		// Reads dailyItems[i] for every slot, so dailyItems must be at least as long as dayItems.
		// Day labels start at 1.
		for (var i = 0; i < dayItems.Length; i++)
		{
			var itemData = vipPackSubscriptionShopItem.dailyItems[i];
			dayItems[i].UpdateDayText(i + 1);
			dayItems[i].UpdateRewardSprite(MonoSingleton<SpriteSettingManager>.Instance.GetSpriteByShopItemType(itemData.itemType));
			dayItems[i].UpdateRewardAmountText(string.Format("x{0}", itemData.quantity));
		}

		claimButton.OnClick += ClaimButtonClickHandler;
		return true;
	}

	/// <summary>
	/// True while the countdown is showing. EnableButtons also uses it to keep the claim button
	/// off.
	/// </summary>
	private bool isUpdating = true;
	private void Update()
	{
		if (isUpdating)
		{
			claimButtonText.SetText(timeRemaining.SecondsToHourMinutesString());
			// Once the countdown reaches zero, the label switches to the collect prompt and
			// counting stops.
			if (timeRemaining <= 0)
			{
				claimButtonText.SetText(Language.Get("ui_text_collectreward", "Game"));
				isUpdating = false;
			}
			timeRemaining -= Time.deltaTime;
		}
	}

	private void ClaimButtonClickHandler()
	{
		var vipPackSubscriptionShopItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		var daysCount = vipPackSubscriptionShopItem.dailyItems.Length;
		// cd is the number of unlocked days: the whole UTC days since the start plus one, capped
		// at the plan length. Example: start on the 1st, now the 3rd, 7 items gives cd = 3. With
		// collectedDays 1, two days are claimed. If the subscription is inactive, cd stays 0 and
		// nothing is claimed.
		var cd = 0;
		if (vipPackSubscriptionShopItem.IsActive)
		{
			daysCount = (int)vipPackSubscriptionShopItem.collectedDays;
			var utc = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
			cd = Mathf.Min((utc.Date - vipPackSubscriptionShopItem.startDate.Value.Date).Days + 1,
				vipPackSubscriptionShopItem.dailyItems.Length);
		}

		if (cd > daysCount)
		{
			var itemCount = cd - daysCount;
			// Picks the slots right after the last collected one, in order, so the animation plays
			// on the days being claimed.
			var dayItemToCollect = new VipSubscriptionClaimPopUpDayItem[itemCount];
			for (var i = 0; i < itemCount; i++)
			{
				dayItemToCollect[i] = dayItems[daysCount + i];
			}

			var dailyItems = vipPackSubscriptionShopItem.Claim(itemCount);
			if (dailyItems.Length > 0)
			{
				var gemQuantity = 0;
				// Every granted item's quantity is added to one total, which feeds both the gem
				// effect and the analytics event.
				for (var i = 0; i < dailyItems.Length; i++)
				{
					MonoSingleton<ShopManager>.Instance.GiveItem(dailyItems[i]);
					gemQuantity += (int)dailyItems[i].quantity;
				}

				// Collects one slot every 0.1 s and waits 0.8 s. Then it closes the menu, plays
				// the effect with the summed amount and hides this pop-up.
				var animationSequence = DOTween.Sequence();
				for (int i = 0; i < dailyItems.Length; i++)
				{
					// Copied to a per-iteration local so that each callback collects its own slot
					// rather than sharing the loop variable.
					var claimDaysItem = dayItemToCollect[i];
					animationSequence.AppendCallback(() =>
					{
						claimDaysItem.Collect();
					});
					animationSequence.AppendInterval(0.1f);
				}

				animationSequence.AppendInterval(0.8f);

				animationSequence.AppendCallback(() =>
				{
					MonoSingleton<UIManager>.Instance.HideMenu();
					var effect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.PearlCrab) as PearlCrabEffect;
					effect.gemAmount = gemQuantity;

					MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.PearlCrab);
					HidePopUp();
				});

				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Source, "Pearl", gemQuantity,
					"VipSubscription", "VipSubscription");
			}
		}

		if (!vipPackSubscriptionShopItem.IsActive)
		{
			// Whenever the subscription is inactive after a click, the VIP tutorial is reset five
			// seconds later.
			DOVirtual.DelayedCall(5f, () =>
			{
				MonoSingleton<TutorialManager>.Instance.ResetVipSubscriptionTutorial();
			});
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		UpdateClaimButton();
		base.PrepareBeforeShowPopUp();
		MonoSingleton<UIManager>.Instance.vipSubscriptionAlertIcon.SetActive(false);

		UpdateDayItems();
	}

	private void UpdateDayItems()
	{
		var vipPackSubscriptionShopItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		var daysCount = vipPackSubscriptionShopItem.dailyItems.Length;
		var cd = 0;
		if (vipPackSubscriptionShopItem.IsActive)
		{
			daysCount = (int)vipPackSubscriptionShopItem.collectedDays;
			var utc = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
			// cd is not capped here; the loop below only visits existing slots.
			cd = (utc.Date - vipPackSubscriptionShopItem.startDate.Value.Date).Days + 1;
		}

		// Example: with collectedDays 2 and cd 4, slots 0–1 are Collected, slots 2–3 are Available
		// and the rest are NotAvailable.
		for (var i = 0; i < dayItems.Length; i++)
		{
			if (i < daysCount)
			{
				dayItems[i].SetActive(VipSubscriptionClaimPopUpDayItem.Mode.Collected);
			}
			else if (i < cd)
			{
				dayItems[i].SetActive(VipSubscriptionClaimPopUpDayItem.Mode.Available);
			}
			else
			{
				dayItems[i].SetActive(VipSubscriptionClaimPopUpDayItem.Mode.NotAvailable);
			}
		}
	}

	private void UpdateClaimButton()
	{
		var vipPackSubscriptionShopItem = MonoSingleton<ShopManager>.Instance.VipPackShopItem;
		var daysCount = vipPackSubscriptionShopItem.dailyItems.Length;
		var cd = 0;
		if (vipPackSubscriptionShopItem.IsActive)
		{
			daysCount = (int)vipPackSubscriptionShopItem.collectedDays;
			var utc = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
			cd = (utc.Date - vipPackSubscriptionShopItem.startDate.Value.Date).Days + 1;
		}

		if (cd > daysCount)
		{
			claimButton.IsEnabled = true;
			claimButtonText.SetText(Language.Get("ui_text_collectreward", "Game"));
			isUpdating = false;
		}
		else
		{
			// Time from now to the next UTC midnight, when another day unlocks. Example: at 22:30
			// UTC this is 5400 seconds.
			timeRemaining = Convert.ToSingle(MonoSingleton<TimeManager>.Instance.ServerUtcTime.Date.AddDays(1).Subtract(MonoSingleton<TimeManager>.Instance.ServerUtcTime).TotalSeconds);
			claimButton.IsEnabled = false;
			claimButtonText.SetText(timeRemaining.SecondsToHourMinutesString());
			isUpdating = true;
		}
	}

	public override void EnableButtons()
	{
		base.EnableButtons();
		// Keeps the claim button off during the countdown, even when the pop-up's other buttons
		// turn on.
		claimButton.IsEnabled = !isUpdating;
	}

	public override void DisableButtons()
	{
		base.DisableButtons();
		claimButton.IsEnabled = false;
	}
}
