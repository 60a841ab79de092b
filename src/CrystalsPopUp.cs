/*
 * Shows the player's crystals in three sets (Amethyst, Emerald, Garnet) plus a full-set summary,
 * each set having its own crystal items, progress text and effect texts. Init pairs every item
 * slot with the crystal at the same position in the crystal manager's data for that type, and
 * keeps the pairs in a dictionary keyed by crystal index so acquisition events can reach the right
 * item. UpdateDisplay runs once in Init and again before every show; it hands each set to
 * UpdateSetDisplay and then writes the full-set texts. Hiding clears the manager's new-crystal
 * flags and switches every alert icon off.
 */
using UnityEngine;
using Evmevan;

public class CrystalsPopUp : PopUp
{
    public CrystalsPopUpItem[] set1Items;
    public tk2dTextMesh set1SetProgressText;
    public tk2dTextMesh set1CrystalEffectText;
    public tk2dTextMesh set1SetEffectText;

    public CrystalsPopUpItem[] set2Items;
    public tk2dTextMesh set2SetProgressText;
    public tk2dTextMesh set2CrystalEffectText;
    public tk2dTextMesh set2SetEffectText;
 
    public CrystalsPopUpItem[] set3Items;
    public tk2dTextMesh set3SetProgressText;
    public tk2dTextMesh set3CrystalEffectText;
    public tk2dTextMesh set3SetEffectText;

    public tk2dTextMesh fullSetProgressText;
    public tk2dTextMesh fullSetEffectText;

    /// <summary>
    /// Keyed by crystalIndex and filled only in Init; Dictionary.Add throws on a repeated key, so
    /// crystal indexes must be distinct across all three types and Init must not fill it twice.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, CrystalsPopUpItem> items = new System.Collections.Generic.Dictionary<int, CrystalsPopUpItem>();

    public override bool Init()
    {
        if (base.Init())
        {
            for (int i = 0; i < this.set1Items.Length; i++)
            {
                // Item i is paired with crystalData[i], so the manager must return at least as
                // many entries as there are items, or the indexing throws.
                CrystalData[] crystalData = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Amethyst);
                this.set1Items[i].Init();
                this.items.Add(crystalData[i].crystalIndex, this.set1Items[i]);
            }

            for (int i = 0; i < this.set2Items.Length; i++)
            {
                CrystalData[] crystalData = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Emerald);
                this.set2Items[i].Init();
                this.items.Add(crystalData[i].crystalIndex, this.set2Items[i]);
            }

            for (int i = 0; i < this.set3Items.Length; i++)
            {
                CrystalData[] crystalData = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(CrystalManager.CrystalType.Garnet);
                this.set3Items[i].Init();
                this.items.Add(crystalData[i].crystalIndex, this.set3Items[i]);
            }

            this.UpdateDisplay();
            // Subscribed after the first UpdateDisplay. The handler reads the dictionary with the
            // indexer, so any crystal the event reports must have been mapped by the loops above.
            MonoSingleton<CrystalManager>.Instance.OnCrystalAcquired += this.CrystalAcquiredHandler;

            // Activating and then deactivating the object runs Unity's Awake/OnEnable on its
            // components once, and leaves the popup hidden until it is shown.
            this.gameObject.SetActive(true);
            this.gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Makes the item's alert icon match the crystal's isNewCrystal flag, so it also clears the
    /// icon when an already-known crystal is acquired again.
    /// </summary>
    private void CrystalAcquiredHandler(CrystalData crystalData)
    {
        if (crystalData.isNewCrystal)
        {
            this.items[crystalData.crystalIndex].SetAlertIconActive(true);
        }
        else
        {
            this.items[crystalData.crystalIndex].SetAlertIconActive(false);
        }
    }

    public override void HidePopUp(bool isSilent = false)
    {
        base.HidePopUp(false);

        // Clears the flags in the manager first. The next UpdateSetDisplay reads isNewCrystal, so
        // the icons would reappear if only the loops below ran.
        MonoSingleton<CrystalManager>.Instance.UnsetAllNewCrystals();
        for (int i = 0; i < this.set1Items.Length; i++)
        {
            this.set1Items[i].SetAlertIconActive(false);
        }

        for (int i = 0; i < this.set2Items.Length; i++)
        {
            this.set2Items[i].SetAlertIconActive(false);
        }

        for (int i = 0; i < this.set3Items.Length; i++)
        {
            this.set3Items[i].SetAlertIconActive(false);
        }
    }

