/*
 * Holds fairy tuning: three tiers of bonus data, spawn interval bounds, premium and offer chances,
 * gold multipliers and gem amounts, offers and cooldowns. Callers fetch bonus or offer kinds with
 * their weights as two parallel arrays, and look up the full data asset for a kind through
 * dictionaries that are built on the first lookup and then reused.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FairySettings : ScriptableObject 
{
	public FairyBonusData[] basicBonuses;
	public FairyBonusData[] normalBonuses;
	public FairyBonusData[] premiumBonuses;
	public float minInterval;
	public float maxInterval;
	public int premiumChance;

	public ObscuredInt smallGoldMultiplier;
	public ObscuredInt largeGoldMultiplier;
	public ObscuredInt smallGemAmount;
	public ObscuredInt largeGemAmount;

	public FairyOfferData[] offers;
	public int offerFairyBaseChance;
	public float offerFairyCooldown;
    public float offerFairyMaxUnseenTime;
	public int offerFairyUnlockProgressRequirement;

	public float eventFairyCooldown;

	public void GetBasicBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
	{
		GetBonuses(basicBonuses, out bonuses, out weight);
	}

	public void GetNormalBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
	{
		GetBonuses(normalBonuses, out bonuses, out weight);
	}

	public void GetPremiumBonuses(out Fairy.Bonus[] bonuses, out int[] weight)
	{
		GetBonuses(premiumBonuses, out bonuses, out weight);
	}

	/// <summary>
	/// Both outputs are filled from the same entry at each index, so bonuses[i] pairs with
	/// weight[i]; an empty source gives two empty arrays.
	/// </summary>
	void GetBonuses(FairyBonusData[] bonusWeights, out Fairy.Bonus[] bonuses, out int[] weight)
	{
		bonuses = new Fairy.Bonus[bonusWeights.Length];
		weight = new int[bonusWeights.Length];

		for (int i = 0; i < bonusWeights.Length; i++)
		{
			bonuses[i] = bonusWeights[i].bonus;
			weight[i] = bonusWeights[i].weight;
		}
	}

	Dictionary<Fairy.Bonus, FairyBonusData> allBonusDataDictionary;

	public FairyBonusData GetBonusData(Fairy.Bonus bonus)
	{
		CheckAllBonusDataDictionary();

		return allBonusDataDictionary[bonus];
	}

	/// <summary>
	/// Built once, so later changes to normalBonuses or premiumBonuses are not picked up. Only
	/// those two lists are indexed, premium entries overwrite normal ones with the same bonus, and
	/// a bonus found in neither makes GetBonusData throw KeyNotFoundException.
	/// </summary>
	void CheckAllBonusDataDictionary()
	{
		if (allBonusDataDictionary == null)
		{
			allBonusDataDictionary = new Dictionary<Fairy.Bonus, FairyBonusData>();

			foreach (FairyBonusData bonusData in normalBonuses)
			{
				allBonusDataDictionary[bonusData.bonus] = bonusData;
			}

			foreach (FairyBonusData bonusData in premiumBonuses)
			{
				allBonusDataDictionary[bonusData.bonus] = bonusData;
			}
		}
	}

	public void GetOffers(out Fairy.Offer[] offers, out int[] weight)
	{
		// The out parameter shadows the field, so this.offers names the serialized array.
		offers = new Fairy.Offer[this.offers.Length];
		weight = new int[this.offers.Length];
		
		for (int i = 0; i < this.offers.Length; i++)
		{
			offers[i] = this.offers[i].offer;
			weight[i] = this.offers[i].weight;
		}
	}

	Dictionary<Fairy.Offer, FairyOfferData> allOfferDataDictionary;
	
	public FairyOfferData GetOfferData(Fairy.Offer offer)
	{
		CheckAllOfferDataDictionary();
		
		return allOfferDataDictionary[offer];
	}
	
	void CheckAllOfferDataDictionary()
	{
		if (allOfferDataDictionary == null)
		{
			allOfferDataDictionary = new Dictionary<Fairy.Offer, FairyOfferData>();

			// When two offers share a kind, the one later in the array is kept.
			for (int i=0; i<offers.Length; i++)
			{
				allOfferDataDictionary[offers[i].offer] = offers[i];
			}
		}
	}
}
