/*
 * Shows a details popup for one special creature, with its stats, icon, description and a grid of
 * skin buttons. SetCreatureSlot must be called before the popup is shown, because
 * PrepareBeforeShowPopUp and the skin routines read the stored slot. Init builds the button grid
 * once and wires each button's click to the skin handler. Whenever the slot reports a creature
 * change, the icon and buttons are refreshed. Clicking an unlocked skin selects it, while clicking
 * a locked one opens the buy-skin popup for that slot and skin.
 */
using System;
using System.Collections.Generic;
using Evmevan;
using UnityEngine;

public class SpecialCreatureDetailsPopUp : PopUp
{
	public tk2dTextMesh nameText;

	public tk2dTextMesh descriptionText;

	public tk2dBaseSprite iconSprite;

	public tk2dTextMesh levelText;

	public tk2dTextMesh damageText;

	public tk2dTextMesh spawnRateText;

	public tk2dTextMesh critRateText;

	public tk2dTextMesh critDamageText;

	public tk2dTextMesh dodgeText;

	public tk2dTextMesh speedText;

	public tk2dTextMesh extraInfoText;

	public tk2dTextMesh extraInfoText2;

	public tk2dTextMesh skinText;

	public SkinSelectionButton[] skinSelectionButtons;

	public ToggleSprite[] premiumToggleSpriteList;

	[Header("Instantiate")]
	public SkinSelectionButton buttonPrefab;

	public Transform contentParent;

	public tk2dUIScrollableArea scrollableArea;

	public int rows;

	/// <summary>
	/// The slot whose data fills every text, icon and skin button; it is set through
	/// SetCreatureSlot.
	/// </summary>
	private SpecialCreatureSlot currentCreatureSlot;

	/// <summary>
	/// Unsubscribing from the previous slot first stops an earlier slot's change events from
	/// repainting this popup.
	/// </summary>
	public void SetCreatureSlot(SpecialCreatureSlot slot)
	{
		if (currentCreatureSlot != null)
		{
			currentCreatureSlot.OnCreatureChanged -= CurrentCreatureSlotCreatureChangedHandler;
		}
		currentCreatureSlot = slot;
		currentCreatureSlot.OnCreatureChanged += CurrentCreatureSlotCreatureChangedHandler;
	}

	private void CurrentCreatureSlotCreatureChangedHandler(CreatureSlot creatureSlot)
	{
		iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
		UpdateSkinSelectionButtons();
	}

	public override bool Init()
	{
		if (base.Init())
		{
			// The working list starts as a copy of the configured premium sprites. Each generated
			// button's toggle sprite that is missing from the configured array is appended, so the
			// premium state applied at show time also reaches the buttons. The array is replaced
			// only when something was added.
			List<ToggleSprite> list = new List<ToggleSprite>(premiumToggleSpriteList);
			GenerateButtons();
			for (int i = 0; i < skinSelectionButtons.Length; i++)
			{
				skinSelectionButtons[i].OnClickUIItem += SkinSelectionButtonClickHandler;
				if (!premiumToggleSpriteList.Contains(skinSelectionButtons[i].toggleSprite))
				{
					list.Add(skinSelectionButtons[i].toggleSprite);
				}
			}
			if (list.Count > premiumToggleSpriteList.Length)
			{
				premiumToggleSpriteList = list.ToArray();
			}
			return true;
		}
		return false;
	}

