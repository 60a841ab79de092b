/// <summary>
/// The limited offer of the gem pack (gems and crystals) while the shop runs a promotion of it: it
/// lasts until the promotion ends. Each purchase counts towards the promotion; once it is
/// complete or over, the offer button goes.
/// </summary>
public class GemsPackOfferPopUp : LimitedOfferPopUp
{
    protected override string BundleKey { get { return "gempack"; } }
    protected override string AnalyticsItemId { get { return "GemPack"; } }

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
            PromotionManager.Promotion promotion = Promotion;
            return promotion != null ? MonoSingleton<PromotionManager>.Instance.GetPromotionRemainingTime(promotion.id) : 0f;
        }
    }

    protected override void OnPurchased(BundleShopItem bundle)
    {
        PromotionManager promotions = MonoSingleton<PromotionManager>.Instance;
        PromotionManager.Promotion promotion = Promotion;
        if (promotion != null)
        {
            promotions.CompletePromotion(promotion);
        }
        if (promotion == null || !promotions.IsPromotionActive(promotion.id))
        {
            MonoSingleton<UIManager>.Instance.HideGemsPackOfferButton(true);
        }
    }
}
