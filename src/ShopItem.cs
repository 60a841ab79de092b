/*
 * Models shop entries: display text comes from the "Shop" localization sheet keyed by shortKey,
 * the price comes from a field, a delegate or an in-app purchase product, and the granted goods
 * are ItemData records. Subclasses change only what they must: the format arguments for name and
 * description, the price source, or which ItemData array GetItemData returns.
 * GetQuantityByItemType always goes through the virtual GetItemData, so bundles are totalled with
 * no extra code. SetIAPProduct fills the store fields, sets IsInit and raises OnUpdated.
 * SubscriptionShopItem hands out its daily items in order through Claim.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Evmevan;

public class ShopItem
{
    private const string LOCALIZATION_SHEET_NAME = "Shop";
    // Positions of the power-up items in ShopManager.Items.
    public const int AllCreatureBuff = 1, AutoSummoning = 2, AbyssDistanceBoost = 5;

    public enum CurrencyType
    {
        Gold,
        Gem,
        RealMoney
    }

    public enum ItemType
    {
        None = 0,

        MassiveGold,
        InstantKill,
        AbyssDistance,
        DmgMultiply,
        AutoSpawn,
        Gems,
        UltimateGoldBoost,
        Crystals,
        PrestigeNoReset,
        Charge,
        Bundle,

        GemCrystalBundle,

        AllPowers,
        EvmevanCrab,

        GarnetGemFullSet,
        VipSubscription,

        Chest,

        AmethystGemFullSet,
        EmeraldGemFullSet,

        EventChest,

        SkillPoint,

        Skin_HLWN2018_IAP1,
        Skin_HLWN2018_IAP2,
        Skin_HLWN2018_IAP3,

        Skin_XMAS2018_IAP1,
        Skin_XMAS2018_IAP2,
        Skin_XMAS2018_IAP3,

        Skin_CNY2019_IAP1,
        Skin_CNY2019_IAP2,
        Skin_CNY2019_IAP3,

        Skin_CARNIVAL2019_IAP1,
        Skin_CARNIVAL2019_IAP2,
        Skin_CARNIVAL2019_IAP3,

        Skin_EASTER2019_IAP1,
        Skin_EASTER2019_IAP2,
        Skin_EASTER2019_IAP3,

        BurrowCrab,

        MassiveGoldSwarm
    }

    /// <summary>
    /// Raised only by SetIAPProduct, after the store price, text and currency have been stored.
    /// </summary>
    public event Action OnUpdated;

    public string identifier;
    public string shortKey;
    public string spriteName;
    public bool isConsumable;
    public bool isIAP;
    public CurrencyType currency;
    /// <summary>
    /// Only the base Price getter reads this field, so DynamicPriceShopItem ignores it.
    /// </summary>
    public ObscuredDouble price;
    public string currencyCode;
    public string formattedPrice;
    public string specialPriceText;
    public ItemType itemType;
    public struct ItemData
    {
        public ItemType itemType;
        public ObscuredInt quantity;
    }
    public ObscuredInt quantity;
    public ItemData itemData;
    public Func<bool> enabledDelegate;

    public string analyticsItemType;
    public string analyticsItemId;

    public bool IsInit { get { return isInit; } }
    private bool isInit;

    public virtual string Name
    {
        get
        {
            // For example, shortKey "gems" gives the key "gems_name" in the "Shop" sheet.
            string langKey = string.Format("{0}_{1}", shortKey, "name");
            return Language.Get(langKey, LOCALIZATION_SHEET_NAME);
        }
    }

    public virtual string Description
    {
        get
        {
            string langKey = string.Format("{0}_{1}", shortKey, "desc");
            return Language.Get(langKey, LOCALIZATION_SHEET_NAME);
        }
    }

    public virtual string CurrencyCode { get { return currencyCode; } }
    public virtual double Price { get { return price; } }
    public virtual string FormattedPrice
    {
        get
        {
            // For an IAP item, "..." is shown until SetIAPProduct supplies the store text. Other
            // items print Price with the "0" format, so 250.6 shows as "251".
            if (string.IsNullOrEmpty(formattedPrice))
            {
                return isIAP ? "..." : Price.ToString("0");
            }
            return formattedPrice;
        }
    }

    /// <summary>
    /// Falls back to FormattedPrice, so an IAP item with no special text also shows "..." until it
    /// is initialized.
    /// </summary>
    public virtual string SpecialPriceText { get { return string.IsNullOrEmpty(specialPriceText) ? FormattedPrice : specialPriceText; } }

    /// <summary>
    /// Copies the store's formatted price, amount and currency code, then marks the item
    /// initialized before notifying listeners, so handlers see IsInit as true.
    /// </summary>
    public void SetIAPProduct(IAPProduct product)
    {
        formattedPrice = product.m_formattedPrice;
        price = product.m_currencyAmount;
        currencyCode = product.m_currencyCode;
        isInit = true;

        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }

    public virtual ItemData[] GetItemData()
    {
        // Wraps the single itemData, so for a plain item GetQuantityByItemType returns
        // itemData.quantity when the type matches and 0 otherwise.
        return new ItemData[] { itemData };
    }

    /// <summary>
    /// Adds up every matching entry, so duplicate types accumulate: a bundle with Gems entries of
    /// 100 and 50 returns 150. A type with no entry returns 0.
    /// </summary>
    public virtual int GetQuantityByItemType(ItemType itemType)
    {
        var itemData = GetItemData();
        var total = 0;
        for (int i = 0; i < itemData.Length; i++)
        {
            if (itemData[i].itemType == itemType)
            {
                total += itemData[i].quantity;
            }
        }
        return total;
    }
}

public class GemShopItem : ShopItem
{
    public override string Name
    {
        // The localized name is a format string, and quantity fills its {0}.
        get { return string.Format(base.Name, quantity); }
    }

    public override string Description
    {
        get { return string.Format(base.Description, quantity); }
    }
}

public class DynamicDescriptionShopItem : ShopItem
{
    public Func<object[]> dynamicDescriptionDelegate;

    public override string Description
    {
        // The delegate runs on every read, and the objects it returns fill {0}, {1} and so on in
        // the localized description.
        get { return string.Format(base.Description, dynamicDescriptionDelegate()); }
    }
}

public class DynamicPriceShopItem : ShopItem
{
    public Func<double> dynamicPriceDelegate;

    public override double Price
    {
        // Read fresh on each access, so FormattedPrice for a non-IAP item with no stored text
        // follows the delegate's current value.
        get { return dynamicPriceDelegate(); }
    }
}

public class BundleShopItem : ShopItem
{
    public ItemType[] bundledItemTypes;
    public int[] bundledItemQuantity;

    public ItemData[] bundledItemData;

    /// <summary>
    /// Returns the stored array itself, and GetQuantityByItemType sums over its entries.
    /// </summary>
    public override ItemData[] GetItemData()
    {
        return bundledItemData;
    }
}

public class GemCrystalBundleShopItem : ShopItem
{
    public int quantity2;

    public override string Name
    {
        // quantity fills {0} and quantity2 fills {1} in the localized name, and likewise in the
        // description below.
        get { return string.Format(base.Name, quantity, quantity2); }
    }

    public override string Description
    {
        get { return string.Format(base.Description, quantity, quantity2); }
    }
}

public class SubscriptionShopItem : ShopItem
{
    /// <summary>
    /// One entry per day, handed out in array order by Claim.
    /// </summary>
    public ItemData[] dailyItems;

    /// <summary>
    /// A null value means the subscription is inactive (see IsActive).
    /// </summary>
    public DateTime? startDate;
    public ObscuredInt collectedDays = 0;

    public bool IsActive
    {
        get { return startDate.HasValue; }
    }

    /// <summary>
    /// Restarts the daily sequence from its first entry.
    /// </summary>
    public void Activate(DateTime startDate)
    {
        this.startDate = startDate;
        collectedDays = 0;
    }

    /// <summary>
    /// Returns the next days entries, starting at collectedDays. If the request would run past the
    /// end, it returns an empty array and changes nothing. With 30 items and 28 collected, Claim(2)
    /// returns entries 28 and 29, but Claim(3) returns an empty array.
    /// </summary>
    public ItemData[] Claim(int days)
    {
        var data = new ItemData[] { };

        if (collectedDays + days <= dailyItems.Length)
        {
            data = new ItemData[days];
            for (int i = 0; i < days; i++)
            {
                data[i] = dailyItems[collectedDays + i];
            }

            collectedDays += days;

            // Once the last day is claimed, the subscription deactivates and its counter resets,
            // so Activate must be called before anything more can be claimed.
            if (collectedDays >= dailyItems.Length)
            {
                startDate = null;
                collectedDays = 0;
            }
        }

        return data;
    }
}
