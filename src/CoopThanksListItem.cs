/*
 * Displays one helper's name, rank in the highlight color and assembled creature; unlike the
 * helper row it has no thank button, so UpdateItem only fills in the display.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopThanksListItem : MonoBehaviour {
    // object reference
    public tk2dUILayout uiLayout;
    public tk2dBaseSprite backgroundSprite;
    public Text nameText;
    public tk2dTextMesh rankText;
    public CustomCreatureUI customCreatureUI;

    public void UpdateItem(CoopManager.CoopHelper coopHelper) {
        nameText.text = coopHelper.PlayerName;
        rankText.SetLanguageFormatText("ui_textformat_rank_colored", GameMessageCategory.Game, coopHelper.Rank, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);
        customCreatureUI.AssembleCustomCreatureUI(coopHelper.CustomCreatureData);
    }
}
