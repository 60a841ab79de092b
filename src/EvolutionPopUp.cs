/*
 * Shows the player's evolution collection as a tabbed pop-up, with one set of items for each of
 * amethyst, emerald and garnet. Init wires up the tabs, the items and the scroll areas, and chains
 * each item's alert icon under its group's icon and then under the menu's evolution button icon.
 * PrepareBeforeShowPopUp fills in each family's count and damage-bonus text. Clicking an unlocked
 * item opens a detail panel. The isShowingEvolutionDataInfo flag lets that panel survive exactly
 * one non-forced hide request after it opens.
 */
using UnityEngine;

public class EvolutionPopUp : PopUp
{
	public MenuTabButton[] tabButtons;
	public Transform[] tabs;

	public tk2dTextMesh[] familyCountText;
	public tk2dTextMesh[] familyBonusDamageText;
	public SpriteButton facebookShareButton;

	public EvolutionPopUpItem[] items;

	public AlertIcon amethystAlertIcon;
	public AlertIcon emeraldAlertIcon;
	public AlertIcon garnetAlertIcon;

	public EvolutionPopUpItem[] amethystItems;
	public EvolutionPopUpItem[] emeraldItems;
	public EvolutionPopUpItem[] garnetItems;

	public GameObject evolutionDataInfoObject;
	public tk2dUIItem evolutionDataInfoUiItem;
	public tk2dBaseSprite evolutionDataInfoSprite;
	public tk2dTextMesh evolutionDataInfoNameText;
	public tk2dTextMesh[] evolutionDataInfoStatsText;

	public tk2dTextMesh evolutionDataInfoGildLevelText;
	public GameObject evolutionDataInfoGildLevelIconObject;

	public tk2dUIScrollableArea[] scrollableAreas;

	/// <summary>
	/// Set true when the detail panel opens. The next non-forced hide request only clears this flag
	/// and leaves the panel visible.
	/// </summary>
	private bool isShowingEvolutionDataInfo;

	public override bool Init()
	{
		if (base.Init())
		{
			for (int i = 0; i < tabButtons.Length; i++)
			{
				tabButtons[i].OnClickUIItem += new System.Action<tk2dUIItem>(TabButtonClickHandler);
			}

			facebookShareButton.OnClick += new System.Action(FacebookShareClickHandler);

			var menuPopUp = (MenuPopUp)MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.MENU);
			// Each group's alert icon becomes a child of the menu's evolution button icon, so new
			// evolutions in any group can show on that button.
			menuPopUp.evolutionButtonAlertIcon.AddChild(amethystAlertIcon);
			menuPopUp.evolutionButtonAlertIcon.AddChild(emeraldAlertIcon);
			menuPopUp.evolutionButtonAlertIcon.AddChild(garnetAlertIcon);

			// 이벨류숀 데이터별 AlertIcon부모 AlertIcon에 넣기
			for (int i = 0; i < amethystItems.Length; i++)
			{
				amethystItems[i].Init();
				amethystAlertIcon.AddChild(amethystItems[i].alertIcon);

				amethystItems[i].OnEvolutionItemClicked += new System.Action<EvolutionData>(EvolutionItemClickedHandler);
			}

			for (int i = 0; i < emeraldItems.Length; i++)
			{
				emeraldItems[i].Init();
				emeraldAlertIcon.AddChild(emeraldItems[i].alertIcon);

				emeraldItems[i].OnEvolutionItemClicked += new System.Action<EvolutionData>(EvolutionItemClickedHandler);
			}

			for (int i = 0; i < garnetItems.Length; i++)
			{
				garnetItems[i].Init();
				garnetAlertIcon.AddChild(garnetItems[i].alertIcon);

				garnetItems[i].OnEvolutionItemClicked += new System.Action<EvolutionData>(EvolutionItemClickedHandler);
			}

			// 모든 탭 아이템을 업데이트
			gameObject.SetActive(true);
			for (int i = 0; i < tabs.Length; i++)
			{
				tabs[i].gameObject.SetActive(true);
			}

			gameObject.SetActive(false);

			// Starts with the first tab selected.
			TabButtonClickHandler(tabButtons[0].GetUIItem());

			evolutionDataInfoUiItem.OnClick += new System.Action(EvolutionDataInfoUiItemClickHandler);

			for(int i = 0; i < this.scrollableAreas.Length; i++)
			{
               this.scrollableAreas[i].OnScroll += ScrollableAreaScrolledHandler;
			}

            return true;
		}

