/*
 * Closing this popup runs the base close handling, then restarts the game.
 */
using UnityEngine;

public class RestartPopUp : PopUp {

	protected override void CloseButtonClickHandler() {

		base.CloseButtonClickHandler();

		MonoSingleton<GameManager>.Instance.RestartGame();
	}
}
