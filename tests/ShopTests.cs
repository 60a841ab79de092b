using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : EconomyTest
{
    /// <summary>The store sells these products (a catalog in the app's cache, where the billing agent reads it).</summary>
    static void StoreSells(params (string id, ProductType type)[] products)
    {
        var catalog = new ProductCatalog();
        foreach (var (id, type) in products)
            catalog.Add(new ProductCatalogItem { id = id, type = type, price = 4.99m });
        File.WriteAllText(Path.Combine(Application.temporaryCachePath, "IAPProductCatalog.json"), ProductCatalog.Serialize(catalog));
    }

    /// <summary>Starts the game and opens the shop tab; returns the row showing the item's name, and its product.</summary>
    static ShopMenuListItem OpenShopAt(string shortKey, out string productId)
    {
        StartGame();
        FrameLoop.RunFrames(20);
        Click(UIManager.Instance.uiMenuTabButtons[4]);
        ShopItem item = ShopManager.Instance.Items.First(i => i.shortKey == shortKey);
        productId = item.identifier;
        return Object.FindObjectsOfType<ShopMenuListItem>().Single(r => r.nameText.text == item.Name);
    }

    [Fact]
    public void Shop_AGemPackIsGrantedOnlyWhenPaidAndOnlyOnce()
    {
        ShopMenuListItem row = OpenShopAt("gems1", out string productId);
        StoreSells((productId, ProductType.Consumable));

        Click(row.buyButton);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

        IAPAgent.MarkNextPurchasePaid(productId);
        Click(row.buyButton);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(180, (int)Saved("Player")["Gem"]);

        Click(row.buyButton);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void AGemPerkIsRefusedWhenShortAndTakesItsPriceOtherwise()
    {
        ShopMenuListItem row = OpenShopAt("dmgmultiply", out _);
        PlayerSystem.Instance.IncreaseProgress(30);
        GiveGems(99);
        Assert.True(row.buyButton.IsEnabled);

        Click(row.buyButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.Equal(99, (int)PlayerSystem.Instance.Gems);
        Assert.False(PowerUpManager.Instance.dmgBoostSpecialPowerUp.IsActive);

        GiveGems(1);
        Click(row.buyButton);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.True(PowerUpManager.Instance.dmgBoostSpecialPowerUp.IsActive);
        Assert.False(row.buyButton.IsEnabled);
    }

    [Fact]
    public void RestoreGivesBackAnOwnedCrabPackOnANewDeviceButNeverTwice()
    {
        OpenShopAt("gems1", out string gemsId);
        ShopItem pack = ShopManager.Instance.FindItem(gemsId.Replace("gems1", "bundle.evmevancrab"));
        StoreSells((pack.identifier, ProductType.NonConsumable));
        IAPAgent.MarkNextPurchasePaid(pack.identifier);
        ShopManager.Instance.RequestItemPurchase(pack, CloudSaveManager.Instance.UserId, null);
        Assert.False(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);

        Reopen(keepLocalData: false);
        OpenShopAt("gems1", out _);
        ShopMenuList shop = UIManager.Instance.uiShop.GetComponent<ShopMenuList>();
        Assert.True(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        for (int i = 0; i < 2; i++)
        {
            Click(shop.restorePurchasesButton);
            FrameLoop.RunFrames(3);
        }
        Assert.False(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
    }
}
