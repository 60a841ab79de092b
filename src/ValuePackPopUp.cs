using UnityEngine;

/// <summary>
/// Offer pop-up of one value pack (one pop-up per pack in the scene, each with its product id).
/// The caller sets promoId before showing it: "VALUEPACKGENE1" and "VALUEPACKCONCH1" for the first
/// gene and conch packs, "VALUEPACK" for the rotating pack. It shows the time the promotion has
/// left and buys the pack; a purchase completes the promotion and takes its offer button away.
/// </summary>
public class ValuePackPopUp : PopUp
{
    public const string FIRST_GENE_PROMO_ID = "VALUEPACKGENE1";
    public const string FIRST_CONCH_PROMO_ID = "VALUEPACKCONCH1";
    public const string VALUE_PACK_PROMO_ID = "VALUEPACK";

    /// <summary>The bundle this pop-up sells.</summary>
    public string productId;
    public IAPSpriteButton buyButton;
    public tk2dTextMesh timeText;

    /// <summary>The promotion the pop-up was opened for.</summary>
    public string promoId = VALUE_PACK_PROMO_ID;

    private bool isUpdating;

    public float TimeRemaining
    {
        get
        {
            var promotions = MonoSingleton<PromotionManager>.Instance;
            switch (promoId)
            {
                case FIRST_GENE_PROMO_ID: return promotions.FirstGeneValuePackTimeRemaining;
                case FIRST_CONCH_PROMO_ID: return promotions.FirstConchValuePackTimeRemaining;
                default: return promotions.ValuePackTimeRemaining;
            }
        }
    }

    public override bool Init()
    {
        if (base.Init())
        {
            if (buyButton != null)
            {
                buyButton.AssignShopItem(MonoSingleton<ShopManager>.Instance.FindItem(productId));
                buyButton.OnClick += BuyButtonClickHandler;
            }
            return true;
        }
        return false;
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();
        isUpdating = true;
        UpdateTimeText();
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(isSilent);
        isUpdating = false;
        MonoSingleton<UIManager>.Instance.ResumeCountingOfferButtons();
    }

    private void Update()
    {
        if (isUpdating)
        {
            UpdateTimeText();
        }
    }

    private void UpdateTimeText()
    {
        float timeRemaining = TimeRemaining;
        if (timeText != null)
        {
            if (!MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                timeText.SetText("--:--:--");
            }
            else
            {
                timeText.SetText(timeRemaining > 0f ? DateTimeEx.SecondsToHourMinutesString(timeRemaining) : "0:00:00");
            }
        }
        if (timeRemaining <= 0f && MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
        {
            // The offer ran out while open.
            isUpdating = false;
            HidePopUp();
        }
    }

    private void BuyButtonClickHandler()
    {
        var item = MonoSingleton<ShopManager>.Instance.FindItem(productId);
        if (item == null)
        {
            return;
        }
        string boughtPromoId = promoId;
        MonoSingleton<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, verifiedProduct =>
        {
            HidePopUp();
            MonoSingleton<PromotionManager>.Instance.CompletePromotion(boughtPromoId);
            var ui = MonoSingleton<UIManager>.Instance;
            switch (boughtPromoId)
            {
                case FIRST_GENE_PROMO_ID: ui.HideFirstGeneValuePackOfferButton(true); break;
                case FIRST_CONCH_PROMO_ID: ui.HideFirstConchValuePackOfferButton(true); break;
                default: ui.HideValuePackOfferButton(true); break;
            }
            AnalyticsManager.SendBusinessEvent(item, verifiedProduct, "ValuePack", boughtPromoId);
        });
    }
}
