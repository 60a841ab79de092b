/*
 * Drives the visuals of one gift slot: its day and reward labels, and a state shown by switching a
 * highlight object and a completed overlay object on or off. Collect plays the claim animation and
 * then starts the skill point effect.
 */
using DG.Tweening;
using UnityEngine;

public class EntryGiftPopUpItem : MonoBehaviour
{
	public enum Mode
	{
		NotAvailable = 0,
		Collected = 1,
		Available = 2
	}

	public tk2dBaseSprite backgroundSprite;

	public tk2dBaseSprite highlightSprite;

	public tk2dBaseSprite completedOverlaySprite;

	public tk2dBaseSprite completedSprite;

	public GameObject highlightObject;

	public GameObject completedOverlayObject;

	public tk2dBaseSprite rewardSprite;

	public tk2dTextMesh dayText;

	public tk2dTextMesh rewardAmountText;

	/// <summary>
	/// Available shows only the highlight, Collected only the overlay, and NotAvailable neither.
	/// </summary>
	public void SetActive(Mode mode)
	{
		switch (mode)
		{
		case Mode.NotAvailable:
			completedOverlayObject.SetActiveWithCheck(false);
			highlightObject.SetActiveWithCheck(false);
			break;
		case Mode.Available:
			completedOverlayObject.SetActiveWithCheck(false);
			highlightObject.SetActiveWithCheck(true);
			break;
		case Mode.Collected:
			completedOverlayObject.SetActiveWithCheck(true);
			highlightObject.SetActiveWithCheck(false);
			break;
		}
	}

	public void UpdateRewardSprite(tk2dSpriteData spriteData)
	{
		rewardSprite.SetSprite(spriteData);
	}

	public void UpdateRewardAmountText(string amountText)
	{
		rewardAmountText.SetText(amountText, true);
	}

	public void UpdateDayText(int day)
	{
		dayText.SetText(string.Format(global::Evmevan.Language.Get("ui_textformat_day", "Game"), day), true);
	}

	public void Collect(int skillPointAmount)
	{
		// The overlay and check mark start transparent, with the mark at five times its size,
		// before the overlay object is turned on, so only the tweens reveal them.
		completedOverlaySprite.SetAlpha(0f);
		completedSprite.SetAlpha(0f);
		completedSprite.transform.localScale = Vector3.one * 5f;
		completedOverlayObject.SetActiveWithCheck(true);
		MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.PICKUP_GEM, false, 1f);
		completedSprite.DOToAlpha(1f, 0.2f);
		// The mark fades in over 0.2 s and shrinks from 5 to 1 over 0.5 s with an OutBack
		// overshoot. The completion callback sets the overlay to 0.6 alpha, since it was left at
		// 0, and fires the effect at the mark's position.
		completedSprite.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
		{
			completedOverlaySprite.SetAlpha(0.6f);
			completedSprite.SetAlpha(1f);
			MonoSingleton<UIManager>.Instance.ShowSkillPointExplosionEffect(skillPointAmount, completedSprite.transform.position, null);
		});
	}
}
