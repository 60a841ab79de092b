/*
 * Shows one co-op helper's name, colored rank and assembled creature, and lets the player send
 * thanks. Init fills the row and re-enables the button and love icon; the click handler disables
 * them, swaps the label and passes the stored helper and token to CoopManager.SendThanks.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoopHelperListItem : MonoBehaviour {
    // object reference
    public Text nameText;
    public tk2dTextMesh rankText;
    public CustomCreatureUI customCreatureUI;
    public SpriteButton thankButton;
    public tk2dTextMesh thankButtonText;
    public ToggleIconSprite loveIcon;

    // variables
    private CoopManager.CoopHelper assignedCoopHelper;
    private int thankToken;

    private void Start() {
        thankButton.OnClick += ThankButtonClickHandler;

    }

    private void ThankButtonClickHandler() {
        // The button and icon stay disabled until the next Init re-enables them.
        thankButton.IsEnabled = false;
        loveIcon.IsEnabled = false;
        thankButtonText.SetLanguageText("ui_popup_coopbattlewin_buttontext_thanked", GameMessageCategory.Game);

        MonoSingleton<CoopManager>.Instance.SendThanks(assignedCoopHelper, thankToken);
    }

    /// <summary>
    /// The row can be reused: Init overwrites the stored helper and token and puts the row back in
    /// its unthanked state.
    /// </summary>
    public void Init(CoopManager.CoopHelper coopHelper, int thankToken) {
        assignedCoopHelper = coopHelper;
        this.thankToken = thankToken;

        nameText.text = coopHelper.PlayerName;
        rankText.SetLanguageFormatText("ui_textformat_rank_colored", GameMessageCategory.Game, coopHelper.Rank, MonoSingleton<ColorSettingManager>.Instance.uiStatHighlightColor, Color.white);
        customCreatureUI.AssembleCustomCreatureUI(coopHelper.CustomCreatureData);

        loveIcon.IsEnabled = true;
        thankButton.IsEnabled = true;
        thankButtonText.SetLanguageText("ui_popup_coopbattlewin_buttontext_thank", GameMessageCategory.Game);
    }
}
