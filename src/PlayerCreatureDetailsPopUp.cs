/*
 * Fills a pop-up with one creature slot's portrait, texts and final stats, and lays out its
 * evolution row from the slot's selected evolutions. SetCreatureSlot must be called before
 * ShowPopUp, because the base ShowPopUp calls PrepareBeforeShowPopUp, which reads the stored slot
 * throughout. Each evolution item reports clicks through its OnItemClicked event, wired once in
 * Init. A click fills a side panel with that evolution's thumbnail, name, stat bonuses and gild
 * level, and DOTween slides the panel into view. Every showing moves the panel back to its closed
 * height and hides its gild badge.
 */
using Evmevan;
using DG.Tweening;
using UnityEngine;

public class PlayerCreatureDetailsPopUp : PopUp {
    /// <summary>
    /// Local Y heights of the evolution details panel: PrepareBeforeShowPopUp snaps it to the
    /// closed height, and a click on an evolution item tweens it down to the open height.
    /// </summary>
    private const         float                                           SLIDEOUT_OPEN_Y  = -540f;
    private const         float                                           SLIDEOUT_CLOSE_Y = -300f;
    public                tk2dTextMesh                                    nameText;
    public                tk2dTextMesh                                    descriptionText;
    public                tk2dBaseSprite                                  iconSprite;
    public                tk2dTextMesh                                    familyText;
    public                tk2dTextMesh                                    levelText;
    public                tk2dTextMesh                                    damageText;
    public                tk2dTextMesh                                    critRateText;
    public                tk2dTextMesh                                    critDamageText;
    public                tk2dTextMesh                                    dodgeText;
    public                tk2dTextMesh                                    speedText;
    public                tk2dTextMesh                                    evolutionStageCountText;
    public                tk2dTextMesh                                    evolutionDamageBonusText;
    public                tk2dBaseSprite                                  baseEvolutionSprite;
    /// <summary>
    /// Slots for the evolution stages after the base form; the stage counter treats its length plus
    /// one as the total stage count.
    /// </summary>
    public                PlayerCreatureDetailsPopUpEvolutionItem[]       evolutionItems;
    public                tk2dSpriteData                                  inactiveEvolutionSprite;
    public Transform evolutionDetailsTransform;
    public                tk2dBaseSprite                                  evolutionDetailsSprite;
    public                tk2dTextMesh                                    evolutionDetailsNameText;
    public                tk2dTextMesh[]                                  evolutionDetailsStatsText;
    public tk2dTextMesh              evolutionDetailsGildLevelText;
    public GameObject evolutionDetailsGildObject;
    private PlayerCreatureSlot currentCreatureSlot;

    public void SetCreatureSlot(PlayerCreatureSlot slot) {
        currentCreatureSlot = slot;
    }

    public override bool Init() {
        // The base Init returns true only on its first call, so each item's click event gets this
        // handler once even if Init runs again.
        if (base.Init()) {
            for (int i = 0; i < evolutionItems.Length; i++) {
                evolutionItems[i].OnItemClicked += EvolutionItemClicked;
            }

            return true;
        }

        return false;
    }

    private void EvolutionItemClicked(EvolutionData evolutionData) {
        if (evolutionData != null) {
            // While DOTween still holds a tween on the panel, no second slide is started, so quick
            // repeated clicks don't stack moves; the contents below are refreshed either way.
            if (!DOTween.IsTweening(evolutionDetailsTransform, false)) {
                evolutionDetailsTransform.DOLocalMoveY(SLIDEOUT_OPEN_Y, 0.3f);
            }

            evolutionDetailsSprite.SetSprite(evolutionData.creatureData.upgradeThumbnail);
            evolutionDetailsNameText.SetText(evolutionData.CreatureName);
            // There is one text row per stat bonus, and rows beyond the bonus count are hidden, so
            // with two bonuses and three rows the third row is turned off.
            for (int i = 0; i < evolutionDetailsStatsText.Length; i++) {
                if (evolutionData.statBonus.Length > i) {
                    evolutionDetailsStatsText[i].gameObject.SetActive(true);
                    evolutionDetailsStatsText[i].SetText(evolutionData.statBonus[i].GetDescription());
                } else {
                    evolutionDetailsStatsText[i].gameObject.SetActive(false);
                }
            }

            // The gild badge appears only for a gild level above zero; at zero it is hidden so a
            // badge from a previously clicked evolution doesn't remain.
            int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData.creatureData.shortKey).gildLevel;
            if (gildLevel > 0) {
                evolutionDetailsGildObject.SetActiveWithCheck(true);
                evolutionDetailsGildLevelText.SetText(gildLevel.ToString());
            } else {
                evolutionDetailsGildObject.SetActiveWithCheck(false);
            }
        }
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        iconSprite.SetSprite(currentCreatureSlot.CreatureThumbnailSprite);
        nameText.SetText(currentCreatureSlot.CreatureName);
        descriptionText.SetText(currentCreatureSlot.CreatureDescription);
        familyText.SetText(currentCreatureSlot.CreatureFamilyNameColored);
        // The localized format receives the level followed by two tk2d color codes, the highlight
        // color and white.
        levelText.SetText(string.Format(Language.Get("ui_textformat_level_colored"), currentCreatureSlot.Level, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));
        damageText.SetText(string.Format(Language.Get("ui_textformat_damage_colored"), currentCreatureSlot.FinalDamage.ToGameDisplayString(), MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor2.ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode()));

