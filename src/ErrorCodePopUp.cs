/*
 * Error dialog whose title and message are set by callers. SetMessage can append a localized
 * error-code line.
 */
using UnityEngine;

public class ErrorCodePopUp : PopUp
{
	public tk2dTextMesh messageText;

	public tk2dTextMesh titleText;

	public tk2dTextMesh closeButtonText;

	public void SetTitle(string title)
	{
		titleText.SetText(title, true);
	}

	public void SetMessage(string message, int code = -1)
	{
		// The default of -1 adds no code line, while a code of 0 is still shown.
		if (code >= 0)
		{
			message = string.Format("{0}\n{1}", message, string.Format(global::Evmevan.Language.Get("ui_textformat_errorcode", "Game"), code));
		}
		Debug.LogFormat("{0} {1}", new object[2] { message, code });
		messageText.SetText(message, true);
	}
}
