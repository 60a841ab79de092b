/*
 * Draws one day slot of the VIP reward calendar. It sets the day label, the reward icon and the
 * amount text, and switches the sprite colours and the completed-overlay alpha between three
 * modes. Collect animates a slot being claimed and ends with the same look as Collected mode.
 */
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class VipSubscriptionClaimPopUpDayItem : MonoBehaviour
{
	public tk2dBaseSprite backgroundSprite;
	public tk2dBaseSprite highlightSprite;
	public tk2dBaseSprite completedOverlaySprite;
	public tk2dBaseSprite completedSprite;

	public tk2dBaseSprite rewardSprite;
	public tk2dTextMesh dayText;
	public tk2dTextMesh rewardAmountText;

	public Color backgroundColor;
	public Color highlightColor;
	public Color notAvailableColor;

	/// <summary>
	/// NotAvailable tints both sprites with notAvailableColor. Available shows the highlight
	/// colour. Collected returns the highlight to the background colour and shows the overlay at
	/// 0.6 alpha.
	/// </summary>
	public void SetActive(Mode mode)
	{
		switch (mode)
		{
			case Mode.NotAvailable:
				completedOverlaySprite.SetAlpha(0);
				completedSprite.SetAlpha(0);
				highlightSprite.color = notAvailableColor;
				backgroundSprite.color = notAvailableColor;
				break;
			case Mode.Available:
				completedOverlaySprite.SetAlpha(0);
				completedSprite.SetAlpha(0);
				highlightSprite.color = highlightColor;
				backgroundSprite.color = backgroundColor;
				break;
			case Mode.Collected:
				completedOverlaySprite.SetAlpha(0.6f);
				completedSprite.SetAlpha(1);
				highlightSprite.color = backgroundColor;
				backgroundSprite.color = backgroundColor;
				break;
		}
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
		// The localized format string receives the day number as argument 0.
		dayText.SetText(string.Format(Language.Get("ui_textformat_day", "Game"), day));
	}

	public void Collect()
	{
		completedOverlaySprite.SetAlpha(0);
		completedSprite.SetAlpha(0);
		// The check mark starts invisible at five times its size. It fades in over 0.2 s and
		// shrinks to normal over 0.5 s, and the overlay appears only when the shrink ends.
		completedSprite.transform.localScale = Vector3.one * 5;
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GEM);
		completedSprite.DOToAlpha(1, 0.2f);
		completedSprite.transform.DOScale(1, 0.5f).SetEase(Ease.InCubic).OnComplete(() =>
		{
			completedOverlaySprite.SetAlpha(0.6f);
			completedSprite.SetAlpha(1);
		});
	}

	public enum Mode
	{
		NotAvailable,
		Collected,
		Available
	}
}
