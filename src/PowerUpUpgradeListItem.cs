/*
 * A list row that shows one power up's icon, name, level and short description and drives its
 * upgrade and talent buttons. Init wires the row's click, double-click and long-press input and
 * the gold and creature-level events once. AssignPowerUp then subscribes to the power up's own
 * events and fills the row, and each later event calls UpdatePowerUpDisplayInfo,
 * UpdatePowerUpStatInfo or UpdateUpgradeButton to refresh it. A double-click or long-press on an
 * enabled upgrade button opens a container of extra buttons that buy several levels at once, and
 * Update closes it once extraButtonVisibleTime seconds have passed. SetActive reads ownerPowerUp
 * without a null check, so AssignPowerUp must come first.
 */
using System.Collections.Generic;
using UnityEngine;
using Evmevan;

/// <summary>
/// List view item that represents the power up skill item.
/// </summary>
public class PowerUpUpgradeListItem : MonoBehaviour {
    
    public PowerUpUpgradeList parentList;
    
    public tk2dUIItem                   listItem;
    
    public ToggleSprite                 backgroundToggleSprite;
    public ToggleSprite                 frameToggleSprite;
    public tk2dSprite                   powerUpIcon;
    public tk2dTextMesh                 nameText;
    public tk2dTextMesh                 descriptionText;
    public tk2dTextMesh                 levelText;
    public UpgradeButton                upgradeButton;
    
    /// <summary>
    /// Each extra button shares UpgradeButtonClickHandler. The number of levels it buys is the
    /// upgradeLevels value that UpdateExtraUpgradeButtons writes into it.
    /// </summary>
    public UpgradeButton[]              extraUpgradeButtons;
    public GameObject                   extraUpgradeButtonsContainer;
    public tk2dUIItemEx                 upgradeButtonUiItemEx;
    /// <summary>
    /// Seconds the extra button container stays open after ShowExtraUpgradeButtons. Update closes
    /// it once previousUpgradeButtonClickTime plus this is at or below Time.time.
    /// </summary>
    public float                        extraButtonVisibleTime = 3;
    /// <summary>
    /// Starts at -999 so the visibility window counts as already over before any press.
    /// </summary>
    private float                       previousUpgradeButtonClickTime = -999;
    
    private PowerUp                     ownerPowerUp;

    public SpriteButton                 talentButton;

    public AlertIcon                    alertIcon;

    public tk2dUILayout uiLayout;

    /// <summary>
    /// Guards Init so handlers are subscribed only once, even though Awake, AssignPowerUp and
    /// several update methods all call it.
    /// </summary>
    private bool                        isInit;
    /// <summary>
    /// When false, UpdateSkillIcon shows the grayscale variant of the icon.
    /// </summary>
    private bool                        isActive = true;

    #region Instance Methods

    private void Awake() {
        // Public methods also call Init, so the wiring is in place even if one of them runs before
        // Awake.
        Init();
    }

    public void Init() {
        if ( isInit ) {
            return;
        }

        UIManager.Instance.powerupTabAlertIcon.AddChild(alertIcon);

        this.listItem.OnClickUIItem += this.ListItemClickHandler;
        this.upgradeButton.OnClickUIItem += this.UpgradeButtonClickHandler;
        // Double-click and long-press both lead to ShowExtraUpgradeButtons.
        this.upgradeButtonUiItemEx.OnDoubleClickUIItem += this.UpgradeButtonDoubleClickHandler;
        this.upgradeButtonUiItemEx.OnLongPressUIItem += this.UpgradeButtonLongPressHandler;
        this.talentButton.OnClickUIItem += this.TalentButtonClickHandler;
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded += this.CreatureLevelUpgradedHandler;
        PlayerSystem.Instance.OnDisplayedGoldUpdated += this.PlayerGoldUpdatedHandler;

        // Extra buttons reuse the main click handler. The handler reads upgradeLevels from
        // whichever button raised the click.
        foreach (UpgradeButton button in this.extraUpgradeButtons) {
            button.OnClickUIItem += this.UpgradeButtonClickHandler;
        }

        isInit = true;
    }

