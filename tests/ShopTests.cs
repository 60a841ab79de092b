/*
 * Tests purchases through the shop and the offer pop-ups, with IAPAgent deciding payment: a
 * purchase succeeds only after MarkNextPurchasePaid for that product. OpenShopAt starts the game,
 * opens the shop tab and returns the row for an item's short key, along with its product id. The
 * tests cover a gem pack bought once per payment, a gem-priced perk, restoring a crab pack on a
 * new device, a VIP subscription claimed day by day, and a value pack plus the super bundle made
 * live by a promotion saved to the server.
 */
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class ShopTests : EconomyTest
{
    /// <summary>Starts the game and opens the shop tab; returns the row showing the item's name, and its product.</summary>
    static ShopMenuListItem OpenShopAt(string shortKey, out string productId)
    {
        StartGame();
        // The started game gets 20 frames before the tab is opened; the VIP and offer tests wait
        // the same before their buttons.
        FrameLoop.RunFrames(20);
        Click(UIManager.Instance.uiMenuTabButtons[4]);
        ShopItem item = ShopManager.Instance.Items.First(i => i.shortKey == shortKey);
        productId = item.identifier;
        // Single fails unless exactly one visible row shows the item's name.
        return Object.FindObjectsOfType<ShopMenuListItem>().Single(r => r.nameText.text == item.Name);
    }

    [Fact]
    public void Shop_AGemPackIsGrantedOnlyWhenPaidAndOnlyOnce()
    {
        ShopMenuListItem row = OpenShopAt("gems1", out string productId);

        Click(row.buyButton);
        // A click with no paid mark grants nothing.
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);

        IAPAgent.MarkNextPurchasePaid(productId);
        Click(row.buyButton);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
        // Saved reads the stored Player data, so the gems are saved as soon as they are granted.
        Assert.Equal(180, (int)Saved("Player")["Gem"]);

        Click(row.buyButton);
        // The mark covered one purchase only; this third click is unpaid again and the total stays
        // 180.
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void AGemPerkIsRefusedWhenShortAndTakesItsPriceOtherwise()
    {
        ShopMenuListItem row = OpenShopAt("dmgmultiply", out _);
        PlayerSystem.Instance.IncreaseProgress(30);
        GiveGems(99);
        // With 99 gems the button is still enabled, so a shortfall is only refused after the
        // press.
        Assert.True(row.buyButton.IsEnabled);

        Click(row.buyButton);
        Assert.True(IsShown(PopUpManager.PopUpType.NOT_ENOUGH_GEM));
        Assert.Equal(99, (int)PlayerSystem.Instance.Gems);
        Assert.False(PowerUpManager.Instance.dmgBoostSpecialPowerUp.IsActive);

        GiveGems(1);
        Click(row.buyButton);
        // 99 + 1 = 100 gems is exactly the price, leaving 0.
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        Assert.True(PowerUpManager.Instance.dmgBoostSpecialPowerUp.IsActive);
        // The button turns off while the perk is active.
        Assert.False(row.buyButton.IsEnabled);
    }

    [Fact]
    public void RestoreGivesBackAnOwnedCrabPackOnANewDeviceButNeverTwice()
    {
        OpenShopAt("gems1", out string gemsId);
        // The crab pack's product id is built from the gem pack's by swapping the last part, so
        // the two share a prefix.
        ShopItem pack = ShopManager.Instance.FindItem(gemsId.Replace("gems1", "bundle.evmevancrab"));
        IAPAgent.MarkNextPurchasePaid(pack.identifier);
        // Requested directly rather than through a row; the pack both unlocks the crab and gives
        // 180 gems.
        ShopManager.Instance.RequestItemPurchase(pack, CloudSaveManager.Instance.UserId, null);
        Assert.False(SpecialCreatureSystem.Instance.GetCreatureSlotByCreatureType(SpecialCreatureSystem.CreatureType.EvmevanCrab).IsLocked);
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);

        // Dropping local data acts as a new device, so the crab is locked again.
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
        // Two restores leave the gems at 180, so the second press grants nothing more.
        Assert.Equal(180, (int)PlayerSystem.Instance.Gems);
    }

    [Fact]
    public void Vip_APaidSubscriptionsDaysAreClaimedEachOnItsDayWithTheirPearlsAndThePearlCrabs()
    {
        ParseServerStandIn.Clock = () => new System.DateTime(2090, 5, 1, 12, 0, 0, System.DateTimeKind.Utc);
        // Local data with a named player is written before the game starts.
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" });
        StartGame();
        FrameLoop.RunFrames(20);
        SlideOutAndClick(UIManager.Instance.vipSubscriptionOfferButton);
        var offer = (VipSubscriptionOfferPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.VIP_PACK_OFFER);
        Assert.True(offer.gameObject.activeSelf);
        // 15 daily claims of 250 gems each make up the subscription.
        Assert.Equal("250 gems a day for 15 days", offer.extraInfoText1.text);
        SubscriptionShopItem vip = ShopManager.Instance.VipPackShopItem;
        Click(offer.buyButton);
        // The unpaid click leaves the subscription inactive.
        Assert.False(vip.IsActive);

        IAPAgent.MarkNextPurchasePaid(vip.identifier);
        Click(offer.buyButton);
        var claim = (VipSubscriptionClaimPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM);
        Assert.True(claim.gameObject.activeSelf);
        Click(claim.claimButton);
        Assert.Equal(250, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(1, (int)vip.collectedDays);
        // Within 1.5 seconds the claim pop-up closes and the pearl crab effect plays.
        FrameLoop.RunSeconds(1.5f);
        Assert.False(claim.gameObject.activeSelf);
        Assert.True(EffectsManager.Instance.GetSceneEffect(EffectsManager.Effects.PearlCrab).gameObject.activeSelf);
        // The pearl crabs fly once: the gem counter ends at the gems held.
        FrameLoop.RunSeconds(8);
        Assert.Equal("250", UIManager.Instance.playerGemText.text.text);
        // No frame threw while the effect ran.
        Assert.Empty(FrameLoop.Exceptions);

        // The next day the claim opens at the start, its day lit apart from the days to come.
        Reopen(keepLocalData: true);
        // The server clock moves on one day so the second day's claim is due.
        ParseServerStandIn.Clock = () => new System.DateTime(2090, 5, 2, 12, 0, 0, System.DateTimeKind.Utc);
        StartGame();
        claim = (VipSubscriptionClaimPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.VIP_PACK_CLAIM);
        Assert.True(claim.gameObject.activeSelf);
        // dayItems is zero-based: index 1 is the day being claimed and index 2 the one still to
        // come.
        Assert.NotEqual(claim.dayItems[2].highlightSprite.color, claim.dayItems[1].highlightSprite.color);
        Click(claim.claimButton);
        // Two claims of 250 make 500.
        Assert.Equal(500, (int)PlayerSystem.Instance.Gems);
        Assert.Equal(2, (int)ShopManager.Instance.VipPackShopItem.collectedDays);
    }

    [Fact]
    public void Offers_AValuePackAndTheSuperBundleAreBoughtOnlyWhenPaidAndCloseTheirOffers()
    {
        // Saves a live promotion for the super bundle to the server: active, at most one
        // completion, and dated from a day ago to a day ahead.
        var promotion = new ParseObject("Promotions");
        (promotion["isActive"], promotion["minVersion"], promotion["maxCompleteCount"]) = (true, 0, 1);
        (promotion["startDate"], promotion["endDate"]) = (System.DateTime.UtcNow.AddDays(-1), System.DateTime.UtcNow.AddDays(1));
        promotion["productId"] = "com.evmevan.crabwar.super.bundle";
        promotion.SaveAsync().Wait();
        // A player who has seen the skill tree is offered the first gene pack.
        SavedBefore(new PlayerSystemSaveData { Name = "Pinchy" }, tutorial: "{\"Intro\":true,\"EnteredSkillTree\":true}");
        StartGame();
        FrameLoop.RunFrames(20);
        SlideOutAndClick(UIManager.Instance.firstGeneValuePackOfferButton);
        var pack = (ValuePackPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.VALUEPACK_GENE1);
        Click(pack.buyButton);
        Assert.Equal(0, (int)PlayerSystem.Instance.Gems);
        // An unpaid purchase leaves the pack pop-up open.
        Assert.True(pack.gameObject.activeSelf);

        IAPAgent.MarkNextPurchasePaid(pack.productId);
        Click(pack.buyButton);
        Assert.Equal(500, (int)PlayerSystem.Instance.Gems);
        Assert.False(pack.gameObject.activeSelf);

        // The offer column slides back in after 5 s untouched.
        FrameLoop.RunSeconds(6);
        SlideOutAndClick(UIManager.Instance.superBundleOfferButton);
        var bundle = (SuperBundleOfferPopUp)PopUpManager.Instance.GetPopUp(PopUpManager.PopUpType.SUPER_BUNDLE_OFFER);
        Assert.True(bundle.gameObject.activeSelf);
        IAPAgent.MarkNextPurchasePaid("com.evmevan.crabwar.super.bundle");
        Click(bundle.buyButton);
        // The bundle adds 6000 to the 500 from the gene pack.
        Assert.Equal(6500, (int)PlayerSystem.Instance.Gems);
        Assert.False(bundle.gameObject.activeSelf);
        Assert.Empty(FrameLoop.Exceptions);
    }
}