	protected void GenerateButtons()
	{
		// Buttons go row by row, five per row, offset from contentParent. Columns step 190 (170
		// plus a 20 gap) and rows step 260 downward. For example, row 1, column 2 lands at x =
		// -380 + 380 = 0 and y = -136 - 260 = -396, giving rows × 5 buttons in all.
		Vector3 vector = new Vector3(-380f, -136f, 0f);
		int num = 5;
		float num2 = 20f;
		scrollableArea.ContentLength = rows * 265;
		float num3 = 170f;
		float num4 = 240f;
		List<SkinSelectionButton> list = new List<SkinSelectionButton>();
		for (int i = 0; i < rows; i++)
		{
			float y = vector.y - (num4 + num2) * (float)i;
			for (int j = 0; j < num; j++)
			{
				float x = vector.x + (num3 + num2) * (float)j;
				Vector3 position = contentParent.position;
				position.x += x;
				position.y += y;
				SkinSelectionButton item = UnityEngine.Object.Instantiate(buttonPrefab, position, Quaternion.identity, contentParent);
				list.Add(item);
			}
		}
		skinSelectionButtons = list.ToArray();
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		// Every premium toggle, including the ones added from buttons in Init, follows the slot's
		// IsPremium flag.
		for (int i = 0; i < premiumToggleSpriteList.Length; i++)
		{
			premiumToggleSpriteList[i].IsEnabled = currentCreatureSlot.IsPremium;
		}
		iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
		nameText.SetText(currentCreatureSlot.CreatureName);
		descriptionText.SetText(currentCreatureSlot.CreatureDescription);
		damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), NumberUtils.ToGameDisplayString(currentCreatureSlot.FinalDamage), MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		spawnRateText.SetText(string.Format(Language.Get("ui_textformat_spawnspeed_colored", "Game"), currentCreatureSlot.FinalSpawnInterval, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
		// Crit and dodge chance share the percent format. Crit damage is shown as a multiplier,
		// and speed is rounded to the nearest whole number.
		string arg = "{0}%";
		critRateText.SetText(string.Format(arg, currentCreatureSlot.FinalCriticalChance));
		critDamageText.SetText($"x{currentCreatureSlot.FinalCriticalDamageMultiplier}");
		dodgeText.SetText(string.Format(arg, currentCreatureSlot.FinalDodgeChance));
		speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());
		extraInfoText.SetText(currentCreatureSlot.ExtraInfo1);
		UpdateSkinSelectionButtons();
	}

