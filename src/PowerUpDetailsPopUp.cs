/*
 * Shows one power-up's icon, level, cooldown, duration and up to three talents, and lets the
 * player pick and learn a talent or pay 50 gems to reset it. Init builds the three talent items
 * once from a prefab and wires their clicks along with the apply and reset buttons. SetPowerUp
 * must come before ShowPopUp, since PrepareBeforeShowPopUp reads the stored power-up. A pick lives
 * only in selectedTalentItem until the apply button passes its array index to LearnTalent; after
 * that, the power-up's SelectedTalentIndex drives the view. UpdateSelectedTalentsDisplay
 * recomputes item states, buttons and the action label after every change.
 */
using System;
using Evmevan;
using GameAnalyticsSDK;
using UnityEngine;

public class PowerUpDetailsPopUp : PopUp {
    public                                                  tk2dBaseSprite iconSprite;
    public                                                  tk2dTextMesh   nameText;
    public                                                  tk2dTextMesh   descriptionText;
    public                                                  tk2dTextMesh   levelText;
    public                                                  tk2dTextMesh   cooldownText;
    public                                                  tk2dTextMesh   durationText;
    public                                                  tk2dTextMesh   actionBarLabel;
    public                                                  GameObject     talentItemPrefab;
    public                                                  Transform      talentItemContainer;
    public                                                  ConfirmBuyButton        resetTalentButton;
    public ToggleSpriteButton applyTalentButton;
    /// <summary>
    /// Item of the current pick; after each preparation it is the learned talent's item, or null
    /// when no talent is learned.
    /// </summary>
    private                                                 PowerUp        currentPowerUp;
    private                                                 PowerUpDetailsPopUpTalentItem[] talentItems;
    private PowerUpDetailsPopUpTalentItem selectedTalentItem;

    private const float TALENT_ITEM_GAP  = 165f;
    private const int   TALENT_ITEM_COUNT = 3;

    public override bool Init() {
        if (base.Init()) {
            // Emptying the container first means it holds only the three items made here; they are
            // stacked downward 165 units apart, at local y 0, -165 and -330.
            talentItemContainer.ClearChildren();

            talentItems = new PowerUpDetailsPopUpTalentItem[TALENT_ITEM_COUNT];
            for (int i = 0; i < TALENT_ITEM_COUNT; i++) {
                GameObject           go = Instantiate(talentItemPrefab);
                go.transform.SetParent(talentItemContainer);
                go.transform.localPosition = new Vector3(0, i * -TALENT_ITEM_GAP, 0);
                PowerUpDetailsPopUpTalentItem talentItem = go.GetComponent<PowerUpDetailsPopUpTalentItem>();
                talentItem.GetComponent<tk2dUIItem>().OnClickUIItem += TalentItemClickHandler;
                talentItems[i] = talentItem;
            }

            resetTalentButton.OnClickUIItem += ResetTalentButtonClickHandler;
            resetTalentButton.OnButtonModeChanged += ResetTalentButtonModeChangedHandler;

            applyTalentButton.OnClickUIItem += ApplyTalentButtonClickHandler;

            return true;
        }

        return false;
    }

