// Stand-in for the maker's SDK (Evmevan): PluginAgent, native dialogs and local notifications, kept in lists a host or test reads.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Native services. A dialog is recorded in Dialogs with its callback (no host answers it yet);
/// meanwhile the game goes on. Local notifications are kept in a list instead of being handed to the OS.
/// </summary>
public class PluginAgent
{
	/// <summary>A native dialog that was asked for.</summary>
	public sealed class Dialog
	{
		public string Title, Message, OkButton, CancelButton;
		public bool Cancelable;
		internal Action<bool> Callback;
	}

	/// <summary>A scheduled local notification.</summary>
	public sealed class Notification
	{
		public int Id;
		public string Title, Message, ActionKey, Icon;
		public DateTime Date;
	}

	private static PluginAgent instance;

	public static PluginAgent Instance { get { return instance ?? (instance = new PluginAgent()); } }

	/// <summary>Every dialog asked for, in order.</summary>
	public readonly List<Dialog> Dialogs = new List<Dialog>();
	/// <summary>The local notifications scheduled and not cleared.</summary>
	public readonly List<Notification> Notifications = new List<Notification>();
	public bool IsNotificationRegistered { get; private set; }
	/// <summary>The action key of the notification the app was opened from, if any.</summary>
	private string launchActionKey;

	/// <summary>A one-button dialog; the callback runs when it is answered.</summary>
	public void callDialogBox(string title, string message, string button, Action callback, bool cancelable)
	{
		AddDialog(title, message, button, null, yes => { if (yes && callback != null) callback(); }, cancelable);
	}

	/// <summary>An OK/cancel dialog; the callback gets true for OK and false for cancel.</summary>
	public void callDialogBox(string title, string message, string okButton, string cancelButton, Action<bool> callback, bool cancelable)
	{
		AddDialog(title, message, okButton, cancelButton, callback, cancelable);
	}

	private void AddDialog(string title, string message, string ok, string cancel, Action<bool> callback, bool cancelable)
	{
		Dialogs.Add(new Dialog { Title = title, Message = message, OkButton = ok, CancelButton = cancel, Cancelable = cancelable, Callback = callback });
		Debug.Log("PluginAgent: dialog '" + title + "': " + message);
	}

	/// <summary>Asks for permission to post notifications.</summary>
	public void registerNotification(bool remote)
	{
		IsNotificationRegistered = true;
		Debug.Log("PluginAgent: " + (remote ? "remote" : "local") + " notifications registered");
	}

	/// <summary>Schedules a local notification, replacing one with the same id.</summary>
	public void setNotification(string title, string message, DateTime date, string actionKey, int id, string icon)
	{
		Notifications.RemoveAll(n => n.Id == id);
		Notifications.Add(new Notification { Id = id, Title = title, Message = message, Date = date, ActionKey = actionKey, Icon = icon });
		Debug.Log("PluginAgent: notification " + id + " '" + title + "' at " + date);
	}

	/// <summary>Clears the scheduled local notifications (remote: the delivered ones) and the launch action.</summary>
	public void clearNotification(bool remote)
	{
		if (!remote) Notifications.Clear();
		launchActionKey = null;
		Debug.Log("PluginAgent: " + (remote ? "remote" : "local") + " notifications cleared");
	}

	/// <summary>Whether the app was opened from a notification carrying this action key.</summary>
	public bool hasNotificationAction(string actionKey)
	{
		return !string.IsNullOrEmpty(actionKey) && launchActionKey == actionKey;
	}

	/// <summary>
	/// Host/test hook: the player opens the app by tapping the scheduled notification with this action
	/// key. Returns false (and changes nothing) when no such notification is scheduled.
	/// </summary>
	public bool OpenFromNotification(string actionKey)
	{
		Notification n = Notifications.Find(x => x.ActionKey == actionKey);
		if (n == null) return false;
		Notifications.Remove(n);
		launchActionKey = actionKey;
		return true;
	}

	/// <summary>The app's signing key hash (Base64 SHA-1); with no signing certificate here, of the application id.</summary>
	public string getAPKKeyHash()
	{
		return Convert.ToBase64String(SHA1.HashData(Encoding.UTF8.GetBytes(Application.identifier ?? string.Empty)));
	}
}
