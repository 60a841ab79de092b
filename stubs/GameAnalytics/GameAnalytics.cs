// Stand-in for the analytics SDK (GameAnalyticsSDK): events are recorded in a list and logged, never sent.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus { Undefined = 0, Start = 1, Complete = 2, Fail = 3 }

	public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

	/// <summary>One analytics event as it would have been sent.</summary>
	public sealed class GAEvent
	{
		/// <summary>"design", "progression", "business" or "resource".</summary>
		public string Category;
		/// <summary>The event id: the design event name, "Complete:prog01[:prog02[:prog03]]", "Source:currency:itemType:itemId", or "cartType:itemType:itemId".</summary>
		public string EventId;
		/// <summary>The design value, the resource or business amount; null when none was given.</summary>
		public double? Value;
		/// <summary>The currency of a business or resource event.</summary>
		public string Currency;

		public override string ToString()
		{
			return Category + " " + EventId + (Value.HasValue ? " = " + Value.Value : "") + (Currency != null ? " " + Currency : "");
		}
	}

	public static class GameAnalytics
	{
		/// <summary>Every event submitted so far, in order (tests read and clear it).</summary>
		public static readonly List<GAEvent> RecordedEvents = new List<GAEvent>();

		public static bool Initialized { get; private set; }

		public static void Initialize()
		{
			Initialized = true;
			Debug.Log("GameAnalytics: initialized");
		}

		public static void NewDesignEvent(string eventName)
		{
			Record("design", eventName, null, null);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Record("design", eventName, eventValue, null);
		}

		public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02 = null, string progression03 = null)
		{
			string id = progressionStatus + ":" + progression01;
			if (!string.IsNullOrEmpty(progression02)) id += ":" + progression02;
			if (!string.IsNullOrEmpty(progression03)) id += ":" + progression03;
			Record("progression", id, null, null);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
		{
			Record("business", cartType + ":" + itemType + ":" + itemId, amount, currency);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Record("resource", flowType + ":" + currency + ":" + itemType + ":" + itemId, amount, currency);
		}

		private static void Record(string category, string eventId, double? value, string currency)
		{
			var e = new GAEvent { Category = category, EventId = eventId, Value = value, Currency = currency };
			RecordedEvents.Add(e);
			Debug.Log("GameAnalytics: " + e);
		}
	}
}
