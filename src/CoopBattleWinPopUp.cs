/// <summary>
/// Battle-win pop-up: a row per helper of the battle just won, each with its thank button
/// (CoopHelperListItem); closing it leaves coop mode (CoopGameManager).
/// </summary>
public class CoopBattleWinPopUp : PopUp {
    public CoopHelperListItem[] helperListItems;

    protected override void PrepareBeforeShowPopUp() {
        base.PrepareBeforeShowPopUp();

        // Rows beyond the helper count are hidden, so helpers from an earlier battle don't remain.
        CoopManager.BattleResult result = MonoSingleton<CoopManager>.Instance.LastBattleResult;
        for (int i = 0; i < this.helperListItems.Length; i++) {
            bool hasHelper = result != null && result.helpers.HasIndex(i);
            this.helperListItems[i].gameObject.SetActiveWithCheck(hasHelper);
            if (hasHelper) {
                this.helperListItems[i].Init(result.helpers[i], result.thankToken);
            }
        }
    }
}