    private void Start() {                
        
        // The container is only shown again by ShowExtraUpgradeButtons.
        this.extraUpgradeButtonsContainer.SetActive(false);
    }

    private void Update() {
        if ( extraUpgradeButtonsContainer.activeSelf
            && previousUpgradeButtonClickTime + extraButtonVisibleTime <= Time.time ) {
            extraUpgradeButtonsContainer.SetActive( false );
        }
    }

    private void OnDestroy() {
        // Removes the handlers from the singleton events so they no longer reach this destroyed
        // row.
        PlayerCreatureSystem.Instance.OnCreatureLevelUpgraded -= this.CreatureLevelUpgradedHandler;
        PlayerSystem.Instance.OnDisplayedGoldUpdated -= this.PlayerGoldUpdatedHandler;

        // ownerPowerUp is null when AssignPowerUp never ran.
        if ( ownerPowerUp != null ) {
            ownerPowerUp.OnUnlocked -= OwnerPowerUpUnlockedHandler;
            ownerPowerUp.OnTalentChanged -= this.OwnerPowerUpTalentChangedHandler;
            ownerPowerUp.OnDataLoaded -= this.OwnerPowerUpDataLoadedHandler;
        }
    }

    private void OnEnable() {

    }

    private void OnDisable() {
    }

    public void AssignPowerUp( PowerUp powerUp ) {
        Init();

        ownerPowerUp = powerUp;
        ownerPowerUp.OnUnlocked += OwnerPowerUpUnlockedHandler;
        ownerPowerUp.OnTalentChanged += this.OwnerPowerUpTalentChangedHandler;
        ownerPowerUp.OnDataLoaded += this.OwnerPowerUpDataLoadedHandler;

        // Display info runs first because it sets isActive through SetActive, and that value
        // decides the icon variant.
        UpdatePowerUpDisplayInfo();
        UpdatePowerUpStatInfo();
    }

    private void OwnerPowerUpDataLoadedHandler() {
        if ( ownerPowerUp != null ) {
            UpdatePowerUpDisplayInfo();
            UpdatePowerUpStatInfo();
        }
    }

    /// <summary>
    /// A talent change can swap the upgrade and talent buttons. It can also replace the base icon
    /// with the selected talent's icon.
    /// </summary>
    private void OwnerPowerUpTalentChangedHandler() {
        if ( ownerPowerUp != null ) {
            UpdateTalentButton( ownerPowerUp );
            UpdatePowerUpDisplayInfo();
        }
    }

    /// <summary>
    /// Unlocking restores the colored icon and enables the background and frame toggle sprites.
    /// </summary>
    private void OwnerPowerUpUnlockedHandler() {
        SetActive(true);
    }

    /// <summary>
    /// UpdateTalentButton runs after UpdateUpgradeButton, so once the talent requirement is met the
    /// upgrade button ends up hidden whatever its state.
    /// </summary>
    public void UpdatePowerUpStatInfo() {
        Init();

        if ( ownerPowerUp != null ) {
            //get the effect formatted description
            UpdateDescriptionText( ownerPowerUp.GetFormattedShortDescription() );
            UpdateLevelText( ownerPowerUp.level );
            UpdateUpgradeButton( ownerPowerUp );
            UpdateTalentButton( ownerPowerUp );
        }
    }

    public void UpdatePowerUpDisplayInfo() {
        Init();

        if( ownerPowerUp != null ) {
            // An index of -1 selects the power up's own icon, and any other index uses the
            // selected talent's icon.
            if ( ownerPowerUp.SelectedTalentIndex == -1 ) {
                UpdateSkillIcon( ownerPowerUp.IconSprite );
            } else {
                UpdateSkillIcon( ownerPowerUp.SelectedTalentData.iconSprite );
            }
            UpdateNameText( ownerPowerUp.Name );
            // A locked power up is drawn inactive, with a grayscale icon and both toggle sprites
            // disabled.
            SetActive(!ownerPowerUp.IsLocked);
        }
    }

