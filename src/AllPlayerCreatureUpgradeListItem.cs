/*
 * Drives one list row that levels up every player creature at once. It shows slot 0's level, a
 * queen-damage bonus and the average damage, plus an upgrade button priced at slot 0's next single
 * level. A long press or double click reveals extra buttons that buy several levels at once, sized
 * by the displayed gold. System events only set dirty flags, and LateUpdate redraws the texts and
 * buttons once per frame. The extra buttons hide once extraButtonVisibleTime seconds pass after
 * the last reveal or upgrade click.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using Evmevan;

public class AllPlayerCreatureUpgradeListItem : MonoBehaviour
{
	public tk2dUILayout       parentLayout;
	public tk2dUIItem         listItem;
	public ToggleSprite       backgroundToggleSprite;
	public tk2dTextMesh       levelText;
	public tk2dTextMesh       queenDamageText;
	public tk2dTextMesh       averageDamageText;
	public UpgradeButton      upgradeButton;
	public UpgradeButton[]    extraUpgradeButtons;
	public Transform          buttonsContainer;
	public GameObject         extraUpgradeButtonsContainer;
	public tk2dUIItemEx       upgradeButtonUiItemEx;
	public PlayerCreatureUpgradeList playerCreatureUpgradeList;
	/// <summary>
	/// Seconds the extra buttons stay visible; Update hides them once Time.time reaches
	/// previousUpgradeButtonClickTime plus this value.
	/// </summary>
	public float              extraButtonVisibleTime = 3;

	public Transform          thisTransform;
	public tk2dUILayout       uiLayout;

	/// <summary>
	/// Cached cost of slot 0's next single level, refreshed on Awake, on cost-reduction changes, on
	/// creature reset and after each upgrade click.
	/// </summary>
	BigNumber nextUpgradeCost;
	bool isCreatureStatInfoRequireUpdate;
	bool isButtonsRequireUpdate;
	bool isAverageStatInfoRequireUpdate;
	/// <summary>
	/// A far-past start value, so the visibility timeout counts as already expired before any
	/// click.
	/// </summary>
	float previousUpgradeButtonClickTime = -999;


	/// <summary>
	/// Singleton subscriptions are made once here and never removed; the extra buttons share the
	/// main click handler, and each button's upgradeLevels decides how many levels it buys.
	/// </summary>
	void Awake ()
	{
		listItem.OnClickUIItem += ListItemClickHandler;
		upgradeButton.OnClickUIItem += UpgradeButtonClickHandler;
		upgradeButtonUiItemEx.OnDoubleClickUIItem += UpgradeButtonDoubleClickHandler;
		upgradeButtonUiItemEx.OnLongPressUIItem += UpgradeButtonLongPressHandler;

		PlayerCreatureSystem.Instance.OnCreatureSlotStatsRecalculated += PlayerCreatureSlotStatsRecalculatedHandler;
		PlayerCreatureSystem.Instance.OnAverageStatsRecalculated += PlayerCreatureAverageStatsRecalculatedHandler;
		MonoSingleton<GlobalStatSystem>.Instance.OnUpgradeCostReduceChanged += RecalculateNextUpgradeCost;
		PlayerCreatureSystem.Instance.OnCreatureReset += RecalculateNextUpgradeCost;
		RecalculateNextUpgradeCost();

		foreach (UpgradeButton item in extraUpgradeButtons)
			item.OnClickUIItem += UpgradeButtonClickHandler;
	}

	void Start ()
	{
		extraUpgradeButtonsContainer.SetActive(false);
		// Insets this row by 10 units on each side within the parent layout's bounds.
		uiLayout.SetBoundsLeft(parentLayout.GetBoundsLeft() + 10);
		uiLayout.SetBoundsRight(parentLayout.GetBoundsRight() - 10);
	}

	void Update ()
	{
		if (extraUpgradeButtonsContainer.activeSelf && previousUpgradeButtonClickTime + extraButtonVisibleTime <= Time.time)
			extraUpgradeButtonsContainer.SetActive(false);
	}

	/// <summary>
	/// Deferring redraws to LateUpdate turns several events in one frame into a single refresh; the
	/// average flag refreshes both the creature and the average texts.
	/// </summary>
	void LateUpdate ()
	{
		if (isButtonsRequireUpdate)
			UpdateButtons();
		if (isAverageStatInfoRequireUpdate)
		{
			UpdateCreatureStatInfo();
			UpdateAverageStatInfo();
		}
	}

	void OnEnable ()
	{
		PlayerSystem.Instance.OnDisplayedGoldUpdated += PlayerGoldUpdatedHandler;
		// Gold is watched only while enabled; the immediate call marks the buttons dirty so they
		// are current when the row reappears.
		PlayerGoldUpdatedHandler();
		isCreatureStatInfoRequireUpdate = true;
		isAverageStatInfoRequireUpdate = true;
	}

	void OnDisable ()
	{
		PlayerSystem.Instance.OnDisplayedGoldUpdated -= PlayerGoldUpdatedHandler;
	}

	public void UpdateCreatureStatInfo ()
	{
		UpdateLevelText((int)PlayerCreatureSystem.Instance.CreatureSlots[0].Level);
		UpdateQueenDamageText(FormulaCalculations.GetStatAllPlayerCreatureBonusFromAutoDamage());
		isCreatureStatInfoRequireUpdate = false;
	}

	public void UpdateButtons ()
	{
		UpdateUpgradeButtons();
		isButtonsRequireUpdate = false;
	}

	public void UpdateAverageStatInfo ()
	{
		UpdateAverageDamageText(PlayerCreatureSystem.Instance.AverageDamage);

		isAverageStatInfoRequireUpdate = false;
	}

	public void UpdateLevelText (int level)
	{
		string text = Language.Get("ui_textformat_level_colored", "Game");
		// The localized format receives the value, a highlight color code and a white color code,
		// in that order.
		levelText.SetText(string.Format(text, level.ToString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateQueenDamageText (float damage)
	{
		string text = Language.Get("ui_textformat_queendpstodamage_colored", "Game");
		queenDamageText.SetText(string.Format(text, damage.ToString("0.0"), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateAverageDamageText (BigNumber damage)
	{
		string text = Language.Get("ui_textformat_averagedamage_colored", "Game");
		averageDamageText.SetText(string.Format(text, damage.ToGameDisplayString(true), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
	}

	public void UpdateUpgradeButtons ()
	{
		string text1 = Language.Get("ui_textformat_increasedamage", "Game");

		upgradeButton.UpdateGoldText(nextUpgradeCost);

		// Averages the one-level damage gain over unlocked slots: gains 10.4 and 20.3 sum to 30.7,
		// round to 31, divide by 2 to 15.5 and floor to 15.
		BigNumber averageDmgIncrease = 0;
		int aliveSlotCount = 0;

		for (int i = 0; i < PlayerCreatureSystem.Instance.CreatureSlots.Length; i++)
			if (!PlayerCreatureSystem.Instance.CreatureSlots[i].IsLocked)
			{
				averageDmgIncrease += FormulaCalculations.CalculatePlayerCreatureDamageDifference(PlayerCreatureSystem.Instance.CreatureSlots[i], (int)PlayerCreatureSystem.Instance.CreatureSlots[i].Level, (int)PlayerCreatureSystem.Instance.CreatureSlots[i].Level + 1);
				aliveSlotCount++;
			}

		averageDmgIncrease = BigNumber.Floor(BigNumber.Round(averageDmgIncrease) / (BigNumber)aliveSlotCount);

		upgradeButton.UpdateButtonText2(string.Format(text1, averageDmgIncrease.ToGameDisplayString(true)));
		// Enabled only when displayed gold covers the single-level cost.
		if (PlayerSystem.Instance.DisplayedGold >= nextUpgradeCost)
			upgradeButton.IsEnabled = true;
		else
			upgradeButton.IsEnabled = false;
		// Extra buttons are recomputed only while their container is visible.
		if (extraUpgradeButtonsContainer.activeSelf)
			UpdateExtraUpgradeButtons();
	}

	/// <summary>
	/// Builds up to three bulk-buy options from targets of 10, 100 and 1000 levels, adding slot 0's
	/// per-level costs until gold runs short.
	/// </summary>
	void UpdateExtraUpgradeButtons ()
	{
		CreatureSlot playerCreatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];
		int actualLevelInterval = 0;
		BigNumber actualCost = new BigNumber();
		int addedLevels = 0;
		BigNumber addedCost = new BigNumber();
		int maxedIndex = -1;

		int extraButtonNumber = 3;

		int[] LevelIntervals = new int[extraButtonNumber];
		BigNumber[] IntervalCosts = new BigNumber[extraButtonNumber];

		int playerLevel = (int)playerCreatureSlot.Level;

		for (int i = 0; i < extraButtonNumber; i++)
		{
			LevelIntervals[i] = Mathf.RoundToInt(Mathf.Pow(10, i + 1));
			IntervalCosts[i] = new BigNumber();
		}

		// Each reached target stores its total cost. On running short at step i, the current
		// target becomes i levels when i is at least half the target or 2 to 4, and it is marked
		// maxed. Gold for 60 levels gives +10 plus a max of 60, since 60 ≥ 50. Gold for 37 gives
		// only +10. Gold for 3 gives a max of 3.
		for (int i = 0; i < LevelIntervals[extraButtonNumber -1]; i++)
		{
			addedCost = BigNumber.Round(addedCost + FormulaCalculations.CalculateCreatureUpgradeCost(playerCreatureSlot, playerLevel + i, false));
			if (PlayerSystem.Instance.DisplayedGold < addedCost)
			{
				if (i >= Mathf.RoundToInt(LevelIntervals[actualLevelInterval] * 0.5f) || (i > 1 && i < 5))
				{
					LevelIntervals[actualLevelInterval] = i;
					// Subtracts the unaffordable level again, so the cost covers only the i
					// affordable levels.
					IntervalCosts[actualLevelInterval] = BigNumber.Round(addedCost - FormulaCalculations.CalculateCreatureUpgradeCost(playerCreatureSlot, playerLevel + i, false));
					maxedIndex = actualLevelInterval;
				}
				break;
			}
			else
			{
				actualCost = addedCost;
				addedLevels = i + 1;
				if (addedLevels == LevelIntervals[actualLevelInterval])
				{
					IntervalCosts[actualLevelInterval] = actualCost;
					actualLevelInterval++;
				}
			}
		}

		int buttonsToBeDisplayed = 0;

		// Zero-cost entries were never filled; filled entries run upward from index 0, so the
		// count of nonzero entries marks the usable prefix.
		for (int i = 0; i < extraButtonNumber; i++)
			if (IntervalCosts[i] == BigNumber.ZERO)
				LevelIntervals[i] = 0;
			else
				buttonsToBeDisplayed++;

		// With no affordable option, for example fewer than two levels, the container is hidden.
		if (buttonsToBeDisplayed < 1)
			extraUpgradeButtonsContainer.SetActive(false);

		for (int i = 0; i < extraUpgradeButtons.Length; i++)
			if (i < buttonsToBeDisplayed)
			{
				// When there are more usable intervals than buttons, j shifts the mapping toward
				// the largest intervals; with three or more buttons j is 0.
				int j = Mathf.Max(buttonsToBeDisplayed - extraUpgradeButtons.Length, 0);
				extraUpgradeButtons[i].upgradeLevels = LevelIntervals[i + j];
				// The maxed interval gets the localized max-increase text with its level count;
				// the others show "+N".
				if (i + j == maxedIndex)
					extraUpgradeButtons[i].UpdateButtonText2(string.Format(Language.Get("ui_textformat_maxincrease", "Game"), extraUpgradeButtons[i].upgradeLevels));
				else
					extraUpgradeButtons[i].UpdateButtonText2("+" + extraUpgradeButtons[i].upgradeLevels);
				BigNumber buttonCost = (IntervalCosts[i + j]);
				extraUpgradeButtons[i].UpdateGoldText(buttonCost);
				extraUpgradeButtons[i].gameObject.SetActive(true);
			}
			else
				extraUpgradeButtons[i].gameObject.SetActive(false);
	}

	void ListItemClickHandler (tk2dUIItem uiItem)
	{
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.CUSTOM_CREATURE_DETAILS, false, false);
	}

	void PlayerCreatureSlotStatsRecalculatedHandler (CreatureSlot slot)
	{
		isCreatureStatInfoRequireUpdate = true;
	}

	void PlayerCreatureAverageStatsRecalculatedHandler ()
	{
		isAverageStatInfoRequireUpdate = true;
	}

	void UpgradeButtonClickHandler (tk2dUIItem uiItem)
	{
		// The clicked button's upgradeLevels sets how many levels are bought; the timestamp then
		// restarts the visibility timeout.
		UpgradeSystem.UpdatePlayerCreatures(uiItem.GetComponent<UpgradeButton>().upgradeLevels);
		RecalculateNextUpgradeCost();
		previousUpgradeButtonClickTime = Time.time;
		playerCreatureUpgradeList.PlayCreatureUpgradeEffects();
	}

	void PlayerGoldUpdatedHandler ()
	{
		isButtonsRequireUpdate = true;
	}

	void UpgradeButtonLongPressHandler (tk2dUIItem uiItem)
	{
		// Acts only while the main button is enabled, that is, while at least one level is
		// affordable.
		if (uiItem.GetComponent<SpriteButton>().IsEnabled)
		{
			// Ends the held press on the main button before the extra buttons appear.
			uiItem.Exit();
			uiItem.Release();

			ShowExtraUpgradeButtons();
		}
	}

	void UpgradeButtonDoubleClickHandler (tk2dUIItem uiItem)
	{
		if (uiItem.GetComponent<SpriteButton>().IsEnabled)
		{
			ShowExtraUpgradeButtons();
		}
	}

	void ShowExtraUpgradeButtons ()
	{
		// Options are computed before the container is shown, and the timestamp starts its
		// timeout.
		UpdateExtraUpgradeButtons();
		extraUpgradeButtonsContainer.SetActive(true);
		previousUpgradeButtonClickTime = Time.time;
	}

	public void RecalculateNextUpgradeCost ()
	{
		CreatureSlot playerCreatureSlot = PlayerCreatureSystem.Instance.CreatureSlots[0];
		// The cost is for leaving slot 0's current level.
		nextUpgradeCost = FormulaCalculations.CalculateCreatureUpgradeCost(playerCreatureSlot, (int)playerCreatureSlot.Level, false);
	}

	/// <summary>
	/// Switches between upgrade mode, which shows the upgrade, cost and secondary texts, and unlock
	/// mode, which shows the unlock text with the cost and secondary text hidden; the background
	/// sprite follows the same state.
	/// </summary>
	public void SetActive (bool active)
	{
		if (active)
		{
			upgradeButton.ShowUpgradeText();
			upgradeButton.ShowCostText();
			upgradeButton.ShowButtonText2();
		}
		else
		{
			upgradeButton.ShowUnlockText();
			upgradeButton.HideCostText();
			upgradeButton.HideButtonText2();
		}

		backgroundToggleSprite.IsEnabled = active;
	}
}
