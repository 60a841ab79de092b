/*
 * Event mission list entry that adds a next-target panel and a numeric alert badge to the base
 * item. It hides the reward amount for three reward types. In the not-available state it shows
 * only the target panel. The claimed and available states defer to the base class.
 */
using Evmevan;
using UnityEngine;

public class EventMissionEndlessItem : EventMissionItem
{
	[Header("Extras")]
	[Space(5f)]
	public GameObject nextTargetPanel;

	public tk2dTextMesh nextTargetAmountText;

	[Space(1f)]
	public GameObject alert;

	public tk2dTextMesh alertText;

	protected override void ShouldIShowRewardAmountText(RewardItemData rewardItemData)
	{
		switch (rewardItemData.type)
		{
		case RewardItemData.RewardType.SeasonSkin:
		case RewardItemData.RewardType.FortuneGem:
		case RewardItemData.RewardType.Dynamic:
			rewardAmountText.gameObject.SetActiveWithCheck(false);
			break;
		default:
			rewardAmountText.gameObject.SetActiveWithCheck(true);
			break;
		}
	}

	/// <summary>
	/// Turns off the highlight, claimed and claim objects and shows the target panel.
	/// </summary>
	public override void SetStateNotAvailable()
	{
		highlightObject.SetActiveWithCheck(false);
		rewardClaimedObject.SetActiveWithCheck(false);
		claimButtonObject.SetActiveWithCheck(false);
		claimedPanel.SetActiveWithCheck(false);
		targetPanel.SetActiveWithCheck(true);
	}

	public override void SetStateClaimed()
	{
		base.SetStateClaimed();
	}

	public override void SetStateAvailable()
	{
		base.SetStateAvailable();
	}

	public void InitEndlessPart(int nextAmount)
	{
		nextTargetAmountText.SetText(nextAmount.ToString(), true);
	}

	public void UpdateAlertText(int i)
	{
		// The badge appears only for positive counts, but the text is written either way; for
		// example, 0 hides the badge yet still sets its text to "0".
		alert.gameObject.SetActiveWithCheck(i > 0);
		alertText.SetText(i.ToString(), true);
	}
}
