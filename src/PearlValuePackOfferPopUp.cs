using System.Collections.Generic;
using UnityEngine;
using Evmevan;

/// <summary>
/// Represents the pop up to display the Pearl Value Pack offer and allow the player to buy it.
/// </summary>
public class PearlValuePackOfferPopUp : PopUp {
	public tk2dTextMesh timeText;
	public tk2dTextMesh timeLabel;

	public IAPSpriteButton buyButton;
	public tk2dTextMesh pearlsAmountText;
	public tk2dTextMesh gemsAmountText;

	float timeRemaining;

	/// <summary>
	/// Starts true so Update counts down as soon as the pop-up shows; it turns false once the offer
	/// expires or time is not synced.
	/// </summary>
	bool isUpdating = true;

	/// <summary>
	/// Initializes this instance.
	/// </summary>
	/// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c></returns>
	public override bool Init() {
		if (base.Init()) {
			ShopItem item = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack");
			buyButton.AssignShopItem(item);
			buyButton.OnClick += BuyButtonClickHandler;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Handler for when the buy button is clicked.
	/// </summary>
	void BuyButtonClickHandler() {
		// The bundle is looked up again on each click; bundledItemQuantity[0] is the amount passed
		// to the reward effect below.
		BundleShopItem bundle = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack") as BundleShopItem;
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(bundle,
			MonoSingleton<CloudSaveManager>.Instance.UserId,
		                                                        (IAPVerifiedProduct verifiedProduct) => {
			HidePopUp();
			MonoSingleton<UIManager>.Instance.HidePearlValuePackOfferButton(true);

			MonoSingleton<PromotionManager>.Instance.CompletePromotion("PEARLOFFERPACK");

			// The new-crystal list is read before it is reset, so the reward effect still receives
			// it.
			List<CrystalData> newAcquiredCrystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
			MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
			MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(
				bundle.bundledItemQuantity[0], 25, newAcquiredCrystals);
			AnalyticsManager.SendBusinessEvent(
				bundle,
				verifiedProduct,
				"LimitedOffer",
				"PearlValuePack");
			// Saves at the end of the purchase callback, after the promotion is completed and the
			// rewards are shown.
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		});
	}

	/// <summary>
	/// Prepares before show pop up.
	/// </summary>
	protected override void PrepareBeforeShowPopUp() {
		base.PrepareBeforeShowPopUp();

		// setup of the gem and crystal amount text
		BundleShopItem itemData = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.bundle.pearlvaluepack") as BundleShopItem;
		pearlsAmountText.SetText(string.Format(Language.Get("ui_textformat_gem"), itemData.bundledItemQuantity[0]));
		gemsAmountText.SetText(string.Format(Language.Get("ui_textformat_crystal"), itemData.bundledItemQuantity[1]));

		// Without server time sync no countdown is trusted, so the timer reads "--:--:--" and
		// stays at zero.
		if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync) {
			if (MonoSingleton<PromotionManager>.Instance.IsPromotionActive("PEARLOFFERPACK")) {
				// The expiry date is set first so the remaining time read below reflects it.
				MonoSingleton<PromotionManager>.Instance.SetPearlOfferPackPromotionExpireDate();
			    MonoSingleton<UIManager>.Instance.pearlValuePackOfferButton.CheckRemainingTime();
			}
			timeRemaining = MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime("PEARLOFFERPACK");
		}
		else {
			timeRemaining = 0f;
		}

		UpdateRemainingTimeLabel();
		UpdateRemainingTimeText();
		// Counting restarts on every show, even after an earlier expiry.
		isUpdating = true;
	}

	/// <summary>
	/// Hides the pop up.
	/// </summary>
	/// <param name="isSilent">If set to <c>true</c> is silent.</param>
	public override void HidePopUp(bool isSilent = false) {
		base.HidePopUp(isSilent);
		MonoSingleton<UIManager>.Instance.ResumeCountingOfferButtons();
	}

	/// <summary>
	/// Unity's Update method
	/// </summary>
	void Update() {
		if (isUpdating) {
			UpdateRemainingTimeText();
			// The text is refreshed before this check, so the final frame shows "0:00:00" or
			// "--:--:--" before updates stop.
			if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync || timeRemaining <= 0f) {
				UpdateRemainingTimeLabel();
				isUpdating = false;
			}
			// The countdown follows frame time after the initial server value, so it may drift
			// from the server.
			timeRemaining -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Updates the remaining time text.
	/// </summary>
	void UpdateRemainingTimeText() {
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync) {
			timeText.SetText("--:--:--");
		}
		else if (timeRemaining > 0f) {
			timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
		}
		else {
			timeText.SetText("0:00:00");
		}
	}

	/// <summary>
	/// Updates the remaining time label.
	/// </summary>
	void UpdateRemainingTimeLabel() {
		if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync) {
			// Unsynced time shows the same label as a running offer; only an expired synced offer
			// changes it.
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerexpirein");
		}
		else if (timeRemaining > 0f) {
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerexpirein");
		}
		else {
			timeLabel.SetLanguageText("ui_popup_evmevancraboffer_text_offerlastchance");
		}
	}
}
