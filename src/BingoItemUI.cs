/*
 * Shows one monthly skill as a bingo tile that switches between active and inactive sprites and
 * fills a mini popup with the skill's title and description. The skill comes from
 * AssignMonthlySkill, or from a subclass overriding GetMonthlySkill, and must be set before Init.
 * Init sets the icons, derives the state from whether the skill is completed, readies the popup
 * button and writes its text; SwitchBingoUi rewrites the popup text after each state change.
 */
using DG.Tweening;
using UnityEngine;

public class BingoItemUI : MonoBehaviour {
    public enum BingoState {
        ACTIVE ,
        INACTIVE ,

        ACTIVE2,
    }
    public MiniPopupButton miniPopupButton;

    [Header("Active")]
    public tk2dSprite activeIcon;

    [Header("Inactive")]
    public tk2dSprite inactiveBackground;

    public tk2dSprite inactiveIcon;

    protected BingoState uiState;
    private MonthlySkillManager.MonthlySkill assignedMonthlySkill;

    /// <summary>
    /// False while no skill is assigned; otherwise whether that skill is completed.
    /// </summary>
    public bool IsBingoActive {
        get {
            if (assignedMonthlySkill == null) {
                return false;
            }
            return assignedMonthlySkill.IsCompleted;
        }
    }

   


    
    private bool _hasBingoItem ;


    /// <summary>
    /// Without a skill this only logs a warning and leaves the sprites and popup untouched.
    /// </summary>
    public void Init() {
        var monthlySkill =  GetMonthlySkill();
        if (monthlySkill == null) {
            DebugEx.EditorLogWarning("Bingo Skill not initialize");
            return;
        }

        InitSpriteIcon();
        UpdateUI();
        miniPopupButton.Init();
        UpdatePopupText(monthlySkill);
       
    }

    public virtual void InitSpriteIcon()
    {
        MonthlySkillManager.MonthlySkill monthlySkill = GetMonthlySkill();
        activeIcon.SetSprite(monthlySkill.Icon);
        inactiveIcon.SetSprite(monthlySkill.InactiveIcon);
    }

    public void UpdatePopupText(MonthlySkillManager.MonthlySkill monthlySkill)
    {
        miniPopupButton.popupTitle = monthlySkill.Name;

        
        // Only Memory skills change the popup type: independent when activated, normal otherwise;
        // other types keep whatever type the button already has.
        switch (monthlySkill.SkillType)
        {
            case MonthlySkillSettings.SkillType.Memory:
        {
                if (monthlySkill.IsActivated)
                {
                    miniPopupButton.miniPopupType = MiniPopup.PopupTypes.INDEPENTDENT;
                }
                else
                {
                    miniPopupButton.miniPopupType = MiniPopup.PopupTypes.NORMAL;
                }
                break;
        }
               
        }


        // A boosted, activated skill gets a description highlighted with the offer colour and the
        // BOOSTEDACTIVE rune state; since SwitchBingoUi calls this after setting ACTIVE or
        // INACTIVE, this state replaces that one.
        if (monthlySkill.BoostLevel > 0f &&
            monthlySkill.IsActivated)
        {
               
                var color = MonoSingleton<ColorSettingManager>.Instance.uiOfferHighlightColor;
              miniPopupButton.popupDesc = monthlySkill.GetDescription(true,color);
            miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.BOOSTEDACTIVE;
            }
            else
            {
                miniPopupButton.popupDesc = monthlySkill.Description;
            }
        
    }

   

    public virtual void SwitchBingoUi(BingoState state)
    {
        // States without a case here change no sprites or rune state; only the popup text is
        // refreshed.
        switch (state) {
            case BingoState.ACTIVE:
               

                ToggleActiveUi(true);
                ToggleInactiveUi(false);
                miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.ACTIVE;

             
                break;

            case BingoState.INACTIVE:
                ToggleActiveUi(false);
                ToggleInactiveUi(true);
                miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.INACTIVE;
                
                break;
        }
        var monthlySkill = GetMonthlySkill();
        UpdatePopupText(monthlySkill);

    }

    public virtual void UpdateUI()
    {
        // A completed skill shows as ACTIVE, anything else as INACTIVE.
        uiState = GetMonthlySkill().IsCompleted ? BingoState.ACTIVE : BingoState.INACTIVE;
        SwitchBingoUi(uiState);
    }

   
    protected void ToggleActiveUi(bool isActive) {
       
        activeIcon.gameObject.SetActive(isActive);
     
    }

    protected void ToggleInactiveUi(bool isActive)
    {
        inactiveBackground.gameObject.SetActive(isActive);
        inactiveIcon.gameObject.SetActive(isActive);
    }
    public bool HasBingoItem
    {
        get { return _hasBingoItem; }
        set
        {
            if (_hasBingoItem != value)
            {
                _hasBingoItem = value;
            }
        }
    }

   
    public Transform myTransform => transform;


    /// <summary>
    /// Enables or disables the popup button component; does nothing when no button is set.
    /// </summary>
    public void ToggleMiniPopupButton(bool isActive)
    {
        if (miniPopupButton != null)
        {
            miniPopupButton.enabled = isActive;
        }
    }

    public virtual void AssignMonthlySkill(MonthlySkillManager.MonthlySkill monthlySkill)
    {
        assignedMonthlySkill = monthlySkill;
    }

    protected virtual MonthlySkillManager.MonthlySkill GetMonthlySkill()
    {
        return assignedMonthlySkill;
    }

    

   
}
