using System.Collections.Generic;
using Evmevan;

/// <summary>
/// A limited offer of one bundle of the shop: it shows the bundle's gems and crystals and the time
/// the offer has left, and buys it; the shop gives the bundle, its gems and crystals fly in and the
/// game saves. Hiding lets the offer buttons count again.
/// </summary>
public abstract class LimitedOfferPopUp : PopUp
{
    public IAPSpriteButton buyButton;
    public tk2dTextMesh gemsAmountText;
    public tk2dTextMesh crystalsAmountText;
    public tk2dTextMesh timeText;
    public int gemParticleCount = 25;

    /// <summary>The bundle's key: its product id is the shop's prefix, "bundle." and the key.</summary>
    protected abstract string BundleKey { get; }
    protected abstract string AnalyticsItemId { get; }
    /// <summary>Seconds the offer has left; 0 or less once it is over.</summary>
    protected abstract float TimeRemaining { get; }
    /// <summary>After a purchase: what the offer's button and promotion become.</summary>
    protected abstract void OnPurchased(BundleShopItem bundle);

    public BundleShopItem Bundle
    {
        get { return FindBundle(BundleKey); }
    }

    /// <summary>
    /// The shop's ids share one prefix (an item's id is the prefix and its short key); a bundle's id is
    /// that prefix, "bundle." and its key.
    /// </summary>
    public static BundleShopItem FindBundle(string key)
    {
        string identifier = ShopIdentifier("bundle." + key);
        return identifier != null ? MonoSingleton<ShopManager>.Instance.FindItem(identifier) as BundleShopItem : null;
    }

    /// <summary>The store id of the shop item with that key: the shop's prefix and the key (null before the shop has loaded).</summary>
    public static string ShopIdentifier(string key)
    {
        ShopManager shop = MonoSingleton<ShopManager>.Instance;
        if (shop.Items != null)
        {
            foreach (ShopItem item in shop.Items)
            {
                if (!string.IsNullOrEmpty(item.shortKey) && item.identifier != null && item.identifier.EndsWith(item.shortKey))
                {
                    return item.identifier.Substring(0, item.identifier.Length - item.shortKey.Length) + key;
                }
            }
        }
        return null;
    }

    public override bool Init()
    {
        if (base.Init())
        {
            buyButton.OnClick += BuyButtonClickHandler;
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        BundleShopItem bundle = Bundle;
        buyButton.AssignShopItem(bundle);
        buyButton.IsEnabled = bundle != null;
        gemsAmountText.SetText(string.Format(Language.Get("ui_textformat_gem", "Game"), CountOf(bundle, ShopItem.ItemType.Gems)), true);
        crystalsAmountText.SetText(string.Format(Language.Get("ui_textformat_crystal", "Game"), CountOf(bundle, ShopItem.ItemType.Crystals)), true);
        UpdateTimeText();
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        MonoSingleton<UIManager>.Instance.ResumeCountingOfferButtons();
    }

    private void Update()
    {
        UpdateTimeText();
    }

    private void UpdateTimeText()
    {
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            timeText.SetText("--:--:--");
        }
        else
        {
            timeText.SetText(DateTimeEx.SecondsToHourMinutesString(System.Math.Max(0f, TimeRemaining)));
        }
    }

    private static int CountOf(BundleShopItem bundle, ShopItem.ItemType type)
    {
        int count = 0;
        for (int i = 0; bundle != null && bundle.bundledItemData != null && i < bundle.bundledItemData.Length; i++)
        {
            if (bundle.bundledItemData[i].itemType == type)
            {
                count += (int)bundle.bundledItemData[i].quantity;
            }
        }
        return count;
    }

    private void BuyButtonClickHandler()
    {
        BundleShopItem bundle = Bundle;
        if (bundle == null)
        {
            return;
        }
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(bundle, MonoSingleton<CloudSaveManager>.Instance.UserId, verifiedProduct => PurchasedHandler(bundle, verifiedProduct));
    }

    /// <summary>The shop has given the bundle (gems and crystals included) before this runs.</summary>
    private void PurchasedHandler(BundleShopItem bundle, IAPVerifiedProduct verifiedProduct)
    {
        List<CrystalData> crystals = MonoSingleton<CrystalManager>.Instance.GetNewAcquiredCrystals();
        MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();

        HidePopUp();
        OnPurchased(bundle);

        MonoSingleton<UIManager>.Instance.ShowReceiveTournamentRewardEffect(CountOf(bundle, ShopItem.ItemType.Gems), gemParticleCount, crystals);
        AnalyticsManager.SendBusinessEvent(bundle, verifiedProduct, "LimitedOffer", AnalyticsItemId);
        MonoSingleton<GameManager>.Instance.SaveGame(true);
    }
}
