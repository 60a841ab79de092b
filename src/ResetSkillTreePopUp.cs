/*
 * Confirms a skill tree reset paid in gems. Before showing, it prices the reset from the points
 * spent, or at zero while a free reset is held, and displays the cost and the point count. On yes
 * it charges the gems, resets skills and tree, then uses up the free reset or logs the spend. If
 * gems are short, it shows a shortage popup instead.
 */
using UnityEngine;

using DG.Tweening;

public class ResetSkillTreePopUp : OptionPopUp {

	public tk2dTextMesh descriptionText;

	public BuyButton resetButton;

	protected override void PrepareBeforeShowPopUp() {

		base.PrepareBeforeShowPopUp();

		int resetSkillTreeCost = FormulaCalculations.CalculateResetSkillTreeCost(MonoSingleton<SkillManager>.Instance.SkillPointsSpent);

		if (MonoSingleton<SkillManager>.Instance.HasFreeReset) {
			resetSkillTreeCost = 0;
		}

		this.resetButton.UpdateCostText(resetSkillTreeCost);

		this.descriptionText.SetText(string.Format(Evmevan.Language.Get("ui_popup_resetskilltree_description", "Game"), MonoSingleton<SkillManager>.Instance.SkillPointsSpent), true);
	}

	protected override void YesButtonClickHandler() {

		base.YesButtonClickHandler();

		// Example: 12 points spent give a cost of 60 gems here.
		int resetSkillTreeCost = MonoSingleton<SkillManager>.Instance.SkillPointsSpent * 5;

		if (MonoSingleton<SkillManager>.Instance.HasFreeReset) {
			resetSkillTreeCost = 0;
		}

		int skillPointsSpent = MonoSingleton<SkillManager>.Instance.SkillPointsSpent;

		if (PlayerSystem.Instance.Gems >= resetSkillTreeCost) {

			PlayerSystem.Instance.AddGems(-resetSkillTreeCost);
			PlayerSystem.Instance.AddDisplayedGems(-resetSkillTreeCost);

			MonoSingleton<SkillManager>.Instance.ResetAllSkills();
			MonoSingleton<SkillTreeManager>.Instance.ResetTree(skillPointsSpent);

			// A free reset costs 0 and is consumed here, so only paid resets reach the analytics
			// event.
			if (MonoSingleton<SkillManager>.Instance.HasFreeReset) {
				MonoSingleton<SkillManager>.Instance.RemoveFreeReset();
			}
			else {
				AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Pearl", resetSkillTreeCost, "ResetSkillTree", "ResetSkillTree");
			}

			this.HidePopUp();

		}
		else {

			MonoSingleton<SkillTreeManager>.Instance.ShowNotEnoughGemPopUp(resetSkillTreeCost);

			// The popup stays open in this branch, and yes is enabled so the player can try again.
			this.yesButton.IsEnabled = true;
		}

	}
}