    protected override void PrepareBeforeShowPopUp()
    {
        base.PrepareBeforeShowPopUp();

        this.UpdateDisplay();
    }

    /// <summary>
    /// Pairs each set with its family label and colour: Amethyst with Krill, Emerald with Crab and
    /// Garnet with Lobster. The colour goes in as a tk2d inline colour code.
    /// </summary>
    private void UpdateDisplay()
    {
        this.UpdateSetDisplay(CrystalManager.CrystalType.Amethyst, this.set1Items, this.set1SetProgressText, this.set1CrystalEffectText, this.set1SetEffectText, "ui_text_family1", MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Krill).ToTk2dTextColorCode());
        this.UpdateSetDisplay(CrystalManager.CrystalType.Emerald, this.set2Items, this.set2SetProgressText, this.set2CrystalEffectText, this.set2SetEffectText, "ui_text_family2", MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Crab).ToTk2dTextColorCode());
        this.UpdateSetDisplay(CrystalManager.CrystalType.Garnet, this.set3Items, this.set3SetProgressText, this.set3CrystalEffectText, this.set3SetEffectText, "ui_text_family3", MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(Creature.Family.Lobster).ToTk2dTextColorCode());

        int fullSetCount = MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetCount();
        // Mathf.Max raises a multiplier of 0 or less to 1, so with no full sets the current bonus
        // shows as 1 rather than 0.
        int fullSetDamageMultiplier = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(), 1);
        this.fullSetProgressText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_fullsetprogress", "Game"), fullSetCount, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
        // The second value is the multiplier for one more full set, so the text can show the
        // current and the next step. For example, with fullSetCount 2 it passes
        // GetCrystalFullSetDamageMultiplier(3). Only the current value is clamped to at least 1.
        this.fullSetEffectText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_fullseteffect", "Game"), fullSetDamageMultiplier, MonoSingleton<CrystalManager>.Instance.GetCrystalFullSetDamageMultiplier(fullSetCount + 1), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
    }

    /// <summary>
    /// Uses the same position pairing as Init. For each item, the amount is shown, the icon toggle
    /// is on only when the count is above zero, and the alert icon follows isNewCrystal.
    /// </summary>
    private void UpdateSetDisplay(CrystalManager.CrystalType crystalType, CrystalsPopUpItem[] setItems, tk2dTextMesh setProgressText, tk2dTextMesh crystalEffectText, tk2dTextMesh setEffectText, string familyNameKey, string familyColorCode)
    {
        CrystalData[] set = MonoSingleton<CrystalManager>.Instance.GetCrystalDataByType(crystalType);
        for (int i = 0; i < setItems.Length; i++)
        {
            setItems[i].SetAmount(set[i].crystalCount);

            if (set[i].crystalCount > 0)
            {
                setItems[i].SetActive(true);
            }
            else
            {
                setItems[i].SetActive(false);
            }

            if (set[i].isNewCrystal)
            {
                setItems[i].SetAlertIconActive(true);
            }
            else
            {
                setItems[i].SetAlertIconActive(false);
            }
        }

        int setCount = MonoSingleton<CrystalManager>.Instance.GetCrystalSetCount(crystalType);
        int additionalDamage = MonoSingleton<CrystalManager>.Instance.GetCrystalBonusDamageStatAmount(crystalType);
        int setDamageMultiplier = Mathf.Max(MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(crystalType), 1);
        // Format arguments in order: localized family name, set count, family colour, highlight
        // colour, then white to reset the colour. The localized format string must use these
        // indexes.
        setProgressText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_setprogress", "Game"), Language.Get(familyNameKey, "Game"), setCount, familyColorCode, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
        // As with the full set: the current multiplier, raised to at least 1, and the unclamped
        // multiplier for setCount + 1.
        setEffectText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_seteffect", "Game"), setDamageMultiplier, MonoSingleton<CrystalManager>.Instance.GetCrystalSetDamageMultiplier(setCount + 1), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()), true);
        // The argument order differs from the progress text. Damage and family name come first,
        // then highlight, white, and the family colour last at index 4.
        crystalEffectText.SetText(string.Format(Language.Get("ui_popup_crystals_textformat_crystaleffect", "Game"), additionalDamage, Language.Get(familyNameKey, "Game"), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode(), familyColorCode), true);
    }
}
