/*
 * Builds a fixed grid of collection cells and keeps it in step with the creature sets held by
 * CustomCreatureManager, matching each cell to a set by list index. Each cell shows the owned
 * level of the set's four parts and how many complete sets those levels allow, plus rarity color
 * and a new-set alert icon. Init must run first: it instantiates the cells, fills them once, and
 * hooks the tab alert icon and the new-set event. PrepareBeforeShowPopUp refreshes counts and
 * alerts before each showing, and HidePopUp clears the new flags only if the tab was marked open.
 * Cell clicks route to SelectButtonClickHandler, which keeps at most one cell highlighted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CollectionTabUI : MonoBehaviour
{
    /// <summary>
    /// Cell positions are first measured from the container's top-left corner, then shifted by half
    /// this width and height so they are relative to the container's center.
    /// </summary>
    private const float PARTS_UI_CONTAINER_WIDTH = 994f;
    private const float PARTS_UI_CONTAINER_HEIGHT = 1168f;

    private const float PARTS_UI_SIZE = 280f;
    private const float PARTS_UI_MARGIN_X = 30f;
    private const float PARTS_UI_MARGIN_Y = 30f;
    private const float PARTS_UI_PADDING = 30f;

    /// <summary>
    /// Three columns by seven rows gives 21 cells, so sets at list index 21 or higher get no cell.
    /// </summary>
    private const int PARTS_UI_COLUMN = 3;
    private const int PARTS_UI_ROW = 7;

    public bool HasTabOpen { get; set; }

    [Space(1f)]
    public Transform customCreaturePartsUiContainer;
    public GameObject customCreaturePartsUiPrefab;

    [Header("UI Ref")]
    public tk2dTextMesh titleText;
    public tk2dTextMesh commonBonusDescText;
    public tk2dTextMesh rareBonusDescText;
    public tk2dTextMesh legendBonusDescText;
    public SpriteButton duplicateButton;

    [Header("Alerts")]
    public AlertIcon buttonAlertIcon;

    [Header("ColorSettings")]
    public Color commonColor;
    public Color rareColor;
    public Color legendColor;

    /// <summary>
    /// Currently highlighted cell, or null when nothing is selected.
    /// </summary>
    private CollectionItemUI selectedUI;
    /// <summary>
    /// Filled row by row, so index i*3+j is row i, column j, and it lines up with creatureSetList
    /// by index.
    /// </summary>
    private List<CollectionItemUI> collectionItemUIList = new List<CollectionItemUI>();

    /// <summary>
    /// Keyed by set shortKey; if two sets share a key, the first cell added stays.
    /// </summary>
    private Dictionary<string, CollectionItemUI> itemUIDict = new Dictionary<string, CollectionItemUI>();

    public void Init()
    {
        // Cells must exist before UpdateAlertIcons runs, because it walks collectionItemUIList.
        InitPartsUI();

        UpdateAlertIcons();

        // The same buttonAlertIcon is attached under both the UI manager's and the co-op main
        // popup's new-part alert icons.
        MonoSingleton<UIManager>.Instance.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);
        CoopMainPopUp popUp = MonoSingleton<PopUpManager>.Instance.GetPopUp(PopUpManager.PopUpType.COOP_MAIN) as CoopMainPopUp;
        popUp.newCreaturePartAlertIcon.AddChild(buttonAlertIcon);

        // A newly acquired set lights the tab icon at once, without waiting for the next refresh.
        MonoSingleton<CustomCreatureManager>.Instance.OnNewSetAcquired += UpdateMainAlertIcon;

        if (duplicateButton != null)
        {
            duplicateButton.gameObject.SetActiveWithCheck(false);
        }
    }

    /// <summary>
    /// Refreshes counts and colors only; cell visuals, titles and rarity icons set in InitSpriteUI
    /// are kept.
    /// </summary>
    public void PrepareBeforeShowPopUp()
    {
        UpdatePartsUI();

        UpdatePlayerCustomCreatureUI();

        UpdateAlertIcons();
    }

    /// <summary>
    /// HasTabOpen is set from outside; when it is false this does nothing, and resetting it makes a
    /// second call a no-op.
    /// </summary>
    public void HidePopUp()
    {
        if (HasTabOpen)
        {
            MonoSingleton<CustomCreatureManager>.Instance.ClearAllSetDataIsNew();

            // Runs after the flags are cleared so every cell icon and the tab icon turn off.
            UpdateAlertIcons();

            HasTabOpen = false;
        }
    }

    #region Name2D PartsUI

    private void InitPartsUI()
    {
        // The bonus goes inside the format placeholder, while "%" and the white color code are
        // appended after formatting; a bonus of 14 shows "+14" in the highlight color followed by
        // "%".
        titleText.SetText(string.Format(Evmevan.Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());

        // Per-rarity bonus percentages are fixed here as 1, 3 and 10, not read from data.
        commonBonusDescText.SetText(string.Format(Evmevan.Language.Get("ui_text_collection_common"), "+" + 1) + "%", false);
        rareBonusDescText.SetText(string.Format(Evmevan.Language.Get("ui_text_collection_rare"), "+" + 3) + "%");
        legendBonusDescText.SetText(string.Format(Evmevan.Language.Get("ui_text_collection_legendary"), "+" + 10) + "%");

        // Empties the container before the 21 cells are created.
        customCreaturePartsUiContainer.ClearChildren();
        for (int i = 0; i < PARTS_UI_ROW; ++i)
        {
            for (int j = 0; j < PARTS_UI_COLUMN; ++j)
            {
                GameObject itemObject = Instantiate(customCreaturePartsUiPrefab);
                itemObject.transform.SetParent(customCreaturePartsUiContainer);
                // Worked values: column 0 gives x = 30 + 140 - 497 = -327 and column 2 gives 30 +
                // 620 + 140 - 497 = 293; row 0 gives y = -30 - 140 + 584 = 414 and row 6 gives -30
                // - 1860 - 140 + 584 = -1446.
                itemObject.transform.localPosition = new Vector3(PARTS_UI_MARGIN_X + (PARTS_UI_SIZE + PARTS_UI_PADDING) * j + PARTS_UI_SIZE / 2 - PARTS_UI_CONTAINER_WIDTH / 2, -PARTS_UI_MARGIN_Y - (PARTS_UI_SIZE + PARTS_UI_PADDING) * i - PARTS_UI_SIZE / 2 + PARTS_UI_CONTAINER_HEIGHT / 2, 0f);

                var itemUI = itemObject.GetComponent<CollectionItemUI>();
                // The click handler is subscribed before the cell's own Init runs.
                itemUI.button.OnClickUIItem += SelectButtonClickHandler;
                itemUI.Init();
                collectionItemUIList.Add(itemUI);
            }
        }

        InitSpriteUI();

        UpdateAlertIcons();
    }

    /// <summary>
    /// Looks for CollectionItemUI on the clicked item's own GameObject; items without one are
    /// ignored.
    /// </summary>
    public void SelectButtonClickHandler(tk2dUIItem item)
    {
        if (item.GetComponent<CollectionItemUI>() != null)
        {
            var itemUI = item.GetComponent<CollectionItemUI>();
            if (itemUI == selectedUI)
            {
                // The selected cell's highlight is on, so flipping it turns it off and the
                // selection becomes empty.
                selectedUI.selectedUIContainer.SetActiveWithCheck(!selectedUI.selectedUIContainer.activeSelf);
                selectedUI = null;
            }
            else
            {
                // Clicking a different cell hides the old highlight first, so only one cell is
                // ever highlighted.
                if (selectedUI != null)
                {
                    selectedUI.selectedUIContainer.SetActiveWithCheck(false);
                }

                itemUI.selectedUIContainer.SetActiveWithCheck(true);
                selectedUI = itemUI;
            }
        }
    }

    /// <summary>
    /// One-time fill: assembles each cell's creature visual, localized title, rarity color and
    /// icon, plus part and set counts.
    /// </summary>
    private void InitSpriteUI()
    {
        titleText.SetText(string.Format(Evmevan.Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());

        var creatureSetList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;
        for (int i = 0; i < collectionItemUIList.Count; ++i)
        {
            // Cells beyond the number of sets are given an empty creature via
            // AssembleCustomCreatureUI(null).
            if (creatureSetList.HasIndex(i))
            {
                var itemUI = collectionItemUIList[i];
                var creatureSet = creatureSetList[i];
                var rarity = creatureSetList[i].creatureData.bodyPartSettings.rarity;

                itemUI.creatureUI.AssembleCustomCreatureUI(creatureSetList[i].creatureData);

                // A rarity outside the three handled cases leaves the title white.
                Color uiColor = Color.white;
                switch (rarity)
                {
                    case CustomCreaturePartSettings.Rarity.Common:
                        {
                            uiColor = commonColor;
                            break;
                        }
                    case CustomCreaturePartSettings.Rarity.Rare:
                        {
                            uiColor = rareColor;
                            break;
                        }
                    case CustomCreaturePartSettings.Rarity.Legendary:
                        {
                            uiColor = legendColor;
                            break;
                        }
                }
                // The title comes from the "CustomCreatures" language table using the set's
                // shortKey.
                itemUI.titleText.SetText(Evmevan.Language.Get(creatureSet.shortKey, "CustomCreatures"));
                itemUI.titleText.color = uiColor;
                itemUI.rarityIconSprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetCustomCreaturePartRaritySprite(rarity));

                int[] parts = GetPartsAmountFromSet(creatureSet);

                itemUI.coreAmountText.SetText(parts[0].ToString());
                itemUI.leftAmountText.SetText(parts[1].ToString());
                itemUI.rightAmountText.SetText(parts[2].ToString());
                itemUI.legsAmountText.SetText(parts[3].ToString());

                // The smallest of the four part levels is the number of complete sets; parts {3,
                // 1, 2, 5} give x1.
                int setCount = parts[0];
                for (int num = 0; num < parts.Length; num++)
                {
                    if (parts[num] < setCount)
                    {
                        setCount = parts[num];
                    }
                }
                itemUI.setAmountText.SetText(string.Format("x{0}", setCount.ToString()));

                // Any part at level 0 makes the count 0 and draws the creature in the cell's
                // disabledColor.
                if (setCount < 1)
                {
                    itemUI.creatureUI.SetColorAll(itemUI.disabledColor);
                }
                else
                {
                    itemUI.creatureUI.SetColorAll(itemUI.enabledColor);
                }
                if (!itemUIDict.ContainsKey(creatureSet.shortKey))
                {
                    itemUIDict.Add(creatureSet.shortKey, itemUI);
                }
            }
            else
            {
                collectionItemUIList[i].creatureUI.AssembleCustomCreatureUI(null);
            }
        }
    }

    /// <summary>
    /// Repeats the count and color logic of InitSpriteUI, so a change to how sets are counted must
    /// be made in both.
    /// </summary>
    private void UpdatePartsUI()
    {
        titleText.SetText(string.Format(Evmevan.Language.Get("ui_test_collection_swarmdmg"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode() + "+" + MonoSingleton<CustomCreatureManager>.Instance.CurrentBonusSetDmg) + "%" + Color.white.ToTk2dTextColorCode());
        var creatureSetList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;
        for (int i = 0; i < collectionItemUIList.Count; ++i)
        {
            if (creatureSetList.HasIndex(i))
            {
                var itemUI = collectionItemUIList[i];
                var creatureSet = creatureSetList[i];

                int[] parts = GetPartsAmountFromSet(creatureSet);

                itemUI.coreAmountText.SetText(parts[0].ToString());
                itemUI.leftAmountText.SetText(parts[1].ToString());
                itemUI.rightAmountText.SetText(parts[2].ToString());
                itemUI.legsAmountText.SetText(parts[3].ToString());

                int setCount = parts[0];
                for (int num = 0; num < parts.Length; num++)
                {
                    if (parts[num] < setCount)
                    {
                        setCount = parts[num];
                    }
                }
                itemUI.setAmountText.SetText(string.Format("x{0}", setCount.ToString()));

                if (setCount < 1)
                {
                    itemUI.creatureUI.SetColorAll(itemUI.disabledColor);
                }
                else
                {
                    itemUI.creatureUI.SetColorAll(itemUI.enabledColor);
                }
            }
            else
            {
                collectionItemUIList[i].creatureUI.AssembleCustomCreatureUI(null);
            }
        }
    }

    /// <summary>
    /// Looks up each part's shortKey in the manager's all-parts dictionary; a missing part or one
    /// with Level below 1 counts as 0, otherwise its Level is used. A new array is returned on each
    /// call.
    /// </summary>
    private int[] GetPartsAmountFromSet(CreatureSet creatureSet)
    {
        var allPartsDictionary = MonoSingleton<CustomCreatureManager>.Instance.GetAllPartsDictionary();

        int[] parts = new int[4]; // 顺序是core, left, right, legs
        var short_key = creatureSet.creatureData.bodyPartSettings.shortKey;
        if (allPartsDictionary.ContainsKey(short_key))
        {
            if (allPartsDictionary[short_key].Level >= 1)
            {
                parts[0] = allPartsDictionary[short_key].Level;
            }
        }
        short_key = creatureSet.creatureData.leftClawPartSettings.shortKey;
        if (allPartsDictionary.ContainsKey(short_key))
        {
            if (allPartsDictionary[short_key].Level >= 1)
            {
                parts[1] = allPartsDictionary[short_key].Level;
            }
        }
        short_key = creatureSet.creatureData.rightClawPartSettings.shortKey;
        if (allPartsDictionary.ContainsKey(short_key))
        {
            if (allPartsDictionary[short_key].Level >= 1)
            {
                parts[2] = allPartsDictionary[short_key].Level;
            }
        }
        short_key = creatureSet.creatureData.legsPartSettings.shortKey;
        if (allPartsDictionary.ContainsKey(short_key))
        {
            if (allPartsDictionary[short_key].Level >= 1)
            {
                parts[3] = allPartsDictionary[short_key].Level;
            }
        }

        return parts;
    }
    #endregion

    private void UpdatePlayerCustomCreatureUI()
    {
    }

    #region Alert Icons

    /// <summary>
    /// Turns the tab icon on unconditionally; the next UpdateAlertIcons recomputes it from the set
    /// flags.
    /// </summary>
    public void UpdateMainAlertIcon()
    {
        buttonAlertIcon.SetActive(true);
    }

    /// <summary>
    /// Sets past the last cell are skipped. A set with no entry in setDict keeps its cell icon
    /// unchanged. The tab icon lights if any set with a cell is new.
    /// </summary>
    private void UpdateAlertIcons()
    {
        var setDict = MonoSingleton<CustomCreatureManager>.Instance.GetCreatureSetNoDict();

        var creatureSetList = MonoSingleton<CustomCreatureManager>.Instance.setData.creatureSetList;
        bool updateButtonIcon = false;
        // Bounded by both counts, so neither list is indexed past its end.
        for (int i = 0; i < creatureSetList.Count && i < collectionItemUIList.Count; i++)
        {
            if (collectionItemUIList[i] != null && setDict.ContainsKey(creatureSetList[i].shortKey))
            {
                if (setDict[creatureSetList[i].shortKey].isNew)
                {
                    updateButtonIcon = true;
                }
                // Each cell icon mirrors its set's isNew flag, so it also turns off once the flag
                // is cleared.
                collectionItemUIList[i].itemAlertIcon.SetActive(setDict[creatureSetList[i].shortKey].isNew);
            }
        }
        buttonAlertIcon.SetActive(updateButtonIcon);
    }
    #endregion
}
