/*
 * Shows a gift of up to four kinds: gems, crystals, skill points and chests. SetGift stores the
 * amounts, picks a localized title and message by message type, and counts the non-zero kinds.
 * PrepareBeforeShowPopUp then places only the non-zero items in a row centred on x = 420. Closing
 * plays a gem effect sized by the gem amount. SetGift has to run before the popup is shown, so the
 * count and amounts are current.
 */
using UnityEngine;
using Evmevan;

public class GiftPopUp : AutoSizeMessagePopUp
{
	public IconText gemText;
	public IconText crystalText;
	public IconText skillPointText;
	public IconText chestText;

	public SpriteButton claimButton;

	/// <summary>
	/// An amount of zero or less hides that item and leaves it out of the row.
	/// </summary>
	private int claimGemAmount = 0;
	private int claimCrystalAmount = 0;
	private int claimSkillPointAmount = 0;
	private int claimChestAmount = 0;

	/// <summary>
	/// Number of non-zero kinds, counted by SetGift and used to centre the row.
	/// </summary>
	private int itemTypeCount = 0;
	private int messageType = 1;

	protected override void CloseButtonClickHandler() 
	{		
		base.CloseButtonClickHandler();

		if (claimGemAmount > 0)
		{
			// The second argument grows from 10 to 50 with the gem amount. Mathf.Lerp clamps t to
			// 0..1. For example, 6000 gems gives t = 0.5 and 30, any amount from 12000 up gives
			// 50, and 100 gems gives about 10.08, floored to 10.
			MonoSingleton<UIManager>.Instance.ShowGemExplosionEffect(
				claimGemAmount, 
				Mathf.FloorToInt(Mathf.Lerp(10, 50, claimGemAmount / 12000f)), 
				zPosition: -40
			);
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		var numberOfActiveItem = 0;
		// Items are 250 apart and centred on x = 420.
		var itemSpacing = 250f;
		var offset = 420f;

		if (claimGemAmount > 0)
		{
			gemText.SetText(claimGemAmount.ToString(), isLocalized: false, callRefresh: false);
			// x = index*250 - (count-1)*125 + 420. With three items this places them at 170, 420
			// and 670, and a single item sits at 420. The index only advances for shown items, so
			// gaps never appear.
			gemText.transform.SetLocalPositionX(numberOfActiveItem * itemSpacing - (itemTypeCount - 1) * itemSpacing / 2 + offset);
			numberOfActiveItem++;

			gemText.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			gemText.gameObject.SetActiveWithCheck(false);
		}

		if (claimCrystalAmount > 0)
		{
			crystalText.SetText(claimCrystalAmount.ToString(), isLocalized: false, callRefresh: false);
			crystalText.transform.SetLocalPositionX(numberOfActiveItem * itemSpacing - (itemTypeCount - 1) * itemSpacing / 2 + offset);
			numberOfActiveItem++;
			
			crystalText.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			crystalText.gameObject.SetActiveWithCheck(false);
		}

		if (claimSkillPointAmount > 0)
		{
			skillPointText.SetText(claimSkillPointAmount.ToString(), isLocalized: false, callRefresh: false);
			skillPointText.transform.SetLocalPositionX(numberOfActiveItem * itemSpacing - (itemTypeCount - 1) * itemSpacing / 2 + offset);
			numberOfActiveItem++;

			skillPointText.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			skillPointText.gameObject.SetActiveWithCheck(false);
		}

		if (claimChestAmount > 0)
		{
			chestText.SetText(claimChestAmount.ToString(), isLocalized: false, callRefresh: false);
			chestText.transform.SetLocalPositionX(numberOfActiveItem * itemSpacing - (itemTypeCount - 1) * itemSpacing / 2 + offset);
			numberOfActiveItem++;
			
			chestText.gameObject.SetActiveWithCheck(true);
		}
		else
		{
			chestText.gameObject.SetActiveWithCheck(false);
		}
	}

	public void SetGift(int gemAmount, int crystalAmount, int skillPointAmount, int chestAmount, int messageType, string otherGiftsString = "")
	{
		this.claimGemAmount = gemAmount;
		this.claimCrystalAmount = crystalAmount;
		this.claimSkillPointAmount = skillPointAmount;
		this.claimChestAmount = chestAmount;
		this.messageType = messageType;

		// Keys are built from the message type; for example, type 2 reads "ui_popup_gift_title_2"
		// and "ui_popup_gift_message_2" from the "Game" sheet.
		var title = Language.Get("ui_popup_gift_title_" + this.messageType.ToString(), "Game");
		var message = Language.Get("ui_popup_gift_message_" + this.messageType.ToString(), "Game");
		// Extra gift text is appended to the localized message only when it is given.
		if (!string.IsNullOrEmpty(otherGiftsString))
		{
			message += otherGiftsString;
		}

		SetMessage(title, message, string.Empty);

		// Recounted from zero on each call, using the same > 0 tests as PrepareBeforeShowPopUp, so
		// the centring count matches the number of items placed.
		itemTypeCount = 0;
		if (claimGemAmount > 0) itemTypeCount++;
		if (claimCrystalAmount > 0) itemTypeCount++;
		if (claimSkillPointAmount > 0) itemTypeCount++;
		if (chestAmount > 0) itemTypeCount++;
	}
}
