/*
 * A bingo cell for the monthly upgrade skill. It reads the skill's upgrade level, chooses the
 * inactive, active or second active state, and shows the level with a short punch animation.
 * UpdateUI switches the state, then updates the level text, then the popup text.
 */
using DG.Tweening;
using UnityEngine;

public class UpgradeBingoItemUI : BingoItemUI 
{
    public tk2dTextMesh levelText;

    //Upgrade bonus icon
    public tk2dSpriteData alternateActiveIcon;

    public ParticleSystem appearEffect;

    //Override MonthlySkill at a lower level
    protected override MonthlySkillManager.MonthlySkill GetMonthlySkill()
    {
        return GetMonthlyUpgradeSkill();
    }

    private MonthlySkillManager.MonthlyUpgradeSkill GetMonthlyUpgradeSkill()
    {
        return MonoSingleton<MonthlySkillManager>.Instance.FinalSkill;
    }


    //Update UI
    public void UpdateLevelText()
    {
        //Stop any animation if any
        levelText.transform.DOKill();

        //Update UI
        levelText.gameObject.SetActiveWithCheck(GetMonthlyUpgradeSkill().UpgradeLevel > 0);


        //Animate the text
        levelText.transform.DOPunchScale(new Vector2(0.1f, 0.5f), 0.2f);
        activeIcon.transform.DOPunchScale(new Vector2(0.2f, 0.2f), 0.15f, 10);

        levelText.SetText(GetMonthlyUpgradeSkill().UpgradeLevel.ToString());
    }


    public override void UpdateUI()
    {
        // Level 0 or below gives INACTIVE, 1 gives ACTIVE, and 2 or more gives ACTIVE2.
        if (GetMonthlyUpgradeSkill().UpgradeLevel < 2)
        {
            uiState = GetMonthlyUpgradeSkill().UpgradeLevel > 0 ? BingoState.ACTIVE : BingoState.INACTIVE;
        }
        else
        {
            uiState = BingoState.ACTIVE2;
        }

        SwitchBingoUi(uiState);

        UpdateLevelText();

        // Update popup info
        UpdatePopupText(GetMonthlySkill());
    }

    public override void SwitchBingoUi(BingoState state)
    {
        if (state == BingoState.ACTIVE) {
            // In ACTIVE the active icon is given the skill's InactiveIcon sprite; ACTIVE2 leaves
            // that icon's sprite unchanged.
            activeIcon.SetSprite(GetMonthlySkill().InactiveIcon);

            ToggleActiveUi(true);
            ToggleInactiveUi(false);
            miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.ACTIVE;
        }
        else if (state == BingoState.INACTIVE) {
            miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.INACTIVE;

            ToggleActiveUi(false);
            ToggleInactiveUi(true);
            // isBingoActive is false for INACTIVE and true for ACTIVE2, while ACTIVE leaves it as
            // it was.
            miniPopupButton.isBingoActive = false;
        }
        else if(state == BingoState.ACTIVE2) {
            miniPopupButton.bingoRuneState = MiniPopupButton.BingoRuneState.ACTIVE;

            ToggleActiveUi(true);
            ToggleInactiveUi(false);
            miniPopupButton.isBingoActive = true;
        }
    }
}
