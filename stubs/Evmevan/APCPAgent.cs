// Stand-in for the maker's SDK (Evmevan.APCP): the ads-and-consent agent; no ad is ever shown or rewarded unless a test marks one watched.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evmevan.APCP
{
	/// <summary>
	/// Ads and privacy consent. There is no ad network here: nothing ever loads, so every show request
	/// answers "not shown" / "not rewarded", unless a test called MarkNextAdWatched for that placement.
	/// Consent is kept in PlayerPrefs and reported back as given.
	/// </summary>
	public class APCPAgent
	{
		private const string ConsentPrefKey = "APCPAgent.Consent";
		private static APCPAgent instance;
		private static readonly HashSet<string> watchedNext = new HashSet<string>();

		/// <summary>Test hook: the next rewarded video at this placement is watched to the end.</summary>
		public static void MarkNextAdWatched(string placement)
		{
			watchedNext.Add(placement);
		}

		/// <summary>Test hook: no rewarded video is marked watched.</summary>
		public static void ResetAds()
		{
			watchedNext.Clear();
		}

		public static APCPAgent Instance { get { return instance ?? (instance = new APCPAgent()); } }

		public bool IsInitialized { get; private set; }
		public bool IsConnected { get; private set; }

		public void initClient()
		{
			IsInitialized = true;
			Debug.Log("APCPAgent: client initialized");
		}

		/// <summary>Connects to the ad service; the callback (if any) gets whether the agent is connected.</summary>
		public void connect(Action<bool> callback)
		{
			IsConnected = IsInitialized;
			Debug.Log("APCPAgent: connect " + (IsConnected ? "ok" : "failed (not initialized)"));
			if (callback != null) callback(IsConnected);
		}

		/// <summary>Stores the player's consent.</summary>
		public void setConsent(bool consent)
		{
			PlayerPrefs.SetInt(ConsentPrefKey, consent ? 1 : 0);
		}

		/// <summary>The stored consent (false until given).</summary>
		private static bool StoredConsent()
		{
			return PlayerPrefs.GetInt(ConsentPrefKey, 0) > 0;
		}

		/// <summary>Would show the consent form for the policy at url; answers with the stored consent.</summary>
		public void showConsent(string url, Action<bool> callback)
		{
			bool consent = StoredConsent();
			Debug.Log("APCPAgent: consent (" + url + ") = " + consent);
			if (callback != null) callback(consent);
		}

		/// <summary>No interstitial is ever loaded: the callback (if any) answers false (not shown).</summary>
		public void showInterstitial(string placement, Action<bool> callback)
		{
			Debug.Log("APCPAgent: interstitial '" + placement + "' not shown (no ad loaded)");
			if (callback != null) callback(false);
		}

		/// <summary>No rewarded video is loaded: the callback (if any) answers false (not rewarded), or true for a test's marked one.</summary>
		public void showRewardedVideo(string placement, Action<bool> callback)
		{
			bool watched = watchedNext.Remove(placement);
			Debug.Log("APCPAgent: rewarded video '" + placement + "' " + (watched ? "watched (marked by a test)" : "not shown (no ad loaded)"));
			if (callback != null) callback(watched);
		}
	}
}
