/*
 * Asks the player for a name when they are welcomed. The pop-up slides in from above and then
 * focuses the input field, and the close button stays off until the trimmed text is non-empty.
 * Closing saves the trimmed name, refreshes the UI name and slides the content back up before the
 * base hide runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WelcomeMessagePopUp : PopUp
{
	public Transform contentTransform;
	public InputField nameInputField;
	public Canvas nameInputCanvas;

	public override bool Init()
	{
		if (base.Init())
		{
			nameInputCanvas.worldCamera = MonoSingleton<UIManager>.Instance.uiCamera;
			nameInputField.onValueChanged.AddListener((a) => { PlayerNameInputFieldValueChanged(); });
			return true;
		}
		return false;
	}

	public override void ShowPopUp(bool isSilent = false)
	{
		base.ShowPopUp(isSilent);
		contentTransform.SetPositionY(1400);
		contentTransform.DOMoveY(0, 1).SetEase(Ease.OutBack).OnComplete(() => { nameInputField.Select(); });
	}

	public override void HidePopUp(bool isSilent = false)
	{
		// base.HidePopUp waits until the one-second slide-out completes.
		contentTransform.DOMoveY(1400, 1).SetEase(Ease.InBack).OnComplete(() => { base.HidePopUp(isSilent); });
	}

	protected override void PrepareBeforeShowPopUp()
	{
		base.PrepareBeforeShowPopUp();
		closeButton.IsEnabled = false;
	}

	protected override void CloseButtonClickHandler()
	{
		// Names made only of whitespace are ignored, so the pop-up cannot close without a real
		// name.
		if (nameInputField.text.Trim().Length > 0)
		{
			base.CloseButtonClickHandler();
			PlayerSystem.Instance.ChangeName(nameInputField.text.Trim());
			MonoSingleton<UIManager>.Instance.UpdatePlayerName(PlayerSystem.Instance.Name);
			closeButton.IsEnabled = false;
		}
	}

	private void PlayerNameInputFieldValueChanged()
	{
		if (nameInputField.text.Trim().Length > 0)
		{
			closeButton.IsEnabled = true;
		}
		else
		{
			closeButton.IsEnabled = false;
		}
	}
}
