/*
 * Picks between two mini popups based on whether a description is given and remembers the choice.
 * Later toggles and lookups act on that remembered popup.
 */
using UnityEngine;

public class EventMissionInfo : MonoBehaviour
{
	public MiniPopup miniPopup;

	public MiniPopup miniPopupNoDesc;

	private MiniPopup currentMpopup;

	public void Init(string title, string desc)
	{
		bool flag = !string.IsNullOrEmpty(desc);
		if (flag)
		{
			miniPopup.gameObject.SetActive(true);
			miniPopupNoDesc.gameObject.SetActive(false);
			miniPopup.SetTitle(title);
			miniPopup.SetDesc(desc);
			currentMpopup = miniPopup;
		}
		else
		{
			miniPopup.gameObject.SetActive(false);
			miniPopupNoDesc.gameObject.SetActive(true);
			miniPopupNoDesc.SetTitle(title);
			currentMpopup = miniPopupNoDesc;
		}
	}

	/// <summary>
	/// Init must run first, because the current popup is null until then.
	/// </summary>
	public void ToggleCurrentPopup(bool isActive)
	{
		currentMpopup.gameObject.SetActive(isActive);
	}

	public MiniPopup GetCurrentPopup()
	{
		return currentMpopup;
	}
}
