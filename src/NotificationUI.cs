/*
 * A toggle row for tournament notifications. Init builds the labels, hooks the click handler and
 * syncs the toggle with NotificationManager's flag. Each click flips that flag, and UpdateUI
 * copies it onto the toggle and the sprite, so the manager's value is the one that counts.
 */
using UnityEngine;

public class NotificationUI : MonoBehaviour
{
	/// <summary>
	/// Call once: each call adds the click handler again, and two handlers would flip the flag
	/// twice per click, so it would not change.
	/// </summary>
	public void Init()
	{
		this.InitLocalText();
		this.button.OnClick += this.OnClickButtonHandler;
		if (MonoSingleton<NotificationManager>.Instance != null)
		{
			this.tk2dToggle.IsOn = MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
		}
		this.UpdateUI();
	}

	public void InitLocalText()
	{
		string @string = Evmevan.Language.Get(this.titleKey, "Game");
		if (this.onText != null)
		{
			// With format "{0}    {1}" the label reads as the title, four spaces, then the
			// localized on or off word.
			this.onText.text = string.Format(this.format, @string, Evmevan.Language.Get("ui_text_on", "Game"));
		}
		if (this.offText != null)
		{
			this.offText.text = string.Format(this.format, @string, Evmevan.Language.Get("ui_text_off", "Game"));
		}
	}

	public void OnClickButtonHandler()
	{
		MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled = !MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
		this.UpdateUI();
	}

	public void UpdateUI()
	{
		this.on = MonoSingleton<NotificationManager>.Instance.IsTournamentNotificationEnabled;
		// Writes IsOn only when it differs from the manager's flag.
		if (this.tk2dToggle.IsOn != this.on)
		{
			this.tk2dToggle.IsOn = this.on;
		}
		this.ToggleSprite(this.on);
	}

	private void ToggleSprite(bool value)
	{
		this.toggleSprite.IsEnabled = value;
	}

	public tk2dTextMesh onText;

	public tk2dTextMesh offText;

	public tk2dUIToggleButton tk2dToggle;

	public SpriteButton button;

	public ToggleSprite toggleSprite;

	private bool on;

	private readonly string format = "{0}    {1}";

	private readonly string titleKey = "ui_text_notifications";
}
