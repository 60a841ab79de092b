/*
 * Shows a row of daily gift slots tied to the tournaments-joined achievement and lets the player
 * claim the reward for its current level. Init labels each slot once with its day number and
 * reward amount. Each time the pop-up is about to show, the slots are set to collected, available
 * or not available, and the claim button is re-enabled. A claim grants skill points, records the
 * statistic, animates the slot, advances the achievement level, saves, and hides the pop-up after
 * a short delay.
 */
using DG.Tweening;
using UnityEngine;

public class EntryGiftPopUp : PopUp
{
	public SpriteButton claimButton;

	public EntryGiftPopUpItem[] items;

	public override bool Init()
	{
		if (base.Init())
		{
			Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
			for (int i = 0; i < items.Length; i++)
			{
				items[i].UpdateDayText(i + 1);
				// GetReward takes the zero-based slot index, while the day label is one-based, so
				// slot 0 shows day 1 with the level 0 reward.
				items[i].UpdateRewardAmountText(string.Format("x{0}", tournamentsJoinedAchievement.GetReward(i)));
			}
			claimButton.OnClick += ClaimButtonClickHandler;
			return true;
		}
		return false;
	}

	private void ClaimButtonClickHandler()
	{
		Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
		if (tournamentsJoinedAchievement.ProgressPercentage >= 1f)
		{
			// The button stays disabled until PrepareBeforeShowPopUp re-enables it on the next
			// show.
			claimButton.IsEnabled = false;
			MonoSingleton<SkillManager>.Instance.AddSkillPoints(tournamentsJoinedAchievement.NextReward);
			MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedSkillPointsCollected, tournamentsJoinedAchievement.NextReward);
			// NextReward and CurrentLevel are read before IncreaseLevel below, so the granted
			// amount and the animated slot belong to the level just completed. items must have
			// more entries than CurrentLevel.
			items[tournamentsJoinedAchievement.CurrentLevel].Collect(tournamentsJoinedAchievement.NextReward);
			MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.COLLECT_ACHIEVEMENT, false, 1f);
			tournamentsJoinedAchievement.IncreaseLevel();
			DOVirtual.DelayedCall(0.8f, delegate
			{
				HidePopUp(false);
			}, false);
			MonoSingleton<GameManager>.Instance.SaveGame(true);
		}
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		UpdateItems();
		claimButton.IsEnabled = true;
	}

	private void UpdateItems()
	{
		Achievement tournamentsJoinedAchievement = MonoSingleton<AchievementsManager>.Instance.TournamentsJoinedAchievement;
		for (int i = 0; i < items.Length; i++)
		{
			// For example, with CurrentLevel 2 and the target reached, slots 0 and 1 are
			// collected, slot 2 is available and the rest are not available.
			if (tournamentsJoinedAchievement.CurrentLevel > i)
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.Collected);
			}
			else if (tournamentsJoinedAchievement.CurrentLevel == i && tournamentsJoinedAchievement.IsTargetReached)
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.Available);
			}
			else
			{
				items[i].SetActive(EntryGiftPopUpItem.Mode.NotAvailable);
			}
		}
	}
}