		return false;
	}

	public override void HidePopUp(bool isSilent = false)
	{
		// When the pop-up closes, every item's new-evolution mark and alert icon are cleared.
		base.HidePopUp();

		// 새 이벨류숀 제거
		for (int i = 0; i < amethystItems.Length; i++)
			amethystItems[i].ClearNewEvolution();

		for (int i = 0; i < emeraldItems.Length; i++)
			emeraldItems[i].ClearNewEvolution();

		for (int i = 0; i < garnetItems.Length; i++)
			garnetItems[i].ClearNewEvolution();
	}

    /// <summary>
    /// Scrolling goes through the non-forced hide path, so the first scroll after the panel opens
    /// leaves it up.
    /// </summary>
    private void ScrollableAreaScrolledHandler(tk2dUIScrollableArea scrollableArea)
	{
		this.HideEvolutionDataInfo(false);
	}

	private void TabButtonClickHandler(tk2dUIItem uiItem)
	{
		MenuTabButton menuTabButton = uiItem.GetComponent<MenuTabButton>();
		// The clicked button has to be in tabButtons, and tabs must match tabButtons by index. A
		// button that isn't found gives an index of -1.
		int tabButtonIndex = System.Array.IndexOf<MenuTabButton>(tabButtons, menuTabButton);

		for (int i = 0; i < tabButtons.Length; i++)
		{
			tabButtons[i].IsEnabled = true;
		}

		for (int i = 0; i < tabs.Length; i++)
		{
			tabs[i].gameObject.SetActive(false);
		}
			
		// Only the selected tab's button is disabled, which marks it as current and blocks
		// clicking it again.
		menuTabButton.IsEnabled = false;
		tabs[tabButtonIndex].gameObject.SetActive(true);

		// Forced, so switching tabs always closes the detail panel.
		HideEvolutionDataInfo(true);
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();

		// familyCountText, familyBonusDamageText and the creature slots are matched by index, so
		// entry i describes slot i.
		for (int i = 0; i < familyCountText.Length; i++)
		{
			PlayerCreatureSlot playerCreatureSlot = (PlayerCreatureSlot)PlayerCreatureSystem.Instance.CreatureSlots[i];
			int evolutionCount = MonoSingleton<EvolutionManager>.Instance.GetSlotEvolutionCount(i);
			int totalEvolutionCount = MonoSingleton<EvolutionManager>.Instance.GetSlotTotalEvolutionCount(i);
			int nextEvolutionCount = MonoSingleton<EvolutionManager>.Instance.GetNextCount(evolutionCount);

			Tk2dExtensions.SetText(familyCountText[i],
				string.Format(Evmevan.Language.Get("ui_popup_evolution_textformat_count"), new object[]
				{
					playerCreatureSlot.CreatureFamilyName,
					evolutionCount,
					totalEvolutionCount,
					MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
					Color.white.ToTk2dTextColorCode()
				}), true);

			// 종족별 보너스 데미지 + 남은 종족 보너스 데미지 출력

			// 종족별 보너스 데미지
			string damageBonusLine = string.Format(Evmevan.Language.Get("ui_popup_evolution_textformat_damagebonus"),
				MonoSingleton<EvolutionManager>.Instance.GetStatAmount(evolutionCount),
				MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
				Color.white.ToTk2dTextColorCode()
			);

			// 남은 종족 수에 따른 데미지
			string incompletedBonus = string.Empty;
			// For example, with 3 of 5 evolutions, the line shows the bonus at the next count from
			// GetNextCount(3). At 5 of 5, it shows the completed text instead.
			if (evolutionCount < totalEvolutionCount)
			{
				incompletedBonus = string.Format(Evmevan.Language.Get("ui_popup_evolution_textformat_damagebonus_incompleted"), new object[]
						{
							nextEvolutionCount,
							MonoSingleton<EvolutionManager>.Instance.GetStatAmount(nextEvolutionCount),
							MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(),
							MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
							Color.white.ToTk2dTextColorCode()
						});
			}
			else
			{
				incompletedBonus = Evmevan.Language.Get("ui_popup_evolution_text_damagebonus_completed");
			}

			string text = string.Format(Evmevan.Language.Get("ui_popup_evolution_textformat_count_line2"), damageBonusLine, incompletedBonus);

			Tk2dExtensions.SetText(familyBonusDamageText[i], text, true);
		}

		// 스크롤 보기 원래 위치로
		for (int i = 0; i < scrollableAreas.Length; i++)
		{
			// Moves every scroll area back to its starting position each time the pop-up is shown.
			scrollableAreas[i].Value = 0;
		}

		evolutionDataInfoObject.SetActiveWithCheck(false);
	}

	private void FacebookShareClickHandler()
	{
		MonoSingleton<GameManager>.Instance.ShareFacebookStats();
	}

	private void EvolutionDataInfoUiItemClickHandler()
	{
		HideEvolutionDataInfo(false);
	}

	private void EvolutionItemClickedHandler(EvolutionData evolutionData)
	{
		// A click while the panel is already open is ignored; the panel has to be closed first.
		if(!this.evolutionDataInfoObject.activeSelf)
		{
			ShowEvolutionDataInfo(evolutionData);

			this.isShowingEvolutionDataInfo = true;
		}
	}

	private void ShowEvolutionDataInfo(EvolutionData evolutionData)
	{
		this.evolutionDataInfoSprite.SetSprite(evolutionData.creatureData.upgradeThumbnail);
		Tk2dExtensions.SetText(evolutionDataInfoNameText, evolutionData.CreatureName, true);

		// There is one text line per stat bonus and any extra lines are hidden. With two bonuses
		// and three lines, the third line is turned off.
		for(int i = 0; i < this.evolutionDataInfoStatsText.Length; i++)
		{
			if(evolutionData.statBonus.Length > i)
			{
				this.evolutionDataInfoStatsText[i].gameObject.SetActive(true);
				Tk2dExtensions.SetText(evolutionDataInfoStatsText[i], evolutionData.statBonus[i].GetDescription(true, false), true);
			}
			else
			{
				this.evolutionDataInfoStatsText[i].gameObject.SetActive(false);
			}
		}

		// 레벨이 있으면 레벨 UI 띄우리 + 아이콘도
		var evolutionCraetureInfo = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey);

		var gildLevel = evolutionCraetureInfo.gildLevel;
		if(gildLevel > 0)
		{
			Tk2dExtensions.SetText(evolutionDataInfoGildLevelText, gildLevel.ToString(), true);
			this.evolutionDataInfoGildLevelText.gameObject.SetActiveWithCheck(true);

			this.evolutionDataInfoGildLevelIconObject.SetActiveWithCheck(true);
		}
		else
		{
			this.evolutionDataInfoGildLevelText.gameObject.SetActiveWithCheck(false);

			this.evolutionDataInfoGildLevelIconObject.SetActiveWithCheck(false);
		}

		evolutionDataInfoObject.SetActiveWithCheck(true);
	}

	private void HideEvolutionDataInfo(bool force)
	{
		// Without force, a pending flag is used up instead of hiding the panel. Forced calls
		// always hide it if it is open.
		if(!force && this.isShowingEvolutionDataInfo)
		{
			this.isShowingEvolutionDataInfo = false;
			
			return;
		}

		if(evolutionDataInfoObject.activeSelf)
		{
			evolutionDataInfoObject.SetActiveWithCheck(false);
		}
	}
}
