/*
 * Shows the coop battle start pop-up. Before each show it fills the helper name labels from the
 * coop helper list, and a tap on the trigger item hides it.
 */
using UnityEngine.UI;

public class CoopBattleStartPopUp : PopUp {
    public tk2dUIItem triggerUiItem;

    public Text[] helperNameText;

    public override bool Init() {
        if (base.Init()) {
            this.triggerUiItem.OnClick += this.TriggerUiItemClickHandler;
            return true;
        }

        return false;
    }

    void TriggerUiItemClickHandler() {
        HidePopUp(true);
    }

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        for (int i = 0; i < this.helperNameText.Length; i++) {
            // Labels with no matching helper are cleared so names from an earlier show don't
            // remain.
            if (MonoSingleton<CoopManager>.Instance.CoopHelpersList.HasIndex(i)) {
                this.helperNameText[i].text = MonoSingleton<CoopManager>.Instance.CoopHelpersList[i].PlayerName;
            } else {
                this.helperNameText[i].text = string.Empty;
            }
        }
    }
}
