// Stand-in for the maker's SDK (Evmevan): GameAgent, the game-service sign-in; signed out unless a test (or a host hook) signs it in.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Results of a game-service sign-in.</summary>
public enum GSCode
{
	SUCCESS = 0,
	SIGN_IN_REQUIRED = 1,
	CANCELED = 2,
}

/// <summary>
/// The game-service (sign-in and achievements) agent. No service is reachable here: the player is
/// signed out, setupClient answers the login callbacks with SIGN_IN_REQUIRED and an interactive
/// connect is cancelled unless a host hook (SignInOnNextConnect) names the account it signs in as.
/// Otherwise only a test's SimulateSignIn signs a player in.
/// </summary>
public class GameAgent
{
	private static GameAgent instance;
	private readonly List<Action<GSCode>> extraLoginCallbacks = new List<Action<GSCode>>();
	private string accountId = string.Empty;
	private static string nextConnectAccount;

	public static GameAgent Instance { get { return createInstanceIfNeed(); } }

	public static GameAgent createInstanceIfNeed()
	{
		return instance ?? (instance = new GameAgent());
	}

	/// <summary>Test hook: the player is signed in with this account, and waiting login callbacks get SUCCESS.</summary>
	public static void SimulateSignIn(string accountId)
	{
		GameAgent agent = createInstanceIfNeed();
		agent.accountId = accountId ?? string.Empty;
		agent.NotifyLogin(agent.isLogined() ? GSCode.SUCCESS : GSCode.SIGN_IN_REQUIRED);
	}

	/// <summary>Host hook: the player's next interactive sign-in (connect) succeeds as this account.</summary>
	public static void SignInOnNextConnect(string accountId)
	{
		nextConnectAccount = accountId;
	}

	/// <summary>Test hook: the player is signed out (and no sign-in waits for the next connect).</summary>
	public static void SimulateSignOut()
	{
		GameAgent agent = createInstanceIfNeed();
		nextConnectAccount = null;
		agent.accountId = string.Empty;
	}

	public void addExtraLoginCallback(Action<GSCode> callback)
	{
		if (callback != null && !extraLoginCallbacks.Contains(callback)) extraLoginCallbacks.Add(callback);
	}

	public void removeExtraLoginCallback(Action<GSCode> callback)
	{
		extraLoginCallbacks.Remove(callback);
	}

	/// <summary>Starts the client and its silent sign-in; the login callbacks get the result.</summary>
	public void setupClient()
	{
		GSCode code = isLogined() ? GSCode.SUCCESS : GSCode.SIGN_IN_REQUIRED;
		Debug.Log("GameAgent: silent sign-in " + code);
		NotifyLogin(code);
	}

	/// <summary>Interactive sign-in: already signed in answers SUCCESS; otherwise the sign-in is cancelled unless the host hook gave an account.</summary>
	public void connect(Action<GSCode> callback)
	{
		if (!isLogined() && nextConnectAccount != null)
		{
			accountId = nextConnectAccount;
			nextConnectAccount = null;
		}
		GSCode code = isLogined() ? GSCode.SUCCESS : GSCode.CANCELED;
		Debug.Log("GameAgent: sign-in " + code);
		if (callback != null) callback(code);
		NotifyLogin(code);
	}

	public bool isLogined()
	{
		return !string.IsNullOrEmpty(accountId);
	}

	/// <summary>The signed-in account's id, or an empty string.</summary>
	public string getAccountId()
	{
		return accountId;
	}

	/// <summary>Would open the service's achievements screen; only logged here.</summary>
	public void showAchievementUI()
	{
		Debug.Log("GameAgent: achievements UI " + (isLogined() ? "shown" : "not shown (signed out)"));
	}

	private void NotifyLogin(GSCode code)
	{
		foreach (Action<GSCode> callback in extraLoginCallbacks.ToArray()) callback(code);
	}
}
