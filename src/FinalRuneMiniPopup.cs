/*
 * Mini popup variant whose requirement text is visible only while the rune state is INACTIVE.
 */
using UnityEngine;

public class FinalRuneMiniPopup : MiniPopup
{
	public tk2dTextMesh requirementText;

	public override void SetColorBasedOnConfig(MiniPopupConfig.ColorConfig config)
	{
		base.SetColorBasedOnConfig(config);
	}

	public override void UpdateUIBasedOnState(MiniPopupButton.BingoRuneState state)
	{
		requirementText.gameObject.SetActive(state == MiniPopupButton.BingoRuneState.INACTIVE);
	}
}
