/*
 * Presents a limited-time bundle offer that lists the bundle's quantities, counts down the
 * promotion's remaining time and runs the purchase. Init binds the buy button to the shop item
 * looked up by product id. PrepareBeforeShowPopUp caches pearlsAmount and seeds timeRemaining,
 * which Update then decrements each frame while isUpdating is set. A completed purchase hides the
 * offer button, completes the promotion, plays a reward effect sized by pearlsAmount, hides the
 * pop-up, sends analytics and saves.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class SuperBundleOfferPopUp : PopUp
{
    public tk2dTextMesh timeText;
    public tk2dTextMesh timeLabel;
    public IAPSpriteButton buyButton;
    
    public tk2dTextMesh pearlsAmountText;
    public tk2dTextMesh gemsAmountText;
    public tk2dTextMesh geneAmountText;
    public tk2dTextMesh legendConchAmountText;
    public tk2dTextMesh conchAmountText;
    public tk2dTextMesh originalPriceText;

    /// <summary>
    /// Seconds left on the promotion, set in PrepareBeforeShowPopUp and reduced by frame time in
    /// Update.
    /// </summary>
    private double timeRemaining = 0;
    /// <summary>
    /// Cached in PrepareBeforeShowPopUp and read later inside the purchase callback, so it depends
    /// on the pop-up having been prepared first.
    /// </summary>
    private int pearlsAmount;
    private bool isUpdating = true;
    
    public override bool Init()
    {
        if(base.Init())
        {
            var superBundlePack = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.super.bundle");
            buyButton.AssignShopItem(superBundlePack);
            buyButton.OnClick += BuyButtonClickHandler;
            return true;
        }
        return false;
    }

    private void BuyButtonClickHandler()
    {
        var item = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.super.bundle") as BundleShopItem;
        // Effect auto-play is switched off before the request; in this class it is turned back on
        // only in the reward effect's completion callback.
        MonoSingleton<GameManager>.Instance.AutoPlayEffects = false;
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, (verifiedProduct)=>{
            MonoSingleton<UIManager>.Instance.HideSuperBundleOfferButton(true);
            MonoSingleton<PromotionManager>.Instance.CompletePromotion(MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.super.bundle"));
            MonoSingleton<UIManager>.Instance.HideMenu();

            var easterRabbitEffect = MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.EasterRabbitEffect) as EasterRabbitEffect;
            // The effect's gem amount must be set before PlayEffect so the animation reflects the
            // bundle's first quantity.
            easterRabbitEffect.gemAmount = pearlsAmount;

            MonoSingleton<EffectsManager>.Instance.PlayEffect(
                EffectsManager.Effects.EasterRabbitEffect, null, null, null, null, false, () =>
                {
                    MonoSingleton<GameManager>.Instance.AutoPlayEffects = true;

                    MonoSingleton<CrystalManager>.Instance.ResetNewAcquiredCrystals();
                });
            
            // This calls the override below, which also resumes counting on the offer buttons.
            HidePopUp();
            AnalyticsManager.SendBusinessEvent(item, verifiedProduct, "LimitedOffer", "EASTER2019SuperBundleOffer");
            MonoSingleton<GameManager>.Instance.SaveGame(true);
        });
    }
    
    protected override void PrepareBeforeShowPopUp ()
    {
        base.PrepareBeforeShowPopUp ();
        var item = MonoSingleton<ShopManager>.Instance.FindItem("com.evmevan.crabwar.super.bundle") as BundleShopItem;
        // Indexes 0 to 4 map to pearls, gems, gene, legend conch and conch, so the bundle needs at
        // least five quantities.
        pearlsAmount = item.bundledItemQuantity[0];
        pearlsAmountText.SetText(string.Format("x{0}", pearlsAmount));
        gemsAmountText.SetText(string.Format("x{0}", item.bundledItemQuantity[1]));
        geneAmountText.SetText(string.Format("x{0}", item.bundledItemQuantity[2]));
        legendConchAmountText.SetText(string.Format("x{0}", item.bundledItemQuantity[3]));
        conchAmountText.SetText(string.Format("x{0}", item.bundledItemQuantity[4]));
        
        //Update remaining time
        var promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.super.bundle");
        // A countdown is shown only when server time is synced, the promotion exists and it is
        // active; otherwise the remaining time is zeroed.
        if (MonoSingleton<TimeManager>.Instance.IsServerTimeSync && promotion != null && MonoSingleton<PromotionManager>.Instance.IsPromotionActive(promotion.id))
        {
            timeRemaining = MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime(MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId("com.evmevan.crabwar.super.bundle").id);
        }
        else
        {
            timeRemaining = 0;
        }
        UpdateRemainingTimeText();
        // The text is refreshed immediately, then the countdown is re-armed, because Update may
        // have stopped it during an earlier showing.
        isUpdating = true;
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        MonoSingleton<UIManager>.Instance.ResumeCountingOfferButtons();
    }

    private void Update()
    {
        if(isUpdating)
        {
            UpdateRemainingTimeText();
            // The text is drawn before this check, so the frame on which time reaches zero shows
            // "0:00:00" and then the countdown stops; the decrement still runs on that frame.
            if(!MonoSingleton<TimeManager>.Instance.IsServerTimeSync || timeRemaining <= 0)
            {
                isUpdating = false;
            }

            timeRemaining -= Time.deltaTime;
        }
    }

    private void UpdateRemainingTimeText()
    {
        // Three display states: dashes without server sync, a countdown while time remains, and
        // zeros once it has run out.
        if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            this.timeText.SetText("--:--:--");   
        }
        else if(timeRemaining > 0)
        {
            this.timeText.SetText(DateTimeEx.SecondsToHourMinutesString(timeRemaining));
        }
        else
        {
            this.timeText.SetText("0:00:00");
        }
    }
}
