/*
 * Holds the version name, version code and save version set in the Unity inspector, and formats
 * them for display: a localized version string, a short version string, and a label shown when the
 * Parse client uses the second configured server.
 */
using UnityEngine;

public class GameVersion : MonoSingleton<GameVersion>
{
	const string SHORT_VERSION_FORMAT = "v{0}";

	[SerializeField]
	private string versionNumber;
	[SerializeField]
	private int versionCode;
	[SerializeField]
	private int saveVersionNumber;

	public ParseServerInitializer.ParseServerType serverType;

	public string GetVersionNumber()
	{
		return versionNumber;
	}

	public string GetVersionString()
	{
		return string.Format(Evmevan.Language.Get("ui_textformat_version", "Game"), GetVersionNumber());
	}

	public string GetServerString()
	{
		// Entry 1 of the server settings is the one labelled as the development server, so this
		// label appears only when the current Parse server matches that entry.
		if (Parse.ParseClient.CurrentConfiguration.Server == MonoSingleton<ParseServerInitializer>.Instance.serverSettings[1].server) {
			return "(Development Server)";
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// For example, a version number of "1.2.3" gives "v1.2.3".
	/// </summary>
	public string GetShortVersionString()
	{
		return string.Format(SHORT_VERSION_FORMAT, GetVersionNumber());
	}

	public int GetSaveVersionNumber()
	{
		return saveVersionNumber;
	}

	public int GetVersionCode()
	{
		return versionCode;
	}
}
