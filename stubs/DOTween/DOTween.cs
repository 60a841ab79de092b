// Stand-in for DOTween (DG.Tweening): the DOTween entry points, DOVirtual and the frame driver.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Ease defaultEaseType = Ease.OutQuad;
		/// <summary>Global time scale applied to every tween.</summary>
		public static float timeScale = 1f;

		public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{ return To(FloatPlugin.Instance, getter, setter, endValue, duration); }

		public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
		{ return To(IntPlugin.Instance, getter, setter, endValue, duration); }

		public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
		{ return To(Vector2Plugin.Instance, getter, setter, endValue, duration); }

		public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{ return To(Vector3Plugin.Instance, getter, setter, endValue, duration); }

		public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{ return To(ColorPlugin.Instance, getter, setter, endValue, duration); }

		/// <summary>Types the end text in, character by character.</summary>
		public static TweenerCore<string, string, StringOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
		{ return To(StringPlugin.Instance, getter, setter, endValue ?? string.Empty, duration); }

		/// <summary>A tween computed by a custom plug-in (e.g. one for the game's big numbers).</summary>
		public static TweenerCore<T1, T2, TPlugOptions> To<T1, T2, TPlugOptions>(ABSTweenPlugin<T1, T2, TPlugOptions> plugin,
			DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) where TPlugOptions : struct
		{
			var t = new TweenerCore<T1, T2, TPlugOptions>(plugin, getter, setter, endValue, duration);
			plugin.Reset(t);
			TweenManager.AddNew(t);
			return t;
		}

		/// <summary>Tweens only the alpha of a color.</summary>
		public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
		{
			var t = To(ColorPlugin.Instance, getter, setter, new Color(0f, 0f, 0f, endValue), duration);
			t.plugOptions.alphaOnly = true;
			return t;
		}

		public static Sequence Sequence()
		{
			var s = new Sequence();
			TweenManager.AddNew(s);
			return s;
		}

		/// <summary>Kills the tweens whose id or target is the given object (completing them first if asked).
		/// Returns how many were killed.</summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (var t in TweenManager.Matching(targetOrId))
			{
				if (complete) TweenManager.Complete(t, false);
				if (t.active) { TweenManager.Kill(t); n++; }
			}
			return n;
		}

		/// <summary>Sends the tweens with the given id or target to their end. Infinite loops are left alone.</summary>
		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			if (targetOrId == null) return 0;
			int n = 0;
			foreach (var t in TweenManager.Matching(targetOrId))
				if (TweenManager.Complete(t, withCallbacks)) n++;
			return n;
		}

		/// <summary>True if a live tween has the given id or target (and, if asked, is playing).</summary>
		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
		{
			if (targetOrId == null) return false;
			foreach (var t in TweenManager.Matching(targetOrId))
				if (!alsoCheckIfIsPlaying || t.isPlaying) return true;
			return false;
		}
	}

	public static class DOVirtual
	{
		/// <summary>Calls back after the delay (real time unless ignoreTimeScale is false).</summary>
		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			var s = DOTween.Sequence();
			s.DoAppendInterval(delay);
			s.onStepComplete = callback;
			s.isIndependentUpdate = ignoreTimeScale;
			return s;
		}
	}
}

namespace DG.Tweening.Core
{
	/// <summary>The hidden behaviour that advances every tween once per frame.</summary>
	public sealed class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}

		void OnDestroy()
		{
			TweenManager.OnComponentDestroyed(this);
		}
	}

	/// <summary>Keeps the top-level tweens and moves them on each frame.</summary>
	internal static class TweenManager
	{
		static readonly List<Tween> active = new List<Tween>();
		static DOTweenComponent component;
		static bool hadComponent;

		static TweenManager() { FrameLoop.OnReset += () => { component = null; hadComponent = false; ClearAll(); }; }

		static void EnsureComponent()
		{
			if (component != null) return;
			// The frame loop destroyed the driver (a reset): the old world's tweens go with it.
			if (hadComponent) ClearAll();
			var go = new GameObject("[DOTween]");
			Object.DontDestroyOnLoad(go);
			component = go.AddComponent<DOTweenComponent>();
			hadComponent = true;
		}

		internal static void OnComponentDestroyed(DOTweenComponent c)
		{
			if (c != component) return;
			component = null;
			hadComponent = false;
			ClearAll();
		}

		static void ClearAll()
		{
			foreach (var t in active.ToArray()) { t.active = false; t.isPlaying = false; if (t is Sequence s) s.KillChildren(); }
			active.Clear();
		}

		internal static void AddNew(Tween t)
		{
			EnsureComponent();
			t.easeType = t is Sequence ? Ease.Linear : DOTween.defaultEaseType;
			t.isPlaying = true;
			active.Add(t);
		}

		internal static void RemoveActive(Tween t) { active.Remove(t); }

		internal static List<Tween> Matching(object targetOrId)
		{
			var list = new List<Tween>();
			foreach (var t in active)
				if (t.active && (Same(t.id, targetOrId) || Same(t.target, targetOrId) || ReferenceEquals(t, targetOrId)))
					list.Add(t);
			return list;
		}

		// Engine objects match by reference (two destroyed objects both "equal null"); ids like strings by value.
		static bool Same(object a, object b)
		{
			if (a == null || b == null) return false;
			if (a is Object || b is Object) return ReferenceEquals(a, b);
			return a.Equals(b);
		}

		internal static void Update(float deltaTime, float unscaledDeltaTime)
		{
			if (active.Count == 0) return;
			foreach (var t in active.ToArray())
			{
				if (!t.active) continue;
				if (t.TargetGone()) { Kill(t); continue; }
				if (!t.isPlaying) continue;
				t.Tick((t.isIndependentUpdate ? unscaledDeltaTime : deltaTime) * DOTween.timeScale);
			}
			active.RemoveAll(t => !t.active);
		}

		/// <summary>Kills a tween (top-level or not); nested tweens die with their sequence.</summary>
		internal static void Kill(Tween t)
		{
			if (t == null || !t.active) return;
			if (t.sequenceParent != null) { KillNested(t); return; }
			t.active = false;
			t.isPlaying = false;
			active.Remove(t);
			if (t is Sequence s) s.KillChildren();
		}

		internal static void KillNested(Tween t)
		{
			t.active = false;
			t.isPlaying = false;
			if (t is Sequence s) s.KillChildren();
		}

		/// <summary>Goes to the end; infinite loops can't complete.</summary>
		internal static bool Complete(Tween t, bool withCallbacks)
		{
			if (t == null || !t.active || t.sequenceParent != null || t.isComplete || t.loops < 0) return false;
			t.elapsedDelay = t.delay;
			t.Goto(t.FullDuration, withCallbacks, false);
			return true;
		}

		internal static bool Pause(Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null || !t.isPlaying) return false;
			t.isPlaying = false;
			return true;
		}

		internal static bool Play(Tween t)
		{
			if (t == null || !t.active || t.sequenceParent != null || t.isPlaying || t.isComplete) return false;
			t.isPlaying = true;
			return true;
		}
	}
}
