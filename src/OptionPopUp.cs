/*
 * Runs a yes/no pop-up that stores one callback per answer and runs each one at most once.
 * ShowPopUp or SetCallbacks sets the callbacks, and Init must run first to hook up the button
 * handlers. Closing or cancelling takes the No path, which also hides the pop-up; Yes does not
 * hide it.
 */
using UnityEngine;

public class OptionPopUp : PopUp {
	public SpriteButton yesButton;
	public SpriteButton noButton;
	
	System.Action onOptionYesCallback;
	System.Action onOptionNoCallback;
	
	public override bool Init ()
	{
		if (base.Init()) {
			
			yesButton.OnClick += YesButtonClickHandler;
			noButton.OnClick += NoButtonClickHandler;
			
			return true;
		}
		return false;
	}
	
	protected virtual void YesButtonClickHandler() {
		// The button is disabled before the callback runs, so a second click cannot run it again.
		// The callback is then cleared, so later clicks do nothing until new callbacks are set.
		yesButton.IsEnabled = false;
		if (onOptionYesCallback != null) {
			onOptionYesCallback();
			onOptionYesCallback = null;
		}
	}
	
	protected virtual void NoButtonClickHandler() {
		noButton.IsEnabled = false;
		if (onOptionNoCallback != null) {
			onOptionNoCallback();
			onOptionNoCallback = null;
		}
		HidePopUp();
	}
	
	protected override void CloseButtonClickHandler ()
	{
		NoButtonClickHandler();
	}
	
	/// <summary>
	/// Replaces any earlier pair of callbacks. Without a No callback, No only hides the pop-up.
	/// </summary>
	public virtual void ShowPopUp(System.Action _onOptionYesCallback, System.Action _onOptionNoCallback = null) {
		onOptionYesCallback = _onOptionYesCallback;
		onOptionNoCallback = _onOptionNoCallback;
		
		ShowPopUp(false);
	}
	
	public virtual void SetCallbacks(System.Action _onOptionYesCallback, System.Action _onOptionNoCallback = null) {
		onOptionYesCallback = _onOptionYesCallback;
		onOptionNoCallback = _onOptionNoCallback;
	}
	
	public override void CancelPopUp ()
	{
		NoButtonClickHandler();
	}
	
	protected override void PrepareBeforeShowPopUp ()
	{
		base.PrepareBeforeShowPopUp();
		
		// When enabling is delayed, the buttons keep their state until EnableButtons runs.
		if (!delayButtonsEnabling) {
			EnableButtons();
		}
	}
	
	public override void EnableButtons ()
	{
		base.EnableButtons();
		yesButton.IsEnabled = true;
		noButton.IsEnabled = true;
	}
	
	public override void DisableButtons ()
	{
		base.DisableButtons();
		yesButton.IsEnabled = false;
		noButton.IsEnabled = false;
	}
}
