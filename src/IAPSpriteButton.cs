using UnityEngine;

/// <summary>
/// Buy button bound to one shop item: it shows the item's price and redraws when the store's price
/// arrives (ShopItem.OnUpdated). With no item (a product the shop does not know) it is disabled,
/// so a tap never starts a purchase of nothing. The click itself is handled by the owner via OnClick.
/// </summary>
public class IAPSpriteButton : SpriteButton
{
	public tk2dTextMesh priceText;

	private ShopItem shopItem;

	public void AssignShopItem(ShopItem item)
	{
		if (shopItem != item)
		{
			if (shopItem != null)
				shopItem.OnUpdated -= UpdatePrice;
			shopItem = item;
			if (shopItem != null)
				shopItem.OnUpdated += UpdatePrice;
		}
		IsEnabled = shopItem != null;
		UpdatePrice();
	}

	/// <summary>
	/// Shows the store's formatted price, or "..." for a store item whose price has not arrived yet.
	/// </summary>
	public void UpdatePrice()
	{
		if (priceText != null)
			priceText.SetText(shopItem != null ? shopItem.FormattedPrice : string.Empty, true);
	}

	protected virtual void OnDestroy()
	{
		if (shopItem != null)
			shopItem.OnUpdated -= UpdatePrice;
	}
}
