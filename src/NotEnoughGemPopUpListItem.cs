using System;
using UnityEngine;

/// <summary>
/// A gem pack offered when the player lacks gems: its name, gem amount, price and a buy button.
/// A completed purchase shows the gems flying in and raises OnItemPurchased.
/// </summary>
public class NotEnoughGemPopUpListItem : MonoBehaviour
{
    public tk2dTextMesh nameText;
    public tk2dTextMesh gemAmountText;
    public tk2dTextMesh priceText;
    public tk2dBaseSprite iconSprite;
    public SpriteButton buyButton;

    public event Action OnItemPurchased;

    private GemShopItem shopItem;
    private bool isButtonWired;

    private void Awake()
    {
        WireButton();
    }

    public void AssignShopItem(GemShopItem item)
    {
        WireButton();
        shopItem = item;
        if (item == null)
        {
            return;
        }
        gemAmountText.SetText(((int)item.quantity).ToString());
        priceText.SetText(item.FormattedPrice);
        if (iconSprite != null && !string.IsNullOrEmpty(item.spriteName))
        {
            iconSprite.SetSprite(item.spriteName);
        }
    }

    public void UpdateNameText(string text)
    {
        nameText.SetText(text);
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
        if (shopItem == null)
        {
            return;
        }
        GemShopItem item = shopItem;
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, verifiedProduct =>
        {
            int gems = (int)item.quantity;
            // Gems are granted by the shop; the effect only brings the displayed count up to it.
            MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(gems, Mathf.Clamp(gems / 20, 10, 50));
            AnalyticsManager.SendBusinessEvent(item, verifiedProduct, "Gems", "NotEnoughGems");
            MonoSingleton<GameManager>.Instance.SaveGame(true);
            if (OnItemPurchased != null)
            {
                OnItemPurchased();
            }
        });
    }
}
