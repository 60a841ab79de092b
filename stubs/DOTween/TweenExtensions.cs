// Stand-in for DOTween (DG.Tweening): the chainable settings (TweenSettingsExtensions) and controls (TweenExtensions).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		static bool Ok(Tween t) { return t != null && t.active; }
		static bool Editable(Tween t)
		{
			if (!Ok(t)) return false;
			if (t.startupDone) { Debug.LogWarning("DOTween: this setting can't change once the tween started."); return false; }
			return true;
		}

		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (Ok(t)) t.autoKill = autoKillOnCompletion; return t; }
		public static T SetId<T>(this T t, object id) where T : Tween { if (Ok(t)) t.id = id; return t; }
		public static T SetTarget<T>(this T t, object target) where T : Tween { if (Ok(t)) t.target = target; return t; }
		public static T SetRecyclable<T>(this T t) where T : Tween { return t.SetRecyclable(true); }
		public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween { if (Ok(t)) t.isRecyclable = recyclable; return t; }

		/// <summary>-1 loops forever.</summary>
		public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t == null ? LoopType.Restart : t.loopType); }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (!Editable(t)) return t;
			if (loops < -1) loops = -1; else if (loops == 0) loops = 1;
			if (loops < 0 && t.sequenceParent != null) loops = 1;
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (Ok(t)) { t.easeType = ease; t.customEase = null; }
			return t;
		}
		public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
		{
			if (Ok(t)) { t.easeType = ease; t.customEase = null; t.easeOvershootOrAmplitude = overshoot; }
			return t;
		}
		public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
		{
			if (Ok(t)) { t.easeType = Ease.Unset; t.customEase = animCurve; }
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (Editable(t)) { t.delay = delay < 0f ? 0f : delay; t.elapsedDelay = 0f; }
			return t;
		}

		/// <summary>The end value is added to the start value instead of being absolute.</summary>
		public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
		{
			if (Editable(t) && !t.isFrom && !(t is Sequence)) t.isRelative = isRelative;
			return t;
		}

		/// <summary>The duration given at creation is read as units per second.</summary>
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
		{
			if (Editable(t) && !(t is Sequence)) t.isSpeedBased = isSpeedBased;
			return t;
		}

		/// <summary>Runs from the given value to the current one; the target jumps to the given value now.</summary>
		public static T From<T>(this T t) where T : Tweener { return t.From(false); }
		public static T From<T>(this T t, bool isRelative) where T : Tweener
		{
			if (!Editable(t) || t.isFrom) return t;
			t.isRelative = isRelative;
			t.DoFrom();
			return t;
		}

		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onUpdate = action; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onComplete = action; return t; }

		// ---- Sequence building ----
		public static Sequence Append(this Sequence s, Tween t) { if (s != null) s.DoAppend(t); return s; }
		public static Sequence Join(this Sequence s, Tween t) { if (s != null) s.DoJoin(t); return s; }
		public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (s != null) s.DoInsert(atPosition, t); return s; }
		public static Sequence AppendInterval(this Sequence s, float interval) { if (s != null) s.DoAppendInterval(interval); return s; }
		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (s != null) s.DoInsertCallback(s.duration, callback); return s; }
		public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { if (s != null) s.DoInsertCallback(atPosition, callback); return s; }

		// ---- Plug-in options ----
		/// <summary>Path tweens turn the target to face the path ahead.</summary>
		public static TweenerCore<Vector3, Vector3[], PathOptions> SetLookAt(this TweenerCore<Vector3, Vector3[], PathOptions> t,
			float lookAhead, Vector3? forwardDirection = null, Vector3? up = null)
		{
			if (!Ok(t)) return t;
			t.plugOptions.hasLookAt = true;
			t.plugOptions.lookAhead = lookAhead;
			t.plugOptions.forward = forwardDirection ?? Vector3.forward;
			t.plugOptions.up = up ?? Vector3.up;
			return t;
		}
	}

	public static class TweenExtensions
	{
		static bool Controllable(Tween t)
		{
			if (t == null || !t.active) return false;
			if (t.sequenceParent != null) { Debug.LogWarning("DOTween: a tween nested in a Sequence is controlled by its Sequence."); return false; }
			return true;
		}

		public static void Complete(this Tween t, bool withCallbacks) { if (Controllable(t)) TweenManager.Complete(t, withCallbacks); }

		/// <summary>Kills the tween, completing it first if asked.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!Controllable(t)) return;
			if (complete) TweenManager.Complete(t, false);
			TweenManager.Kill(t);
		}

		public static T Pause<T>(this T t) where T : Tween { if (Controllable(t)) TweenManager.Pause(t); return t; }
		public static T Play<T>(this T t) where T : Tween { if (Controllable(t)) TweenManager.Play(t); return t; }

		/// <summary>Back to the start and playing again.</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (!Controllable(t)) return;
			if (changeDelayTo >= 0f) t.delay = changeDelayTo;
			t.DoRewind(includeDelay);
			t.isPlaying = true;
		}

		/// <summary>Back to the start, paused.</summary>
		public static void Rewind(this Tween t, bool includeDelay = true)
		{
			if (!Controllable(t)) return;
			t.DoRewind(includeDelay);
			t.isPlaying = false;
		}

		/// <summary>Jumps to a time (delay excluded, loops included).</summary>
		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (!Controllable(t)) return;
			t.elapsedDelay = t.delay;
			t.Goto(to, false, true);
			if (t.active) t.isPlaying = andPlay && !t.isComplete;
		}

		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.isPlaying; }

		/// <summary>Duration without the delay; infinite loops give infinity.</summary>
		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null || !t.active) return 0f;
			return includeLoops ? t.FullDuration : t.duration;
		}

		public static float Elapsed(this Tween t, bool includeLoops = true)
		{
			if (t == null || !t.active) return 0f;
			return includeLoops ? t.FullPosition : (t.isComplete ? t.duration : t.position);
		}

		/// <summary>For coroutines: waits until the tween completes or is killed.</summary>
		public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForTween(t); }

		/// <summary>
		/// DOTween's WaitForCompletion starts a coroutine on its own component and returns it,
		/// whereas this stub returns an object that the caller's coroutine polls through
		/// keepWaiting; a null or killed tween stops the wait on the first check.
		/// </summary>
		sealed class WaitForTween : CustomYieldInstruction
		{
			readonly Tween tween;
			public WaitForTween(Tween t) { tween = t; }
			public override bool keepWaiting { get { return tween != null && tween.active && !tween.isComplete; } }
		}
	}
}
