/*
 * Displays one custom creature part revealed from a chest, showing its sprite, a glow matching its
 * rarity and up to statTexts.Length stat lines. UpdateItem must run first because it stores the
 * rarity that PlayParticleSystem reads. HideItem plays that rarity's particles and shrinks the
 * item to zero. RevealItem returns a sequence that stops the particles and then scales the item
 * back up. FadeInText returns a sequence that fades every stat text in together.
 */
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class ChestCustomCreaturePartUI : MonoBehaviour
{
	public tk2dBaseSprite partSprite;
	public Transform itemContainerTransform;
	
	public GameObject commonGlow;
	public GameObject rareGlow;
	public GameObject legendaryGlow;

	public tk2dTextMesh[] statTexts;

	public ParticleSystem commonParticleSystem;
	public ParticleSystem rareParticleSystem;
	public ParticleSystem legendaryParticleSystem;

	/// <summary>
	/// Set by UpdateItem. PlayParticleSystem reads it to choose which effect plays.
	/// </summary>
	private CustomCreaturePartSettings.Rarity itemRarity;

	public void UpdateItem(CustomCreaturePartSettings partSettings)
	{
		partSprite.SetSprite(partSettings.uiIconSprite);

		itemRarity = partSettings.rarity;
		// Each known rarity turns exactly one glow on and the other two off. Any other value
		// leaves the glows as they were.
		switch (itemRarity)
		{
			case CustomCreaturePartSettings.Rarity.Common:
				commonGlow.SetActiveWithCheck(true);
				rareGlow.SetActiveWithCheck(false);
				legendaryGlow.SetActiveWithCheck(false);
				break;
			case CustomCreaturePartSettings.Rarity.Rare:
				commonGlow.SetActiveWithCheck(false);
				rareGlow.SetActiveWithCheck(true);
				legendaryGlow.SetActiveWithCheck(false);
				break;
			case CustomCreaturePartSettings.Rarity.Legendary:
				commonGlow.SetActiveWithCheck(false);
				rareGlow.SetActiveWithCheck(false);
				legendaryGlow.SetActiveWithCheck(true);
				break;
		}

		// Stat slot i shows bonus i when that bonus exists, using its name if it has one and its
		// description otherwise. Slots beyond the bonus list are hidden. For example, with three
		// texts and one bonus, slot 0 shows and slots 1 and 2 hide.
		for (int i = 0; i < statTexts.Length; i++)
		{

			if(partSettings.statBonus.HasIndex(i))
			{
				if(partSettings.statBonus[i].HasName())
				{
					statTexts[i].SetText(partSettings.statBonus[i].GetName());
				}
				else
				{
					statTexts[i].SetText(partSettings.statBonus[i].GetDescription(true));
				}
				statTexts[i].gameObject.SetActiveWithCheck(true);
			}
			else
			{
				statTexts[i].gameObject.SetActiveWithCheck(false);
			}
		}
	}

	public Tween FadeInText(float delay, float duration)
	{
		Sequence tweenSeq = DOTween.Sequence();

		for (int i = 0; i < statTexts.Length; i++)
		{
			// Every fade is inserted at the same time, so the texts fade in parallel and the
			// sequence lasts delay plus duration.
			tweenSeq.Insert(delay, statTexts[i].DOToAlpha(1, duration));
		}
		return tweenSeq;
	}

	public void SetTextAlpha(float alpha)
	{
		for (int i = 0; i < statTexts.Length; i++)
		{
			statTexts[i].SetAlpha(alpha);
		}
	}

	public void PlayParticleSystem()
	{
		switch (itemRarity)
		{
			case CustomCreaturePartSettings.Rarity.Common:
				commonParticleSystem.Play();
				break;
			case CustomCreaturePartSettings.Rarity.Rare:
				rareParticleSystem.Play();
				break;
			case CustomCreaturePartSettings.Rarity.Legendary:
				legendaryParticleSystem.Play();
				break;
		}
	}

	public void StopParticleSystem()
	{
		// All three systems are stopped, whichever rarity is currently stored.
		commonParticleSystem.Stop();
		rareParticleSystem.Stop();
		legendaryParticleSystem.Stop();
	}

	public void HideItem()
	{
		PlayParticleSystem();
		itemContainerTransform.localScale = Vector3.zero;
	}

	public Tween RevealItem(float duration)
	{
		// The callback runs at the very start of the sequence, so the particles stop before the
		// scale-up begins.
		return DOTween.Sequence().AppendCallback(StopParticleSystem).Append(itemContainerTransform.DOScale(Vector3.one, duration).SetEase(Ease.InOutSine));
	}
}
