/*
 * Shows a server gift. SetGift stores the gem, crystal and skill point amounts and the message,
 * and counts how many amounts are positive. When the popup is prepared, each positive amount gets
 * a visible label, placed left to right in gem, crystal, skill point order. The labels sit 250
 * apart, centred on an offset of 20, and zero or negative amounts hide their label. SetGift has to
 * run before the popup is prepared, since the label positions read itemTypeCount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerGiftPopUp : PopUp {

	public tk2dTextMesh titleText;
	public Text messageText;
	public IconText gemText;

	public IconText crystalText;

	public IconText skillPointText;

	public SpriteButton claimButton;

	private int claimGemAmount;
	private int claimCrystalAmount;
	private int claimSkillPointAmount;

	private int itemTypeCount;

	protected override void PrepareBeforeShowPopUp() {

		base.PrepareBeforeShowPopUp();

		int itemTypeCounter = 0;

		float spacing = 20f;

		float distanceBetweenLabels = 250f;

		if (this.claimGemAmount > 0) {

			this.gemText.SetText(this.claimGemAmount.ToString(), false, false);

			// Example with all three shown: x = -230, 20 and 270. With only one shown, it sits at
			// 20.
			this.gemText.transform.SetLocalPositionX(itemTypeCounter*distanceBetweenLabels - (itemTypeCount - 1)*distanceBetweenLabels/2 + spacing);

			itemTypeCounter++;

			this.gemText.gameObject.SetActiveWithCheck(true);
		}else{
			this.gemText.gameObject.SetActiveWithCheck(false);
		}

		if (this.claimCrystalAmount > 0) {

			this.crystalText.SetText(this.claimCrystalAmount.ToString(), false, false);

			this.crystalText.transform.SetLocalPositionX(itemTypeCounter*distanceBetweenLabels - (itemTypeCount - 1)*distanceBetweenLabels/2 + spacing);

			itemTypeCounter++;

			this.crystalText.gameObject.SetActiveWithCheck(true);
		}else{
			this.crystalText.gameObject.SetActiveWithCheck(false);
		}

		if (this.claimSkillPointAmount > 0) {

			this.skillPointText.SetText(this.claimSkillPointAmount.ToString(), false, false);

			this.skillPointText.transform.SetLocalPositionX(itemTypeCounter*distanceBetweenLabels - (itemTypeCount - 1)*distanceBetweenLabels/2 + spacing);

			itemTypeCounter++;

			this.skillPointText.gameObject.SetActiveWithCheck(true);
		}else{
			this.skillPointText.gameObject.SetActiveWithCheck(false);
		}
		
	}

	public void SetGift(int gemAmount, int crystalAmount, int skillPointAmount, string message) {

		this.claimGemAmount = gemAmount;
		this.claimCrystalAmount = crystalAmount;

		this.claimSkillPointAmount = skillPointAmount;

		this.messageText.text = message;

		// The count is reset first so a repeat call to SetGift does not add to an earlier count.
		this.itemTypeCount = 0;

		if (this.claimGemAmount > 0) {
			this.itemTypeCount ++;
		}

		if (this.claimCrystalAmount > 0) {
			this.itemTypeCount ++;
		}

		if (this.claimSkillPointAmount > 0) {
			this.itemTypeCount ++;
		}
	}
}