	private void SkinSelectionButtonClickHandler(tk2dUIItem uiItem)
	{
		CreatureSkinData currentSkinData = uiItem.GetComponent<SkinSelectionButton>().CurrentSkinData;
		// An owned skin is selected and its label refreshed here. Otherwise the slot and skin are
		// handed to the buy popup before it is shown.
		if (currentCreatureSlot.UnlockedSkins.Contains(currentSkinData.name))
		{
			currentCreatureSlot.SelectSkin(currentSkinData.name);
			UpdateSkinText(currentSkinData);
			return;
		}
		BuySkinPopUp buySkinPopUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.BUY_SKIN) as BuySkinPopUp;
		buySkinPopUp.SetSkin(currentCreatureSlot, currentSkinData);
		MonoSingleton<PopUpManager>.Instance.ShowPopUp(PopUpManager.PopUpType.BUY_SKIN);
	}

	private void UpdateSkinText(CreatureSkinData skinData)
	{
		if (!(skinText == null))
		{
			string arg = "{0} ({1})";
			// A season key of two characters or fewer counts as no season, so only the name is
			// shown. Longer keys give "Name (Season)", both looked up in the SpecialCreatures
			// table.
			if (skinData.seasonKey.Length <= 2)
			{
				arg = "{0}";
				skinText.SetText(string.Format(arg, Language.Get(skinData.nameKey, "SpecialCreatures")));
			}
			else
			{
				skinText.SetText(string.Format(arg, Language.Get(skinData.nameKey, "SpecialCreatures"), Language.Get(skinData.seasonKey, "SpecialCreatures")));
			}
		}
	}

	/// <summary>
	/// Walks two indices: num over buttons and num2 over the creature's skin list. A button index
	/// advances only when that button is filled or the skin list has run out. Skins beyond the
	/// number of buttons are never shown.
	/// </summary>
	public void UpdateSkinSelectionButtons()
	{
		int num = 0;
		int num2 = 0;
		while (num < skinSelectionButtons.Length)
		{
			SkinSelectionButton skinSelectionButton = skinSelectionButtons[num];
			if (currentCreatureSlot.BaseSetting.skinDataList.HasIndex(num2))
			{
				CreatureSkinData creatureSkinData = currentCreatureSlot.BaseSetting.skinDataList[num2];
				if (!creatureSkinData.isOnlyShownWhenOwned)
				{
					skinSelectionButton.AssignSkinData(creatureSkinData);
					skinSelectionButton.IsEnabled = true;
					if (currentCreatureSlot.UnlockedSkins.Contains(skinSelectionButton.CurrentSkinData.name))
					{
						skinSelectionButton.ToggleUnlocked(true);
						skinSelectionButton.TogglePrice(false);
						// The highlight and the skin label follow whichever skin name the slot has
						// selected.
						if (skinSelectionButton.CurrentSkinData.name == currentCreatureSlot.SelectedSkin)
						{
							skinSelectionButton.ToggleSelectedHighlight(true);
							UpdateSkinText(creatureSkinData);
						}
						else
						{
							skinSelectionButton.ToggleSelectedHighlight(false);
						}
					}
					else
					{
						skinSelectionButton.ToggleUnlocked(false);
						skinSelectionButton.ToggleSelectedHighlight(false);
						if (skinSelectionButton.CurrentSkinData.isNotForSale)
						{
							// A locked not-for-sale skin shows a price only when online, its event
							// code is set, it isn't reserved, and its event is neither active nor
							// upcoming. That event code is then cached so the offline branch can
							// decide later.
							if (NetworkUtils.IsConnectionReachable() && !string.IsNullOrEmpty(skinSelectionButton.CurrentSkinData.eventCode) && !skinSelectionButton.CurrentSkinData.isReserved && !MonoSingleton<EventsManager>.Instance.CheckIsEventActive(skinSelectionButton.CurrentSkinData.eventCode) && !MonoSingleton<EventsManager>.Instance.CheckIsEventFromTheFuture(skinSelectionButton.CurrentSkinData.eventCode))
							{
								skinSelectionButton.TogglePrice(true);
								MonoSingleton<CustomCreatureManager>.Instance.AddForSaleSkinCache(skinSelectionButton.CurrentSkinData.eventCode);
								DebugEx.EditorLogFormat("Added Skin cache : {0}", skinSelectionButton.CurrentSkinData.eventCode);
							}
							else if (!NetworkUtils.IsConnectionReachable() && (object)MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict != null)
							{
								// While offline, a cached entry for the event code shows the price
								// only if that entry isn't marked not for sale. Anything else
								// hides the price.
								string eventCode = skinSelectionButton.CurrentSkinData.eventCode;
								if (MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict.ContainsKey(eventCode) && !MonoSingleton<CustomCreatureManager>.Instance.SkinCacheDict[eventCode].isNotForSale)
								{
									skinSelectionButton.TogglePrice(true);
								}
								else
								{
									skinSelectionButton.TogglePrice(false);
								}
							}
							else
							{
								skinSelectionButton.TogglePrice(false);
							}
						}
						else
						{
							// Locked skins that are for sale always show their price.
							skinSelectionButton.TogglePrice(true);
						}
					}
					num++;
				}
				else if (currentCreatureSlot.UnlockedSkins.Contains(creatureSkinData.name))
				{
					// An owner-only skin takes a button only once it is unlocked.
					skinSelectionButton.AssignSkinData(creatureSkinData);
					skinSelectionButton.IsEnabled = true;
					skinSelectionButton.ToggleUnlocked(true);
					skinSelectionButton.TogglePrice(false);
					if (skinSelectionButton.CurrentSkinData.name == currentCreatureSlot.SelectedSkin)
					{
						skinSelectionButton.ToggleSelectedHighlight(true);
						UpdateSkinText(creatureSkinData);
					}
					else
					{
						skinSelectionButton.ToggleSelectedHighlight(false);
					}
					num++;
				}
				else
				{
					// A hidden, unowned skin clears the current button but leaves num unchanged,
					// so the next skin reuses it. For skins [A, hidden B, C] and five buttons,
					// button 0 gets A, button 1 is cleared and then given C, and buttons 2–4 are
					// cleared.
					skinSelectionButton.AssignSkinData(null);
					skinSelectionButton.ToggleUnlocked(false);
					skinSelectionButton.ToggleSelectedHighlight(false);
					skinSelectionButton.TogglePrice(false);
					skinSelectionButton.IsEnabled = false;
				}
			}
			else
			{
				// Once past the end of the skin list, each remaining button is cleared and num
				// advances, which ends the loop.
				skinSelectionButton.AssignSkinData(null);
				skinSelectionButton.ToggleUnlocked(false);
				skinSelectionButton.ToggleSelectedHighlight(false);
				skinSelectionButton.TogglePrice(false);
				skinSelectionButton.IsEnabled = false;
				num++;
			}
			num2++;
		}
	}
}