    public void UpdateNameText( string name ) {
        nameText.SetText( name, true );
    }

    public void UpdateDescriptionText( string description ) {
        descriptionText.SetText( description, true );
    }

    public void UpdateLevelText( int level ) {
        // The localized format receives the level, the highlight color code and white's color code
        // as arguments 0, 1 and 2, so it can color the number and then switch back.
        levelText.SetText( string.Format(Language.Get("ui_textformat_level_colored", "Game"), level.ToString(),
                MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode() ), true );
    }

    /// <summary>
    /// When inactive, the icon uses the sprite of the same name plus "_grayscale" from the same
    /// collection. For example, "bomb" becomes "bomb_grayscale", so every icon needs that twin.
    /// </summary>
    public void UpdateSkillIcon( tk2dSpriteData iconSpriteData ) {
        if (isActive) {
            powerUpIcon.SetSprite( iconSpriteData );
        }
        else {
            powerUpIcon.SetSprite( iconSpriteData.Collection, iconSpriteData.SpriteName + "_grayscale" );
        }
    }

    /// <summary>
    /// Prices only the next single level. The button is enabled only when the crab upgrade level
    /// reaches unlockLevelRequirement and the displayed gold covers that cost.
    /// </summary>
    public void UpdateUpgradeButton( PowerUp powerUp ) {
        Init();

        if ( powerUp == null ) {
            return;
        }

        BigNumber cost = FormulaCalculations.CalculatePowerUpUpgradeCost( powerUp, powerUp.level + 1 );
        string levelDescription = powerUp.GetFormattedNextLevelDifference();

        this.upgradeButton.UpdateGoldText( cost );
        this.upgradeButton.UpdateButtonText2( levelDescription );
        // Cost text and background are hidden first and shown again only in the level-above-zero
        // branch.
        upgradeButton.HideCostText();
        upgradeButton.HideCostBackground();

        if( ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel()
                && PlayerSystem.Instance.DisplayedGold >= cost ) {
            this.upgradeButton.IsEnabled = true;
            // The alert shows only for an affordable first purchase, which is the unlock.
            if ( powerUp.level == 0 ) {
                alertIcon.SetActive( true );
            } else {
                alertIcon.SetActive( false );
            }
        }  else {
            this.upgradeButton.IsEnabled = false;
            alertIcon.SetActive( false );
        }

        if ( ownerPowerUp.powerUpData.unlockLevelRequirement <= PlayerCreatureSystem.Instance.GetCrabUpgradeLevel() ) {
            if ( powerUp.level == 0) {
                upgradeButton.unlockText.SetText( Language.Get("ui_text_unlock", "Game"), true );
                upgradeButton.ShowUnlockText();
                upgradeButton.HideButtonText2();
            } else {
                upgradeButton.ShowUpgradeText();
                upgradeButton.ShowButtonText2();
                upgradeButton.ShowCostText();
                upgradeButton.ShowCostBackground();

                // While the container is open, gold changes re-price the extra buttons through
                // this path.
                if ( extraUpgradeButtonsContainer.activeSelf ) {
                    UpdateExtraUpgradeButtons( powerUp );
                }
            }
        } else {
            upgradeButton.unlockText.SetText( string.Format(Language.Get("ui_textformat_unlockbylevel_2lines", "Game"), ownerPowerUp.powerUpData.unlockLevelRequirement), true );
            upgradeButton.ShowUnlockText();
            upgradeButton.HideButtonText2();
        }
    }
    
