using UnityEngine;

/// <summary>
/// An event chest pack in the event chest pop-up. It finds its own shop item by productId (set on
/// the scene object). When a promotion exists for the product, the pack is sold only while that
/// promotion is active and not used up; each purchase completes it once.
/// </summary>
public class EventChestIAPItem : ChestIAPItem
{
	public string productId;
	public GameObject soldOutObject;

	protected override ShopItem.ItemType ChestItemType { get { return ShopItem.ItemType.EventChest; } }

	public override void Init()
	{
		base.Init();
		AssignShopItem(MonoSingleton<ShopManager>.Instance.FindItem(productId ?? string.Empty));
	}

	/// <summary>True when the product is known and any promotion on it still allows a purchase.</summary>
	public bool IsAvailable
	{
		get
		{
			if (shopItem == null)
				return false;
			PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(shopItem.identifier);
			if (promotion == null)
				return true;
			return promotion.status == PromotionManager.Promotion.Status.Active
				&& promotion.completedCount < promotion.maxCompleteCount
				&& MonoSingleton<PromotionManager>.Instance.IsPromotionActive(promotion.id);
		}
	}

	public override void UpdateDisplayInfo()
	{
		base.UpdateDisplayInfo();
		bool isAvailable = IsAvailable;
		buyButton.IsEnabled = isAvailable;
		if (soldOutObject != null)
			soldOutObject.SetActiveWithCheck(shopItem != null && !isAvailable);
	}

	protected override void PurchaseCompleted(ShopItem item, IAPVerifiedProduct verifiedProduct)
	{
		PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(item.identifier);
		if (promotion != null)
			MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
		base.PurchaseCompleted(item, verifiedProduct);
	}
}
