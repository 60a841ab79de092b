/*
 * Offers one bundle product, found by its product id. Init binds the buy button to that shop item,
 * and each showing fills the texts from the bundle's first quantity. A purchase is requested with
 * the cloud-save user id. On success the popup and the offer button are hidden, the promotion is
 * completed, the newly acquired crystals are shown and reset, a business event is sent and the
 * game is saved. Every hide resumes the offer-button counters.
 */
using UnityEngine;
using Evmevan;

public class GarnetGemsPackOfferPopUp : PopUp
{
	private const string GARNET_GEMS_PACK_PRODUCT_ID = "com.evmevan.crabwar.bundle.garnetgemspack";

	public IAPSpriteButton buyButton;

	public tk2dTextMesh pearlsAmountText;
	public tk2dTextMesh gemsAmountText;

	public override bool Init()
	{
		if (base.Init())
		{
			var item = MonoSingleton<ShopManager>.Instance.FindItem(GARNET_GEMS_PACK_PRODUCT_ID);

			buyButton.AssignShopItem(item);
			buyButton.OnClick += BuyButtonClickHandler;

			return true;
		}
		else
		{
			return false;
		}
	}

	private void BuyButtonClickHandler()
	{
		// The lambda captures bundleItem, so the success handler receives the same item that was
		// requested.
		var bundleItem = MonoSingleton<ShopManager>.Instance.FindItem(GARNET_GEMS_PACK_PRODUCT_ID) as BundleShopItem;
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(bundleItem, MonoSingleton<CloudSaveManager>.Instance.UserId, verifiedProduct => OnPurchaseSuccess(bundleItem, verifiedProduct));
	}

	private void OnPurchaseSuccess(BundleShopItem item, IAPVerifiedProduct verifiedProduct)
	{
		//close popup
		HidePopUp();

		//close button
		MonoSingleton<UIManager>.Instance.HideGarnetGemsPackOfferButton(true);

		//cannot use again
		var promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(GARNET_GEMS_PACK_PRODUCT_ID);
		// The promotion may not exist for this product, so it is completed only when found.
		if (promotion != null)
		{
			MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
		}

		// The list is read before ResetNewAcquiredCrystals is called, and the effect below
		// receives it.
		var crystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
		MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();

		// The first bundled quantity is the base amount, the same index the pearls text shows.
		var baseCrystalAmount = item.bundledItemQuantity[0];

		MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(baseCrystalAmount, 25, crystals);

		AnalyticsManager.SendBusinessEvent(item, verifiedProduct, "LimitedOffer", "GarnetGemsPack");

		// isForced makes the save happen now, so the completed purchase and promotion are stored.
		MonoSingleton<GameManager>.Instance.SaveGame(isForced: true);
	}

	/* Virtual methods */
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		var item = MonoSingleton<ShopManager>.Instance.FindItem(GARNET_GEMS_PACK_PRODUCT_ID) as BundleShopItem;
		
		// The first bundled quantity is inserted into the localized gem format. The second text
		// shows a fixed shop description, not a number.
		pearlsAmountText.SetText(string.Format(Language.Get("ui_textformat_gem", "Game"), item.bundledItemQuantity[0]), isLocalized: true);
		gemsAmountText.SetText(Language.Get("garnetgempack_itemdesc1", "Shop"), isLocalized: true);
	}

	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(isSilent);

		// This runs after the base hide on every path, including silent hides and the hide after a
		// purchase.
		MonoSingleton<UIManager>.Instance.ResumeCountingOfferButtons();
	}
}