    private void ApplyTalentButtonClickHandler(tk2dUIItem uiItem) {
        if (selectedTalentItem != null) {
            // The item's position in talentItems is the talent index, so the third item learns
            // talent 2; the returned talent name becomes part of the analytics event name.
            int i = Array.IndexOf(talentItems, selectedTalentItem);

            if (i >= 0) {
                string talent = currentPowerUp.LearnTalent(i);
                GameAnalytics.NewDesignEvent("Abilities:TalentLearned:" + talent);
                MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_LEARNED);
                UpdateSelectedTalentsDisplay();
            }
        }
    }

    private void TalentItemClickHandler(tk2dUIItem uiItem) {
        // Picks are accepted only once the talent requirement is met, and a pick only highlights
        // the item and enables apply; nothing is learned yet.
        if (currentPowerUp.IsTalentRequirementMet) {
            selectedTalentItem = uiItem.GetComponent<PowerUpDetailsPopUpTalentItem>();

            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_SELECT);
            UpdateSelectedTalentsDisplay();
        }
    }

    private void ResetTalentButtonClickHandler(tk2dUIItem obj) {
        // Both the displayed and the stored gem counts must reach 50, and both are reduced so they
        // stay in step; otherwise the not-enough-gems pop-up asks for 50.
        if (PlayerSystem.Instance.DisplayedGems >= 50 && (int)PlayerSystem.Instance.Gems >= 50) {
            PlayerSystem.Instance.AddGems(-50);
            PlayerSystem.Instance.AddDisplayedGems(-50);
            string talent = currentPowerUp.ResetTalent();
            GameAnalytics.NewDesignEvent("Abilities:TalentReset:" + talent);
            AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", 50, "ResetTalent", talent);
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.TALENT_RESET);
            // Rebuilds the whole pop-up, because after a reset no talent is learned and the apply
            // button must return. The rebuild disables the buttons of a delayed opening, so they
            // are enabled again at once.
            PrepareBeforeShowPopUp();
            EnableButtons();
        } else {
            MonoSingleton<UIManager>.Instance.ShowNotEnoughGemPopUp(50);
        }
    }

    /// <summary>
    /// Relabels the reset button by mode, with reset when enabled and confirm in the alternate
    /// mode; other modes keep the current text.
    /// </summary>
    private void ResetTalentButtonModeChangedHandler(ThreeModeSprite.Mode mode) {
        switch (mode) {
            case ThreeModeSprite.Mode.Enabled: {
                resetTalentButton.buttonText1.SetText(Language.Get("ui_text_reset"));
                break;
            }
            case ThreeModeSprite.Mode.AlternateEnabled: {
                resetTalentButton.buttonText1.SetText(Language.Get("ui_buttontext_confirm"));
                break;
            }
        }
    }

    public void SetPowerUp(PowerUp powerUp) {
        currentPowerUp = powerUp;
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        iconSprite.SetSprite(currentPowerUp.IconSprite);
        nameText.SetText(currentPowerUp.Name);
        descriptionText.SetText(currentPowerUp.GetFormattedShortDescription());
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), currentPowerUp.level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        cooldownText.SetText(string.Format(Language.Get("ui_textformat_cooldown"), currentPowerUp.ActualCooldown.ToString()));
        durationText.SetText(string.Format(Language.Get("ui_textformat_duration"), currentPowerUp.ActualDuration.ToString()));

        // The pick is rebuilt from the power-up on every preparation, so an unlearned pick from an
        // earlier showing is dropped while a learned talent comes back selected.
        selectedTalentItem = null;

        for (int i = 0; i < currentPowerUp.Talents.Length; i++) {
            // Only three talent items exist, so talents past the third are not shown.
            if (talentItems.Length > i) {
                PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];

                talentItem.UpdateNameText(currentPowerUp.Talents[i].Name);
                talentItem.UpdateDescriptionText(currentPowerUp.Talents[i].Description);
                talentItem.UpdateIconSprite(currentPowerUp.Talents[i].iconSprite);

                if (currentPowerUp.SelectedTalentIndex == i) {
                    selectedTalentItem = talentItem;
                }
            }
        }

        UpdateSelectedTalentsDisplay();
    }

    protected void UpdateSelectedTalentsDisplay() {
        for (int i = 0; i < currentPowerUp.Talents.Length; i++) {
            if (talentItems.Length > i) {
                PowerUpDetailsPopUpTalentItem talentItem = talentItems[i];
                // There are three cases. With a learned talent, only its item stays bright and
                // ringed, so with index 1 the items 0 and 2 are dimmed. With no learned talent and
                // the requirement unmet, every item is dimmed. With the requirement met, all items
                // are bright and only the current pick gets the ring.
                if (currentPowerUp.SelectedTalentIndex != -1) {
                    if (currentPowerUp.SelectedTalentIndex == i) {
                        talentItem.SetActive(true);
                        talentItem.SetSelected(true);
                    } else {
                        talentItem.SetActive(false);
                        talentItem.SetSelected(false);
                    }
                } else {
                    if (!currentPowerUp.IsTalentRequirementMet) {
                        talentItem.SetActive(false);
                        talentItem.SetSelected(false);
                    } else {
                        talentItem.SetActive(true);
                        if (selectedTalentItem == talentItem) {
                            talentItem.SetSelected(true);
                        } else {
                            talentItem.SetSelected(false);
                        }
                    }
                }
            }
        }

        // A learned talent shows the reset button in its enabled mode; otherwise apply is shown,
        // enabled only with a met requirement and a pick, and the label gives either the level
        // requirement or a prompt to choose.
        if (currentPowerUp.SelectedTalentIndex != -1) {
            resetTalentButton.gameObject.SetActive(true);
            applyTalentButton.gameObject.SetActive(false);
            resetTalentButton.ButtonMode = ThreeModeSprite.Mode.Enabled;
            actionBarLabel.SetText(Language.Get("ui_text_resettalent"));
        } else {
            resetTalentButton.gameObject.SetActive(false);
            applyTalentButton.gameObject.SetActive(true);

            if (!currentPowerUp.IsTalentRequirementMet) {
                applyTalentButton.IsEnabled = false;
                actionBarLabel.SetText(string.Format(Language.Get("ui_popup_powerup_textformat_talentrequirement"), currentPowerUp.TalentLevelRequirement));
            } else {
                actionBarLabel.SetText(Language.Get("ui_popup_powerup_text_choosetalent"));

                if (selectedTalentItem != null) {
                    applyTalentButton.IsEnabled = true;
                } else {
                    applyTalentButton.IsEnabled = false;
                }
            }
        }
    }
}
