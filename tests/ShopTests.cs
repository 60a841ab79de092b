using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : EconomyTest
{
    /// <summary>Starts the game and opens the shop tab; returns the row selling the item.</summary>
    static ShopMenuListItem OpenShopAt(string shortKey)
    {
        StartGame();
        FrameLoop.RunFrames(20);
        Click(UIManager.Instance.uiMenuTabButtons[4]);
        return UIManager.Instance.uiShop.GetComponent<ShopMenuList>().ListItems.First(i => i.ShopItem.shortKey == shortKey);
    }

    [Fact]
    public void Shop_AGemPackIsGrantedOnlyWhenPaidAndOnlyOnce()
    {
        ShopMenuListItem row = OpenShopAt("gems1");
        string productId = row.ShopItem.identifier;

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
        ShopMenuListItem row = OpenShopAt("dmgmultiply");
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
        string gemsId = OpenShopAt("gems1").ShopItem.identifier;
        ShopItem pack = ShopManager.Instance.FindItem(gemsId.Replace("gems1", "bundle.evmevancrab"));
        IAPAgent.MarkNextPurchasePaid(pack.identifier);
        ShopManager.Instance.RequestItemPurchase(pack, CloudSaveManager.Instance.UserId, null);
        Assert.False(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);

        Reopen(keepLocalData: false);
        OpenShopAt("gems1");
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
