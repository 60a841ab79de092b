/*
 * Shows one special creature's level, damage, crit, dodge, speed, spawn interval, name, thumbnail
 * and premium state in a list row, and opens its details popup on click. AssignCreatureSlot binds
 * the row to a slot, moves its three event subscriptions from any previous slot, and redraws both
 * panels at once. After that, slot events only set dirty flags, and LateUpdate redraws the stats
 * or display panel once per frame however many events fired. A skin unlock lights the row's alert
 * icon, and a click hides it again. UpdateCreatureStatInfo, UpdateCreatureDisplayInfo and
 * UpdateSpawnInterval read ownerSlot, so a slot must be assigned before they are called.
 */
using UnityEngine;

public class SpecialCreatureUpgradeListItem : MonoBehaviour 
{
    public tk2dUILayout uiLayout;

    public tk2dUIItem listItem;

    public tk2dTextMesh nameText;

    public tk2dTextMesh levelText;

    public tk2dTextMesh damageText;

    public tk2dTextMesh critRateText;

    public tk2dTextMesh critDamageText;

    public tk2dTextMesh dodgeText;

    public tk2dTextMesh speedText;

    public tk2dSprite creatureThumbnailSprite;

    //Extra stat panel text
    public tk2dTextMesh statPanelText1;

    public tk2dTextMesh statPanelText2;

    public AlertIcon alertIcon;

    public ToggleSprite[] premiumToggleSpriteList;

    //Reference to the slot
    private SpecialCreatureSlot ownerSlot;

    /// <summary>
    /// Set by the slot's stats event and cleared at the end of UpdateCreatureStatInfo, so several
    /// recalculations in one frame cause a single redraw.
    /// </summary>
    private bool isCreatureStatInfoRequireUpdate;

    /// <summary>
    /// Set by the slot's creature-changed event and cleared at the end of
    /// UpdateCreatureDisplayInfo, batching display redraws the same way.
    /// </summary>
    private bool isCreatureDisplayInfoRequireUpdate;

    #region Monobehavior
    private void Awake () 
    {
        listItem.OnClickUIItem += ListItemClickHandler;

        // Registers this row's alert icon as a child of the shared crab tab alert icon and turns
        // that parent on, then hides the row's own icon until a skin unlock.
        MonoSingleton<UIManager>.Instance.crabTabAlertIcon.AddChild(alertIcon);
        MonoSingleton<UIManager>.Instance.crabTabAlertIcon.SetActive(true);
        alertIcon.SetActive(false);
    }

    // Use this for initialization
    private void Start () 
    {
    }

    private void LateUpdate()
    {
        // LateUpdate runs after every Update in the frame, so events raised during those Updates
        // are all handled here in one pass.
        if(isCreatureStatInfoRequireUpdate)
        {
            UpdateCreatureStatInfo();
        }

        if(isCreatureDisplayInfoRequireUpdate)
        {
            UpdateCreatureDisplayInfo();
        }
    }
    #endregion

    /// <summary>
    /// Removing the handlers from the previous slot stops a reused row from reacting to its old
    /// slot, and assigning the same slot twice removes and re-adds them rather than doubling them.
    /// </summary>
    public void AssignCreatureSlot(SpecialCreatureSlot slot)
    {
        //Unsubscribe first
        if(ownerSlot != null)
        {
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
            ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
            ownerSlot.OnSkinUnlocked -= OwnerSlotSkinUnlockedHandler;
        }

        //Assign then subscribe
        ownerSlot = slot;

        // The slot is dereferenced here, so a null slot is not accepted.
        ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;
        ownerSlot.OnCreatureChanged += OwnerSlotCreatureChangedHandler;
        ownerSlot.OnSkinUnlocked += OwnerSlotSkinUnlockedHandler;

        // Redraws at once instead of waiting for an event, because the dirty flags are only set by
        // the slot's events.
        UpdateCreatureStatInfo();
        UpdateCreatureDisplayInfo();
    }

    #region Handler
    private void ListItemClickHandler (tk2dUIItem uiItem)
    {
        MonoSingleton<UIManager>.Instance.ShowSpecialCreatureDetailsPopUp(ownerSlot);
        // The row alert from a skin unlock is hidden once the details popup is opened.
        alertIcon.SetActive(false);
    }

    private void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot)
    {
        isCreatureStatInfoRequireUpdate = true;
    }

    private void OwnerSlotCreatureChangedHandler(CreatureSlot slot)
    {
        isCreatureDisplayInfoRequireUpdate = true;
    }

    private void OwnerSlotSkinUnlockedHandler()
    {
		alertIcon.SetActive(true);
    }
    #endregion

    #region UI

    public void UpdateCreatureStatInfo()
    {
        //Update level
        UpdateLevelText((int)ownerSlot.Level);

        //Damage
        UpdateDamageText(ownerSlot.FinalDamage);

        //Speed, Dodge, CriticalChance, CriticalDamage
        UpdateStatsText(ownerSlot);

        // Writes the spawn interval into the second extra stat panel; statPanelText1 is not
        // written by this class.
        UpdateSpawnInterval();

        isCreatureStatInfoRequireUpdate = false;
    }

    public void UpdateCreatureDisplayInfo()
    {
        //Update name
        UpdateNameText(ownerSlot.CreatureName);

        //Update creature thumbnail image
        UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);

        // Every premium toggle sprite follows the slot's IsPremium flag.
        for(int i = 0; i < premiumToggleSpriteList.Length; i++)
        {
            premiumToggleSpriteList[i].IsEnabled = ownerSlot.IsPremium;
        }

        isCreatureDisplayInfoRequireUpdate = false;
    }

    public void UpdateNameText(string name)
    {
        nameText.SetText(name);
    }

    public void UpdateLevelText(int level)
    {
        levelText.SetText(level.ToString());
    }

    public void UpdateDamageText(BigNumber damage)
    {
        // The localized format gets the display-formatted damage as {0}, the DPS highlight color
        // code as {1} and the white color code as {2}, so it can color part of the text and switch
        // back to white.
        damageText.SetText(string.Format(Evmevan.Language.Get("ui_textformat_damage_colored", "Game"), 
            NumberUtils.ToGameDisplayString(damage, true), 
            MonoSingleton<ColorSettingManager>.Instance.uiQueenDPSToDmgColor.ToTk2dTextColorCode(), 
            Color.white.ToTk2dTextColorCode()));
    }

    public void UpdateStatsText(CreatureSlot slot)
    {
        string displayFormat = "{0}%";

        // Values are printed as they are with a percent sign and no scaling, so a chance of 12.5
        // shows as 12.5%.
        critRateText.SetText(string.Format(displayFormat, slot.FinalCriticalChance));

        critDamageText.SetText(string.Format("x{0}", slot.FinalCriticalDamageMultiplier));

        dodgeText.SetText(string.Format(displayFormat, slot.FinalDodgeChance));

        // Speed is rounded to a whole number: 3.6 becomes 4, and a halfway value such as 2.5
        // becomes 2 because Mathf.RoundToInt rounds halves to the even number.
        speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString());
    }

    public void UpdateCreatureThumbnail(tk2dSpriteData spriteData)
    {
        creatureThumbnailSprite.SetSprite(spriteData);
    }

    public void UpdateSpawnInterval()
    {
        // The format "0.0" keeps one decimal in the current culture, so an interval of 1.96
        // becomes 2.0 before it is placed into the localized seconds format.
        statPanelText2.SetText(string.Format(Evmevan.Language.Get("ui_textformat_seconds", "Game"), ownerSlot.FinalSpawnInterval.ToString("0.0")));
    }
    #endregion
}
