using System;
using UnityEngine;

/// <summary>
/// A chest pack sold in the chest pop-up: its picture, chest count and a buy button. A completed
/// purchase (the shop has already granted and saved it) raises OnChestPurchased with the item, so
/// the pop-up can fly the new chests in.
/// </summary>
public class ChestIAPItem : MonoBehaviour
{
	public tk2dBaseSprite thumbnailSprite;
	public tk2dTextMesh nameText;
	public tk2dTextMesh amountText;
	public IAPSpriteButton buyButton;

	public event Action<ChestIAPItem, ShopItem> OnChestPurchased;

	protected ShopItem shopItem;
	private bool isInit;

	/// <summary>The chest kind counted in the amount label.</summary>
	protected virtual ShopItem.ItemType ChestItemType { get { return ShopItem.ItemType.Chest; } }

	/// <summary>Wires the buy button once; later calls do nothing.</summary>
	public virtual void Init()
	{
		if (isInit)
			return;
		isInit = true;
		buyButton.OnClick += BuyButtonClickHandler;
	}

	public void AssignShopItem(ShopItem item)
	{
		shopItem = item;
		buyButton.AssignShopItem(item);
		UpdateDisplayInfo();
	}

	public virtual void UpdateDisplayInfo()
	{
		if (shopItem == null)
			return;
		if (thumbnailSprite != null && !string.IsNullOrEmpty(shopItem.spriteName))
			thumbnailSprite.SetSprite(shopItem.spriteName);
		if (nameText != null)
			nameText.SetText(shopItem.Name, true);
		if (amountText != null)
			amountText.SetText(shopItem.GetQuantityByItemType(ChestItemType).ToString(), true);
		buyButton.UpdatePrice();
	}

	private void BuyButtonClickHandler()
	{
		if (shopItem == null)
			return;
		// The item is captured at click time, so a later AssignShopItem does not change what the
		// callback reports.
		ShopItem item = shopItem;
		MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId,
			verifiedProduct => PurchaseCompleted(item, verifiedProduct));
	}

	protected virtual void PurchaseCompleted(ShopItem item, IAPVerifiedProduct verifiedProduct)
	{
		AnalyticsManager.SendBusinessEvent(item, verifiedProduct, item.analyticsItemType, item.analyticsItemId);
		if (OnChestPurchased != null)
			OnChestPurchased(this, item);
	}
}
