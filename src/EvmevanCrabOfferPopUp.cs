using UnityEngine;

/// <summary>
/// The limited offer of the special crab's bundle (the crab and gems), for EVMEVAN_CRAB_LIMITED_OFFER
/// and, while the shop runs a promotion of it, EVMEVAN_CRAB_LIMITED_OFFER_PROMO. Without the
/// promotion the offer lasts 72 hours from its offer date, which opening it sets when the offer is
/// due again; with it, until the promotion ends. Buying it takes the offer button away and
/// completes the promotion.
/// </summary>
public class EvmevanCrabOfferPopUp : LimitedOfferPopUp
{
    public GameObject promoObject;

    protected override string BundleKey { get { return "evmevancrab"; } }
    protected override string AnalyticsItemId { get { return "EvmevanPack"; } }

    private PromotionManager.Promotion Promotion
    {
        get
        {
            BundleShopItem bundle = Bundle;
            return bundle != null ? MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(bundle.identifier) : null;
        }
    }

    protected override float TimeRemaining
    {
        get
        {
            if (MonoSingleton<PromotionManager>.Instance.GetIsEvmevanPackPromoActive())
            {
                return MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime(Promotion.id);
            }
            return PlayerSystem.Instance.EvmevanCrabOfferRemainingTime;
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        bool isPromo = MonoSingleton<PromotionManager>.Instance.GetIsEvmevanPackPromoActive();
        PlayerSystem player = PlayerSystem.Instance;
        if (!isPromo && MonoSingleton<TimeManager>.Instance.IsServerTimeSync && player.EvmevanCrabOfferDateRequiresSetting && player.IsEvmevanCrabOfferAvailable)
        {
            player.SetEvmevanCrabOfferDate(MonoSingleton<TimeManager>.Instance.ServerUtcTime);
            MonoSingleton<UIManager>.Instance.evmevanCrabOfferButton.CheckRemainingTime();
        }
        promoObject.SetActiveWithCheck(isPromo);
        base.PrepareBeforeShowPopUp();
    }

    protected override void OnPurchased(BundleShopItem bundle)
    {
        MonoSingleton<UIManager>.Instance.HideEvmevanCrabOfferButton(true);
        PromotionManager.Promotion promotion = MonoSingleton<PromotionManager>.Instance.GetPromotionByProductId(bundle.identifier);
        if (promotion != null)
        {
            MonoSingleton<PromotionManager>.Instance.CompletePromotion(promotion);
        }
    }
}
