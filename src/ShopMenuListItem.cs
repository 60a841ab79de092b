using System;
using UnityEngine;

/// <summary>
/// One row of the shop screen: a shop item's icon, name, description and buy button. The button is
/// enabled only while the item's enabledDelegate allows it. A gem-priced item the player cannot
/// afford opens the not-enough-gems pop-up instead of buying.
/// </summary>
public class ShopMenuListItem : MonoBehaviour
{
    public tk2dUILayout uiLayout;
    public tk2dBaseSprite iconSprite;
    public tk2dTextMesh nameText;
    public tk2dTextMesh descriptionText;
    public IAPSpriteButton buyButton;

    private ShopItem shopItem;
    private bool isButtonWired;

    public bool IsAvailable
    {
        get { return shopItem != null && (shopItem.enabledDelegate == null || shopItem.enabledDelegate()); }
    }

    private void Awake()
    {
        WireButton();
    }

    public void AssignShopItem(ShopItem item)
    {
        WireButton();
        if (shopItem != null)
        {
            shopItem.OnUpdated -= UpdateItem;
        }
        shopItem = item;
        if (shopItem != null)
        {
            shopItem.OnUpdated += UpdateItem;
        }
        buyButton.AssignShopItem(item);
        UpdateItem();
    }

    /// <summary>Redraws the texts and re-reads whether the item can be bought now.</summary>
    public void UpdateItem()
    {
        if (shopItem == null)
        {
            return;
        }
        if (iconSprite != null && !string.IsNullOrEmpty(shopItem.spriteName))
        {
            iconSprite.SetSprite(shopItem.spriteName);
        }
        nameText.SetText(shopItem.Name, true);
        if (descriptionText != null)
        {
            descriptionText.SetText(shopItem.Description, true);
        }
        buyButton.UpdatePrice();
        buyButton.IsEnabled = IsAvailable;
    }

    private void WireButton()
    {
        if (!isButtonWired && buyButton != null)
        {
            buyButton.OnClick += BuyButtonClickHandler;
            isButtonWired = true;
        }
    }

    private void BuyButtonClickHandler()
    {
        if (!IsAvailable)
        {
            return;
        }
        ShopItem item = shopItem;
        if (!item.isIAP && item.currency == ShopItem.CurrencyType.Gem
            && (item.Price > PlayerSystem.Instance.DisplayedGems || item.Price > (int)PlayerSystem.Instance.Gems))
        {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp((int)Math.Ceiling(item.Price));
            return;
        }
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId,
            verifiedProduct => PurchaseCompleted(item, verifiedProduct));
    }

    private void PurchaseCompleted(ShopItem item, IAPVerifiedProduct verifiedProduct)
    {
        // Bought gems are already stored by the shop; the effect brings the displayed count up.
        int gems = item.GetQuantityByItemType(ShopItem.ItemType.Gems);
        if (gems > 0)
        {
            MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gems, Mathf.Clamp(gems / 20, 10, 50));
        }
        AnalyticsManager.SendBusinessEvent(item, verifiedProduct, item.analyticsItemType, item.analyticsItemId);
        // Store purchases are saved by the shop; a gem or gold purchase is saved here.
        if (!item.isIAP)
        {
            MonoSingleton<GameManager>.Instance.SaveGame(true);
        }
    }
}
