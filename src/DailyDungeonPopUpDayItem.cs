/*
 * Draws one day cell of a daily dungeon reward strip, with opacity set by its Mode and a marker
 * shown only on the current day; callers fill in the reward art, amount and day number.
 */
using Evmevan;

public class DailyDungeonPopUpDayItem : UnityEngine.MonoBehaviour
{
	public enum Mode { Incomplete, Completed, Current }

	public tk2dBaseSprite backgroundSprite;
	public tk2dBaseSprite currentSprite;
	public tk2dBaseSprite rewardSprite;
	public tk2dBaseSprite completedSprite;
	public tk2dTextMesh dayText;
	public tk2dTextMesh rewardAmountText;


	/// <summary>
	/// Completed days fade the four main elements to 0.6 alpha, while Incomplete and Current days
	/// stay fully opaque.
	/// </summary>
	public void SetActive(Mode mode)
	{
		switch (mode)
		{
			case Mode.Incomplete:
			case Mode.Current:
				backgroundSprite.SetAlpha(1);
				rewardSprite.SetAlpha(1);
				dayText.SetAlpha(1);
				rewardAmountText.SetAlpha(1);
				break;
			case Mode.Completed:
				backgroundSprite.SetAlpha(0.6f);
				rewardSprite.SetAlpha(0.6f);
				dayText.SetAlpha(0.6f);
				rewardAmountText.SetAlpha(0.6f);
				break;
		}
		
		// This marker is the only visible difference between a Current day and an Incomplete one.
		if (mode == Mode.Current)
			currentSprite.SetAlpha(1);
		else
			currentSprite.SetAlpha(0);
	}

	public void UpdateRewardSprite(tk2dSpriteData spriteData)
	{
		rewardSprite.SetSprite(spriteData);
	}

	public void UpdateRewardAmountText(string amountText)
	{
		rewardAmountText.SetText(amountText);
	}

	public void UpdateDayText(int day)
	{
		dayText.SetText(string.Format(Language.Get("ui_textformat_day", "Game"), day));
	}
}