        // Percent stats share this format, so a critical chance of 5 shows as "5%"; the critical
        // multiplier gets an "x" prefix instead, and speed is rounded to a whole number, with 12.6
        // showing as "13".
        string statPercentFormat = "{0}%";
        critRateText.SetText(string.Format(statPercentFormat, currentCreatureSlot.FinalCriticalChance));
        critDamageText.SetText(string.Format("x{0}", currentCreatureSlot.FinalCriticalDamageMultiplier));
        dodgeText.SetText(string.Format(statPercentFormat, currentCreatureSlot.FinalDodgeChance));
        speedText.SetText(Mathf.RoundToInt(currentCreatureSlot.FinalSpeed).ToString());

        baseEvolutionSprite.SetSprite(currentCreatureSlot.BaseSetting.creatureData.upgradeThumbnail);

        EvolutionData[] evolutionData = currentCreatureSlot.GetSelectedEvolutionData();
        for (int i = 0; i < evolutionItems.Length; i++) {
            // Slots with a selected evolution show its thumbnail and gild level and carry its data
            // for clicks; the rest show the family's unknown sprite and hold null data, which the
            // item's click handler ignores.
            if (evolutionData.HasIndex(i)) {
                evolutionItems[i].sprite.SetSprite(evolutionData[i].creatureData.upgradeThumbnail);
                evolutionItems[i].SetEvolutionData(evolutionData[i]);

                int gildLevel = MonoSingleton<EvolutionManager>.Instance.GetEvolutionCreatureInfo(evolutionData[i].creatureData.shortKey).gildLevel;
                if (gildLevel > 0) {
                    evolutionItems[i].gildLevelObject.SetActiveWithCheck(true);
                    evolutionItems[i].gildLevelText.SetText(gildLevel.ToString());
                } else {
                    evolutionItems[i].gildLevelObject.SetActiveWithCheck(false);
                }
            } else {
                evolutionItems[i].sprite.SetSprite(MonoSingleton<SpriteSettingManager>.Instance.GetUnknownCrabSprite(currentCreatureSlot.CreatureFamily));
                evolutionItems[i].SetEvolutionData(null);
                evolutionItems[i].gildLevelObject.SetActiveWithCheck(false);
            }
        }

        // The base form counts as a stage on both sides, so two selected evolutions with three
        // item slots read "3/4".
        evolutionStageCountText.SetText(string.Format("{0}/{1}", evolutionData.Length + 1, evolutionItems.Length + 1));
        evolutionDamageBonusText.SetText(string.Format(statPercentFormat, currentCreatureSlot.DamageIncrease));

        // Snaps the details panel to its closed height with no tween and hides its gild badge, so
        // each showing starts with the panel shut.
        evolutionDetailsTransform.SetLocalPositionY(SLIDEOUT_CLOSE_Y);
        evolutionDetailsGildObject.SetActiveWithCheck(false);
    }

    /// <summary>
    /// Picks one of three localized family formats by family and fills it with that family's color
    /// code and white; any other family yields an empty string.
    /// </summary>
    private string GetCreatureFamilyText(Creature.Family family) {
        switch (family) {
            case Creature.Family.Krill:
                return string.Format(Language.Get("ui_textformat_family1_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
            case Creature.Family.Crab:
                return string.Format(Language.Get("ui_textformat_family2_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
            case Creature.Family.Lobster:
                return string.Format(Language.Get("ui_textformat_family3_colored"), MonoSingleton<ColorSettingManager>.Instance.GetUiTextCrabFamilyColor(family).ToTk2dTextColorCode(), Color.white.ToTk2dTextColorCode());
        }

        return string.Empty;
    }
}
