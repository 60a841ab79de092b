/*
 * Small message popup with setters that put a title, a message and an icon sprite into its
 * assigned text meshes and sprite; both texts are marked as localized.
 */
using UnityEngine;

public class GeneralMessagePopUp : PopUp 
{
	public tk2dBaseSprite icon;
	public tk2dTextMesh messageText;
	public tk2dTextMesh titleText;
	public tk2dTextMesh closeButtonText;

	public void SetTitle(string title)
	{
		titleText.SetText(title, isLocalized: true);
	}

	public void SetMessage(string message)
	{
		messageText.SetText(message, isLocalized: true);
	}

	public void SetIcon(tk2dSpriteData sprite)
	{
		icon.SetSprite(sprite);
	}
}
