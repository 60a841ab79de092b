/*
 * Shows one player creature slot as a list row: name, level, damage and stat texts, the thumbnail,
 * and an evolve button that slides out a panel of evolution choices. AssignCreatureSlot binds the
 * row to a slot and subscribes to its events. Stat recalculations only set dirty flags, which
 * LateUpdate applies once per frame. Creature changes redraw at once and play an evolve effect
 * that may grant relics. Picking an evolution choice calls the creature system's Evolve with the
 * choice's index and then hides the panel. A locked slot greys out the row.
 */
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class PlayerCreatureUpgradeListItem : MonoBehaviour {
	/// <summary>
	/// Channel values are divided by 256, so 12/256 ≈ 0.047.
	/// </summary>
	private static Color STAT_FRAME_ACTIVE_COLOR = new Color(12f / 256, 41f / 256, 85f / 256);
	private static Color STAT_FRAME_INACTIVE_COLOR = new Color(48f / 256, 48f / 256, 48f / 256);
	/// <summary>
	/// Left non-const because Start overwrites it. Being static, it is shared by every row, and
	/// each row's Start writes it again.
	/// </summary>
	private static float EVOLVE_PANEL_HIDDEN = 0;
    private const float EVOLVE_PANEL_VISIBLE = 172f;
    private const float EVOLVE_PANEL_TWEEN_DURATION = 0.3f;

    public PlayerCreatureUpgradeList parentList;

    public tk2dUIItem listItem;
    public ToggleSprite backgroundToggleSprite;
    public ToggleSprite frameToggleSprite;

    public tk2dTextMesh nameText;
    public tk2dTextMesh levelText;
    public tk2dTextMesh damageText;
    public tk2dTextMesh critRateText;
    public tk2dTextMesh critDamageText;
    public tk2dTextMesh dodgeText;
    public tk2dTextMesh speedText;

    public tk2dSprite creatureThumbnailSprite;
    public EvolveButton evolveButton;
    public GameObject evolutionMaxedPanel;
    public GameObject evolvePanel;
    public tk2dUILayout evolvePanelUiLayout;
    public tk2dUILayout uiLayout;
    public PlayerCreatureEvolutionChoiceItem[] evolutionChoices;

    public tk2dBaseSprite[] statFrames;
    public Transform upgradeEffectPosition;
    #region Runtime Data
    private PlayerCreatureSlot ownerSlot;
    private bool isActive = true;
    private bool isEvolvePanelOpen;

    /// <summary>
    /// Dirty flags set by slot event handlers and cleared by the matching Update method, so several
    /// recalculations in one frame cause a single redraw.
    /// </summary>
    private bool isCreatureStatInfoRequireUpdate;
    private bool isCreatureDisplayInfoRequireUpdate;
    private bool isButtonsRequireUpdate;
    #endregion

    private void Awake() {
        listItem.OnClickUIItem += ListItemClickHandler;
        evolveButton.OnClick += ShowEvolvePanel;
        for (int i = 0; i < evolutionChoices.Length; i++) {
            evolutionChoices[i].uiItem.OnClickUIItem += EvolutionChoiceButtonClickHandler;
        }
    }

    /// <summary>
    /// Splits the evolve panel width evenly among the choices after the gold frame (30), background
    /// edge (10) and the 10-unit gaps between them are removed. Example: a panel 400 wide with 3
    /// choices gives (400 − 30 − 10 − 2·10) / 3 ≈ 113.3 each. Choice 1 then starts at panelLeft +
    /// 30 + 10 + 113.3.
    /// </summary>
    private void Start() {
        // set up evovle panel evolution choices
        float evolutionChoicesPanelWidth = evolvePanelUiLayout.GetBoundsWidth();
		float evolutionChoicesPanelLeft = evolvePanelUiLayout.GetBoundsLeft();
        float halfGap = 10;
        float goldFrameWidth = 30;
        float evolutionChoiceItemBgImageWidth = 10;
        for (int i = 0; i < evolutionChoices.Length; i++) {
            float width = (evolutionChoicesPanelWidth - goldFrameWidth - evolutionChoiceItemBgImageWidth - ((evolutionChoices.Length - 1) * halfGap)) / evolutionChoices.Length;
            float left = evolutionChoicesPanelLeft + goldFrameWidth + (i * halfGap) + (i * width);
            float right = left + width;
            evolutionChoices[i].uiLayout.SetBoundsLeft(left);
            evolutionChoices[i].uiLayout.SetBoundsRight(right);
        }

		// The hidden position is 60 units past the row's right edge, so the panel starts off to
		// the right of the row.
		EVOLVE_PANEL_HIDDEN = uiLayout.GetBoundsRight() + 60f;
		evolvePanel.transform.SetPositionX(EVOLVE_PANEL_HIDDEN);
    }

    #region Update Text and Button Graphics
    private void LateUpdate() {
        if (isCreatureStatInfoRequireUpdate) {
            UpdateCreatureStatInfo();
        }
        if (isCreatureDisplayInfoRequireUpdate) {
            UpdateCreatureDisplayInfo();
        }
        if (isButtonsRequireUpdate) {
            UpdateButtons();
        }
    }

    /// <summary>
    /// The slot must not be null, because it is dereferenced right away. Handlers are removed from
    /// the previous slot first, so a reused row stops reacting to a slot it no longer shows. The
    /// three updates run at once so the row is correct before the next LateUpdate.
    /// </summary>
    public void AssignCreatureSlot(PlayerCreatureSlot slot) {
        if (ownerSlot != null) {
            ownerSlot.OnStatsRecalculated -= OwnerSlotStatsRecalculatedHandler;
            ownerSlot.OnUnlocked -= OwnerSlotUnlocked;
            ownerSlot.OnCreatureChanged -= OwnerSlotCreatureChangedHandler;
        }
        ownerSlot = slot;
        ownerSlot.OnStatsRecalculated += OwnerSlotStatsRecalculatedHandler;
        ownerSlot.OnUnlocked += OwnerSlotUnlocked;
        ownerSlot.OnCreatureChanged += OwnerSlotCreatureChangedHandler;

        UpdateCreatureStatInfo();
        UpdateCreatureDisplayInfo();
        UpdateButtons();
    }

    public void ToggleEvolvePanel() {
        if (!isEvolvePanelOpen) {
            ShowEvolvePanel();
        } else {
            HideEvolvePanel();
        }
    }

    /// <summary>
    /// DOComplete jumps any running hide tween to its end so two tweens never drive the panel. The
    /// choices stay disabled until the slide-in completes, so a tap during the animation cannot
    /// trigger an evolve.
    /// </summary>
    public void ShowEvolvePanel() {
        UpdateCreatureEvolutionData(ownerSlot);
		evolvePanel.transform.DOComplete(false);
		for (int i = 0; i < evolutionChoices.Length; i++) {
            evolutionChoices[i].uiItem.enabled = false;
        }
		evolvePanel.SetActive (true);
		evolvePanel.transform.DOLocalMoveX (EVOLVE_PANEL_VISIBLE, EVOLVE_PANEL_TWEEN_DURATION).SetEase(Ease.InOutQuad).SetId(evolvePanel.transform).
		  	OnComplete (() => {
                for (int i = 0; i < evolutionChoices.Length; i++) {
                    evolutionChoices[i].uiItem.enabled = true;
                }
			});
        isEvolvePanelOpen = true;
        AudioManager.Instance.PlaySoundEffect(Audio.MENU_SLIDE);
    }

    /// <summary>
    /// The panel is deactivated only in the tween's completion callback, so it stays visible while
    /// sliding out.
    /// </summary>
    public void HideEvolvePanel() {
		evolvePanel.transform.DOComplete(false);
        for (int i = 0; i < evolutionChoices.Length; i++) {
            evolutionChoices[i].uiItem.enabled = false;
        }

        evolvePanel.transform.DOMoveX(EVOLVE_PANEL_HIDDEN, EVOLVE_PANEL_TWEEN_DURATION).SetEase(Ease.InOutQuad).SetId(evolvePanel.transform)
            .OnComplete(() => evolvePanel.SetActive(false));
        isEvolvePanelOpen = false;
        AudioManager.Instance.PlaySoundEffect(Audio.MENU_SLIDE);
    }

    private void OwnerSlotStatsRecalculatedHandler(CreatureSlot slot) {
        isCreatureStatInfoRequireUpdate = true;
        isButtonsRequireUpdate = true;
    }

    /// <summary>
    /// Called when the slot's creature changes. This redraws immediately with the evolve effect
    /// instead of waiting for LateUpdate.
    /// </summary>
    private void OwnerSlotCreatureChangedHandler(CreatureSlot slot) {
        UpdateCreatureDisplayInfo(true);
    }
	
	private void OwnerSlotUnlocked(CreatureSlot slot) {
		SetActive(true);
	}

    public void UpdateCreatureStatInfo() {
        UpdateLevelText((int)ownerSlot.Level);
        UpdateDamageText(ownerSlot.FinalDamage);
        UpdateStatsText(ownerSlot);
        isCreatureStatInfoRequireUpdate = false;
    }

    /// <summary>
    /// The format puts the coloured family name, then the UI name colour code, then " : " and the
    /// creature name, then a white code. The indices are 0, 2, 1, 3 because the arguments are not
    /// listed in display order.
    /// </summary>
    public void UpdateCreatureDisplayInfo(bool showEvolveEffect = false) {
        var name = string.Format("{0}{2} : {1}{3}", 
            ownerSlot.CreatureFamilyNameColored, 
            ownerSlot.CreatureName, 
            MonoSingleton<ColorSettingManager>.Instance.uiNameColor.ToTk2dTextColorCode(),
            Color.white.ToTk2dTextColorCode());
        UpdateNameText(name);

        if (showEvolveEffect) {
			// Krill, Crab and Lobster map to Evolve_A, B and C. Any other family keeps the
			// Evolve_A default.
			EffectsManager.Effects effect = EffectsManager.Effects.Evolve_A;
			switch (ownerSlot.CreatureFamily) {
			case Creature.Family.Krill:
				effect = EffectsManager.Effects.Evolve_A;
				break;
			case Creature.Family.Crab:
				effect = EffectsManager.Effects.Evolve_B;
				break;
			case Creature.Family.Lobster:
				effect = EffectsManager.Effects.Evolve_C;
				break;
			}
            // When the effect is destroyed, the thumbnail switches to the new creature sprite and
            // scales in from 4× to its normal size over 0.2 s.
            var evolveEffect = MonoSingleton<EffectsManager>.Instance.PlayEffect(effect, onDestroy: () =>
            {
                creatureThumbnailSprite.transform.DOScale(4f, .2f).From();
                UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
            }, onBurst: () => {  
                    // Relics are granted only when the tier just reached requires at least the
                    // bonus-relic level. Example: 5 artifacts and an increase of 2 give 1 +
                    // ceil(2.5)·2 = 7 relics.
                    if (ownerSlot.CurrentEvolutionTierData.levelRequirement >= CreatureSettings.Instance.playerCreatureBonusRelicLevel) {
                        var relicCount = 1 + Mathf.CeilToInt(MonoSingleton<ArtifactManager>.Instance.ArtifactsCount * 0.5f) * MonoSingleton<GlobalStatSystem>.Instance.EvolveRelicIncrease;
                        // The full amount is added to the player at once. The displayed count
                        // rises one per particle as each reaches the relic icon in
                        // ParticleTargetReached.
                        PlayerSystem.Instance.AddRelics(relicCount);
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedRelicsCollected, relicCount);
                        var relicObj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("RelicEffect").RequestObject();
                        var relic = relicObj.GetComponent<RelicParticle>();
                        relic.amount = 1;
                        relic.transform.position = new Vector3(0, 450, 0);
                        relic.transform.SetPositionZ(-2);
                        relic.explosionParticle.OnTargetReached += ParticleTargetReached;
                        relic.transform.localScale = Vector3.one * 2;
                        var glowEffectObj =  MonoSingleton<ObjectPoolManager>.Instance.GetPool("SpinningGlowEffect").RequestObject();
                        relic.attachedEffect = glowEffectObj.GetComponent<AttachedEffect>();
                        relic.attachedEffect.AttachTo(relic.transform);
                        glowEffectObj.transform.localPosition = new Vector3(0, 0, 0.0001f);
                        glowEffectObj.transform.localScale = Vector3.zero;
                        glowEffectObj.SetActiveWithCheck(true);
                        // The glow grows to full size over 0.2 s from time 0. The callback sends
                        // the first relic toward the relic icon. After a 0.7 s wait, the relic
                        // shrinks from 2× to 1× while the glow fades to zero over 0.5 s.
                        var sequence = DOTween.Sequence();
                        sequence.AppendCallback(()=>
                        {
                            relic.explosionParticle.SetTarget(MonoSingleton<CoinManager>.Instance.relicIcon);
                            
                        }).AppendInterval(0.7f).Append(relic.transform.DOScale(1f, 0.5f)).Join(glowEffectObj.transform.DOScale(0f, 0.5f)).Insert(0, glowEffectObj.transform.DOScale(1f, 0.2f));
                        float tarvelInterval = 0.2f;
                        // Each extra relic is launched 0.2 s after the one before it (relic i at
                        // i·0.2 s) and starts shrinking at 0.7 s, like the first. Only the first
                        // relic gets a glow.
                        for (int i = 1; i < relicCount; i++) {
                            var relicEffectObj = MonoSingleton<ObjectPoolManager>.Instance.GetPool("RelicEffect").RequestObject();
                            var extraRelic = relicEffectObj.GetComponent<RelicParticle>();
                            extraRelic.amount = 1;
                            extraRelic.transform.position = new Vector3(0, 450, 0);
                            extraRelic.transform.SetPositionZ(-2);
                            extraRelic.explosionParticle.OnTargetReached += ParticleTargetReached;
                            extraRelic.transform.localScale = Vector3.one * 2;
                            sequence.InsertCallback(i * tarvelInterval, ()=>
                            {
                                extraRelic.explosionParticle.SetTarget(MonoSingleton<CoinManager>.Instance.relicIcon);
                            });
                            sequence.Insert(0.7f, extraRelic.transform.DOScale(1f, 0.5f));
                            relicEffectObj.SetActive(true);
                        }
                        relicObj.SetActive(true);
                        MonoSingleton<UIManager>.Instance.ShowPlayerRelicText();
                    }
                });
            (evolveEffect as EvolveEffect).SetSprite(creatureThumbnailSprite.GetCurrentSpriteData(),ownerSlot.CreatureThumbnailSprite);
        } else {
            UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
        }

        // A locked slot shows as inactive. SetActive does nothing when the state is unchanged.
        SetActive(!ownerSlot.IsLocked);
        isCreatureDisplayInfoRequireUpdate = false;
    }

    public void UpdateButtons() {
        UpdateEvolveButton(ownerSlot);
        isButtonsRequireUpdate = false;
    }

    public void UpdateNameText(string name) {
        nameText.SetText(name);
    }

    public void UpdateLevelText(int level) {
        levelText.SetText(level.ToString());
    }

    public void UpdateDamageText(BigNumber damage) {
        // The localized format receives the display damage, the highlight colour code and a white
        // code, in that order.
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored", "Game"), 
            damage.ToGameDisplayString(true), 
            MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(),
            Color.white.ToTk2dTextColorCode()));
    }

    public void UpdateStatsText(CreatureSlot slot) {
        var format = "{0}%";
        critRateText.SetText(string.Format(format, slot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", slot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(format, slot.FinalDodgeChance));
        speedText.SetText(Mathf.RoundToInt(slot.FinalSpeed).ToString());
    }

    /// <summary>
    /// Inactive rows load the sprite with the same name plus "_grayscale" from the same collection.
    /// That sprite must exist for every creature thumbnail.
    /// </summary>
    public void UpdateCreatureThumbnail(tk2dSpriteData spriteData) {
        if (isActive) {
            creatureThumbnailSprite.SetSprite(spriteData);
        } else {
            creatureThumbnailSprite.SetSprite(spriteData.Collection, spriteData.SpriteName + "_grayscale");
        }
    }

    /// <summary>
    /// When the requirement is unmet and no next tier exists, the creature is fully evolved. The
    /// button is then replaced by the maxed panel. The activeSelf check makes that swap happen only
    /// once.
    /// </summary>
    public void UpdateEvolveButton(PlayerCreatureSlot slot) {
        if (slot == null) {
            return;
        }
        if (slot.IsLocked) {
            evolveButton.IsEnabled = false;
            evolveButton.UpdateUnlockLevelText(slot.BaseSetting.unlockProgressRequirement);
        } else if (slot.IsNextEvolutionLevelRequirementMet) {
            evolveButton.IsEnabled = true;
        } else {
            evolveButton.IsEnabled = false;
            if (slot.NextEvolutionTierData != null) {
                evolveButton.UpdateEvolveLevelText(slot.NextEvolutionTierData.levelRequirement);
            } else if (!evolutionMaxedPanel.activeSelf) {
                evolutionMaxedPanel.SetActive(true);
                evolveButton.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateCreatureEvolutionData(PlayerCreatureSlot slot) {
        if (slot == null) {
            return;
        }
        // Choice i is filled from the next tier's choice i, so that tier's choice array must be at
        // least as long as evolutionChoices.
        for (int i = 0; i < evolutionChoices.Length; i++) {
            if (slot.NextEvolutionTierData != null) {
                evolutionChoices[i].UpdateEvolutionData(slot.NextEvolutionTierData.evolutionChoices[i]);
            }
        }
    }

    private void ListItemClickHandler(tk2dUIItem uiItem) {
        MonoSingleton<UIManager>.Instance.ShowPlayerCreatureDetailsPopUp(this.ownerSlot);
    }

    /// <summary>
    /// The clicked item is matched against the choice items to find its index. If nothing matches,
    /// -1 is passed to Evolve.
    /// </summary>
    private void EvolutionChoiceButtonClickHandler(tk2dUIItem uiItem) {
        if (ownerSlot.NextEvolutionTierData != null) {
            int choiceIndex = -1;
            for (int i = 0; i < evolutionChoices.Length; i++) {
                if (evolutionChoices[i].uiItem == uiItem) {
                    choiceIndex = i;
                    break;
                }
            }
            PlayerCreatureSystem.Instance.Evolve(ownerSlot, choiceIndex);

            HideEvolvePanel();
        }
    }

    /// <summary>
    /// Only a real change of state does anything. The thumbnail is reloaded so it switches between
    /// the normal and grayscale sprite, and the evolve button is refreshed.
    /// </summary>
    public void SetActive(bool active) {
        if (isActive != active) {
            isActive = active;
            UpdateCreatureThumbnail(ownerSlot.CreatureThumbnailSprite);
            UpdateEvolveButton(ownerSlot);
            backgroundToggleSprite.IsEnabled = active;
            frameToggleSprite.IsEnabled = active;

            if (active) {
                for (int i = 0; i < statFrames.Length; i++) {
                    statFrames[i].color = STAT_FRAME_ACTIVE_COLOR;
                }
            } else {
                for (int i = 0; i < statFrames.Length; i++) {
                    statFrames[i].color = STAT_FRAME_INACTIVE_COLOR;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Called when each relic reaches its target. The handler is removed first so a particle object
    /// reused later does not add relics again. Each arrival adds the particle's amount (1) to the
    /// displayed relics. The glow is detached and cleared only on the relic that carries one.
    /// </summary>
    void ParticleTargetReached(ExplosionParticle particle)
    {
        particle.OnTargetReached -= ParticleTargetReached;
        var relicParticle = particle.GetComponent<RelicParticle>();
        PlayerSystem.Instance.AddDisplayedRelics(relicParticle.amount);
        particle.gameObject.SetActive(false);
        if(relicParticle.attachedEffect != null)
        {	
            relicParticle.attachedEffect.Remove();
            relicParticle.attachedEffect = null;
        }
    }
    /// <summary>
    /// Plays the level-up effect at the upgrade effect anchor, with this row's transform passed as
    /// the parent argument.
    /// </summary>
    public void PlayUpgradeEffect()
    {
        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_LevelUp, upgradeEffectPosition.position, null, null, transform, false);
    }
}
