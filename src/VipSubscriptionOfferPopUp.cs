/*
 * Shows the VIP subscription offer: it fills in the texts from the shop item, shows a promo banner
 * and a countdown while a promotion is active, and starts the purchase on a button click.
 * PrepareBeforeShowPopUp sets timeRemaining and isUpdating, and Update then counts down once per
 * frame until the time reaches zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using Evmevan;

public class VipSubscriptionOfferPopUp : PopUp
{
	// general
	public tk2dTextMesh descriptionText;
	public tk2dTextMesh extraInfoText1;
	public tk2dTextMesh extraInfoText2;
	public IAPSpriteButton buyButton;

	// promotion
	public GameObject promoBannerObject;
	public Transform promoBackgroundContainer;
	public tk2dTextMesh timeText;
	double timeRemaining = 0.0;
	bool isUpdating = false;

	public override bool Init()
	{
		if (base.Init())
		{
			SubscriptionShopItem vipItem = ShopManager.Instance.VipPackShopItem;

			buyButton.AssignShopItem(vipItem);
			buyButton.OnClick += BuyButtonClickHandler;

			return true;
		}

		return false;
	}

	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(false);
		UIManager.Instance.ResumeCountingOfferButtons();
		TutorialManager.Instance.TriggerVipSubscriptionTutorial();
	}

	private void Update()
	{
		if(isUpdating)
		{
			UpdateTimeLeft();
			if(timeRemaining <= 0.0)
			{
				isUpdating = false;
			}
			// The time is shown before it is decremented, so the frame in which it first drops to
			// zero or below still shows "0:00:00" before updating stops.
			timeRemaining -= Time.deltaTime;
		}
	}

	void BuyButtonClickHandler()
	{
		SubscriptionShopItem vipItem = ShopManager.Instance.VipPackShopItem;

		ShopManager.Instance.RequestItemPurchase(vipItem, CloudSaveManager.Instance.UserId, (verifiedProduct) =>
		{
			HidePopUp();

			UIManager.Instance.HideVipSubscriptionOfferButton(true);

			AnalyticsManager.SendBusinessEvent(vipItem, verifiedProduct, "VipPack", "VipPack");
			TutorialManager.Instance.RemoveVipSubscriptionTutorial();

			// if promo is active, grant bonus gems
			if (PromotionManager.Instance.GetIsVIPPackPromoActive())
			{
				// 300 gems give a gem effect count of 300 / 25 = 12.
				int numGems = 300;
				PlayerSystem.Instance.AddGems(numGems);			
				UIManager.Instance.ShowReceiveGemEffect(numGems, numGems / 25);
				// The claim popup waits 3.5 seconds for the gem effect to play, and the false
				// argument makes the delay follow Time.timeScale.
				DOVirtual.DelayedCall(3.5f, () =>
				{
					PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM, false, false);
				}, false);
			}
			else
			{
				PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM, false, false);
			}
				
			GameManager.Instance.SaveGame(true);
		});
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		// set the texts
		SubscriptionShopItem vipItem = ShopManager.Instance.VipPackShopItem;
		// Reading index 0 needs at least one daily item; with 3 items of quantity 50 the total
		// shown is 150.
		int numWorkers = vipItem.dailyItems.Length;
		int amountCollected = (int) vipItem.dailyItems[0].quantity;
			
		descriptionText.SetText(string.Format(vipItem.Description, vipItem.FormattedPrice, ShopManager.Instance.VipPackOriginalValueItem.FormattedPrice));
		extraInfoText1.SetText(string.Format(Language.Get("vipsubscription_itemdesc1", "Shop"), amountCollected, numWorkers));
		extraInfoText2.SetText(string.Format(Language.Get("vipsubscription_itemdesc2", "Shop"), amountCollected * numWorkers));

		// decorations for promo
		if (promoBannerObject != null)
		{
			if (PromotionManager.Instance.GetIsVIPPackPromoActive())
			{
				promoBannerObject.SetActiveWithCheck(true);
			}
			else
			{
				promoBannerObject.SetActiveWithCheck(false);
			}
		}

		// get time left for promotion
		PromotionManager.Promotion promotion = PromotionManager.Instance.GetPromotionByProductId("com.evmevan.crabwar.subscription.vip");
		// The reset makes an inactive promotion show "0:00:00" instead of a value left from an
		// earlier showing.
		timeRemaining = 0.0;
		if (promotion != null && PromotionManager.Instance.GetIsVIPPackPromoActive())
		{
			// If the end date has passed, the result is negative, and Update stops counting after
			// one frame.
			timeRemaining = promotion.endDate.Subtract(TimeManager.Instance.ServerUtcTime).TotalSeconds;
			isUpdating = true;
		}

		UpdateTimeLeft();
	}

	private void UpdateTimeLeft()
	{
		if (timeText != null)
		{
			if (timeRemaining > 0)
			{
				timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
			}
			else
			{
				timeText.SetText("0:00:00");
			}
		}
	}
}