    /// <summary>
    /// Update the extra upgrade buttons to reflect increment of upgrade level
    /// </summary>
    /// <param name="power"></param>
    private void UpdateExtraUpgradeButtons( PowerUp power ) {
        // Finds up to three batch sizes, starting from 10, 100 and 1000 levels, and their summed
        // costs. It does this by adding the cost of each next level until displayed gold runs out.
        // A batch that stops short is shrunk to the affordable count if that count is at least
        // half its target, or if it is 2 to 4 levels for the first batch. For example, gold
        // covering 37 levels gives only +10, and 60 levels gives +10 and a 60-level max button.
        // Three levels give one max button of 3, and a single level gives none.
        int upgradeButtonIndex = 0;
        BigNumber upgradeCost = new BigNumber();
        int otherUpgradeLevels = 0;
        BigNumber otherUpgradeCost = new BigNumber();
        int numberOfExtraButtons = 0;
        int priceDependentUpgradeIndex = -1;
        int maxUpgradeCountBuildings = 3;

        int[] upgradeLevels = new int[maxUpgradeCountBuildings];
        BigNumber[] upgradeLevelCost = new BigNumber[maxUpgradeCountBuildings];

        for( int i = 0; i < maxUpgradeCountBuildings; i++ ) {
            //Upgrade Levels need to be 10, 100 and 1000
            upgradeLevels[i] = Mathf.RoundToInt( Mathf.Pow( 10, i + 1 ) );
            upgradeLevelCost[i] = new BigNumber();
        }

        int maxUpgradeCount = upgradeLevels[maxUpgradeCountBuildings - 1];

        for( int price = 0; price < (maxUpgradeCount); price++ ) {
            
            otherUpgradeCost = BigNumber.Round( otherUpgradeCost + FormulaCalculations.CalculatePowerUpUpgradeCost( power, power.level + price + 1 ) );
            
            if ( PlayerSystem.Instance.DisplayedGold < (otherUpgradeCost) ) {
                //else default adjust the ones that are stuck and not multiple of 10, 100, thousand, etc
                if ( price >= Mathf.RoundToInt( upgradeLevels[upgradeButtonIndex] * 0.5f )
                    || ( price > 1 && price < 5 ) ) {
                    // price here equals the number of levels that are still affordable.
                    upgradeLevels[upgradeButtonIndex] = price;
                    upgradeLevelCost[upgradeButtonIndex] =
                            BigNumber.Round( (otherUpgradeCost) - ( FormulaCalculations.CalculatePowerUpUpgradeCost( power, power.level + price + 1 ) ) );
                    priceDependentUpgradeIndex = upgradeButtonIndex;
                }
                break;
            }
            
            upgradeCost = otherUpgradeCost;
            otherUpgradeLevels = price + 1;

            // Reaching a target size records its cost and moves on to the next target. After 1000
            // levels the index reaches 3, and the loop ends there too.
            if ( otherUpgradeLevels == upgradeLevels[upgradeButtonIndex] ) {
                upgradeLevelCost[upgradeButtonIndex] = upgradeCost;
                upgradeButtonIndex++;
            }
        }

        for( int index = 0; index < maxUpgradeCountBuildings; index++ ) {
            // A zero cost marks a batch that was never reached. Filled batches are always
            // contiguous from index 0.
            if ( upgradeLevelCost[index] == BigNumber.ZERO ) {
                upgradeLevels[index] = 0;
            } else {
                numberOfExtraButtons++;
            }
        }

        // Closes an open container when gold no longer covers any batch.
        if ( numberOfExtraButtons < 1 ) {
            extraUpgradeButtonsContainer.SetActive( false );
        }

        for( int index = 0; index < extraUpgradeButtons.Length; index++ ) {
            if ( index < numberOfExtraButtons ) {
                // If there are more batches than buttons, the smallest batches are skipped. For
                // example, 3 batches on 2 buttons show the 100 and 1000 batches.
                int startIndex = Mathf.Max( numberOfExtraButtons - extraUpgradeButtons.Length, 0 );
                this.extraUpgradeButtons[index].upgradeLevels = upgradeLevels[index + startIndex];

                // The shrunk batch gets the max-increase label, and full batches show "+N".
                if ( index + startIndex == priceDependentUpgradeIndex ) {
                    extraUpgradeButtons[index].UpdateButtonText2( string.Format(Language.Get("ui_textformat_maxincrease", "Game"), extraUpgradeButtons[index].upgradeLevels) );
                } else {
                    extraUpgradeButtons[index].UpdateButtonText2( "+" + extraUpgradeButtons[index].upgradeLevels );
                }

                BigNumber cost = upgradeLevelCost[index + startIndex];
                this.extraUpgradeButtons[index].UpdateGoldText( cost );
                this.extraUpgradeButtons[index].gameObject.SetActive( true );
            } else {
                this.extraUpgradeButtons[index].gameObject.SetActive( false );
            }
        }
    }

