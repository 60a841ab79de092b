/*
 * A purchase popup for the fairy offer passed to SetFairyOffer. Prepare fills the title,
 * description and icon from FairyManager, the price from the matching shop item, optionally a
 * related item's price, and the gem balance. Pressing yes buys straight away through
 * BuyFairyOffer, or, when a confirm button exists, swaps yes for that button so buying takes two
 * steps. While the popup is shown, the gem text follows OnDisplayedGemsUpdated.
 */
using UnityEngine;
using DG.Tweening;

public class FairyOfferPopUp : OptionPopUp
{
	public tk2dTextMesh titleText;
	public tk2dTextMesh descriptionText;
	public tk2dBaseSprite iconSprite;
	public tk2dBaseSprite iconSpriteTop;
	public tk2dTextMesh costText;
	public tk2dTextMesh extraText;	
	public IconText currentGemsText;
	public SpriteButton confirmButton;
	public tk2dTextMesh confirmButtonCostText;
	
	protected Fairy.Offer currentFairyOffer;
	
	public void SetFairyOffer(Fairy.Offer offer)
	{
		currentFairyOffer = offer;
	}
	
	public override bool Init()
	{
		if(base.Init() == true)
		{
            if (confirmButton != null)
            {
                confirmButton.OnClick += ConfirmButtonClickHandler;
            }
			return true;
		}
		return false;
	}
	
	private void ConfirmButtonClickHandler()
	{
		MonoSingleton<FairyManager>.Instance.BuyFairyOffer(currentFairyOffer);
	}
	
	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		
        
		titleText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferTitle(currentFairyOffer));
		descriptionText.SetText(MonoSingleton<FairyManager>.Instance.GetFairyOfferDescription(currentFairyOffer));
		
		FairyOfferData fairyOfferData = MonoSingleton<FairyManager>.Instance.GetFairyOfferData(currentFairyOffer);
		ShopItem item = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.shopItemIdentifier);
		// If the shop item isn't found, the price texts keep their old values and the buttons are
		// not reset. When it is found, each prepare hides the confirm button and shows yes again.
		if(item != null)
		{
			costText.SetText(item.FormattedPrice);
            if (confirmButtonCostText != null)
            {
                confirmButtonCostText.SetText(item.FormattedPrice);
            }
            if (confirmButton != null)
            {
                confirmButton.gameObject.SetActive(false);
            }
            yesButton.gameObject.SetActive(true);
        }
		
        // The icon is set whether or not the shop item was found.
        iconSprite.SetSprite(fairyOfferData.iconSprite);

		if(extraText != null && string.IsNullOrEmpty(fairyOfferData.relatedShopItemIdentifier) == false)
		{
			ShopItem relatedItem = MonoSingleton<ShopManager>.Instance.FindItem(fairyOfferData.relatedShopItemIdentifier);
			
			if(relatedItem != null)
			{
				extraText.SetText(relatedItem.FormattedPrice);
			}
		}
		
		UpdateCurrentGems();
	}

    /// <summary>
    /// With a confirm button the purchase waits for the second click, which
    /// ConfirmButtonClickHandler handles.
    /// </summary>
    protected override void YesButtonClickHandler()
    {
        base.YesButtonClickHandler();
        if (confirmButton != null)
        {
            confirmButton.gameObject.SetActive(true);
            yesButton.gameObject.SetActive(false);
        }
        else
        {
            MonoSingleton<FairyManager>.Instance.BuyFairyOffer(currentFairyOffer);
        }
    }

    /// <summary>
    /// The subscription here is paired with the unsubscription in HidePopUp, so the handler doesn't
    /// stack across repeated shows.
    /// </summary>
    public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
		
		if(currentGemsText != null)
		{
			PlayerSystem.Instance.OnDisplayedGemsUpdated += UpdateCurrentGems;
		}
	}
	
	public override void HidePopUp(bool isSilent = false)
	{
		base.HidePopUp(false);
		
		if(currentGemsText != null)
		{
			PlayerSystem.Instance.OnDisplayedGemsUpdated -= UpdateCurrentGems;
		}
	}
	
	/// <summary>
	/// The null check lets popups without a gem display share this code.
	/// </summary>
	private void UpdateCurrentGems()
	{
		if(currentGemsText != null)
		{
			currentGemsText.SetText(PlayerSystem.Instance.DisplayedGems.ToString());
		}
	}
}