    public void UpdateTalentButton( PowerUp powerUp ) {
        if ( powerUp == null ) {
            return;
        }

        // Once the talent requirement is met, the talent button replaces the upgrade button in the
        // same row.
        if ( powerUp.IsTalentRequirementMet ) {
            this.upgradeButton.gameObject.SetActive( false );
            this.talentButton.gameObject.SetActive( true );
        } else {
            this.upgradeButton.gameObject.SetActive( true );
            this.talentButton.gameObject.SetActive( false );
        }

    }

    #endregion

    #region Event Handlers

    private void ListItemClickHandler( tk2dUIItem uiItem ) {
        UIManager.Instance.ShowPowerUpDetailsPopUp( this.ownerPowerUp );
    }

    public void UpgradeButtonClickHandler( tk2dUIItem uiItem ) {
        if( ownerPowerUp != null ) {
            // The count of levels comes from the clicked component's upgradeLevels, so each extra
            // button buys its own batch.
            UpgradeSystem.UpgradePowerUp( ownerPowerUp, uiItem.GetComponent<UpgradeButton>().upgradeLevels );
            UpdatePowerUpStatInfo();
            alertIcon.SetActive( false );
        }
    }

    /// <summary>
    /// Gold and creature level feed the affordability and unlock checks, so both re-run
    /// UpdateUpgradeButton.
    /// </summary>
    public void PlayerGoldUpdatedHandler() {
        UpdateUpgradeButton( ownerPowerUp );
    }

    private void CreatureLevelUpgradedHandler() {
        UpdateUpgradeButton( ownerPowerUp );
    }

    private float GetLayoutHeight() {
        return uiLayout.GetBoundsHeight();
    }

    /// <summary>
    /// Keeps the layout's top edge fixed and moves its bottom to top minus height.
    /// </summary>
    private void SetLayoutHeight( float height ) {
        uiLayout.SetBoundsBottom( uiLayout.GetBoundsTop() - height );
    }

    private void TalentButtonClickHandler( tk2dUIItem obj ) {
        UIManager.Instance.ShowPowerUpDetailsPopUp( this.ownerPowerUp );
    }

    private void UpgradeButtonLongPressHandler( tk2dUIItem uiItem ) {
        // The enabled check keeps a locked or unaffordable button from opening the extra buttons.
        if ( uiItem.GetComponent<SpriteButton>().IsEnabled ) {
            // Ends the press on the button before the extra buttons open.
            uiItem.Exit();
            uiItem.Release();

            ShowExtraUpgradeButtons();
        }

    }

    private void UpgradeButtonDoubleClickHandler( tk2dUIItem uiItem ) {
        if ( uiItem.GetComponent<SpriteButton>().IsEnabled ) {
            ShowExtraUpgradeButtons();
        }
    }

    /// <summary>
    /// Contents are computed before the container is shown. Each call also restarts the timeout
    /// that Update checks.
    /// </summary>
    private void ShowExtraUpgradeButtons() {
        UpdateExtraUpgradeButtons( ownerPowerUp );
        this.extraUpgradeButtonsContainer.SetActive( true );
        previousUpgradeButtonClickTime = Time.time;
    }

    public void SetActive(bool active) {
        Init();

        // isActive must be set before UpdateSkillIcon, which reads it to pick the grayscale
        // variant.
        isActive = active;
        
        if ( ownerPowerUp.SelectedTalentIndex == -1 ) {
            UpdateSkillIcon( ownerPowerUp.IconSprite );
        } else {
            UpdateSkillIcon( ownerPowerUp.SelectedTalentData.iconSprite );
        }
        
        backgroundToggleSprite.IsEnabled = active;
        frameToggleSprite.IsEnabled = active;
    }
    #endregion

}
