// Stand-in for DOTween (DG.Tweening): Tween (timing, loops, callbacks), Tweener and TweenerCore.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins.Core;

namespace DG.Tweening
{
	/// <summary>
	/// A tween's time line: an optional delay, then <see cref="loops"/> loops of <see cref="duration"/>
	/// seconds. Goto moves it to a position (delay excluded), applies the values and fires the callbacks.
	/// </summary>
	public abstract class Tween
	{
		public float timeScale = 1f;
		public object id;
		public object target;
		public Ease easeType = Ease.OutQuad;
		public UnityEngine.AnimationCurve customEase;
		public float easeOvershootOrAmplitude = 1.70158f;
		public float easePeriod;
		public bool isRelative;

		public TweenCallback onUpdate, onStepComplete, onComplete;

		internal float duration;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal float delay, elapsedDelay;
		internal bool isSpeedBased, isFrom, isRecyclable, isIndependentUpdate;
		internal bool autoKill = true;

		internal bool active = true, isPlaying, isComplete, startupDone, playedOnce;
		internal Sequence sequenceParent;
		internal float position;           // position inside the current loop
		internal int completedLoops;

		internal float FullPosition { get { return completedLoops * duration + (isComplete ? 0f : position); } }
		internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
		internal bool DelayComplete { get { return elapsedDelay >= delay; } }
		/// <summary>Loops to add to the start value for incremental loops.</summary>
		internal int IncrementalLoops { get { return isComplete ? completedLoops - 1 : completedLoops; } }

		/// <summary>Reads start values; false if the tween can't start (its target is gone).</summary>
		internal abstract bool Startup();
		/// <summary>Applies the tween at a position inside one loop (already mirrored for yoyo).</summary>
		internal abstract void ApplyAt(float loopPosition, bool fireInternalCallbacks, UpdateNotice notice);

		/// <summary>Advances by one frame's time (top-level tweens only).</summary>
		internal void Tick(float dt)
		{
			dt *= timeScale;
			if (!DelayComplete)
			{
				elapsedDelay += dt;
				if (elapsedDelay < delay) return;
				dt = elapsedDelay - delay;
				elapsedDelay = delay;
			}
			Goto(FullPosition + dt, true, true);
		}

		/// <summary>
		/// Moves to a full position (all loops, delay excluded), applies it and fires callbacks.
		/// Returns false if the tween got killed.
		/// </summary>
		internal bool Goto(float to, bool fireInternalCallbacks, bool fireUpdate)
		{
			if (!active) return false;
			if (!startupDone)
			{
				startupDone = true;
				if (!Startup()) { KillSafely(); return false; }
				if (loops < 0 && duration <= 0f) loops = 1;
			}
			if (!playedOnce)
			{
				playedOnce = true;
				if (!active) return false;
			}
			bool wasComplete = isComplete;
			int prevLoops = completedLoops;
			float prevFull = FullPosition;

			if (to < 0f) to = 0f;
			if (loops >= 0 && to >= FullDuration)
			{
				completedLoops = loops; position = duration; isComplete = true;
			}
			else
			{
				isComplete = false;
				completedLoops = duration > 0f ? (int)(to / duration) : 0;
				position = to - completedLoops * duration;
				if (position < 0f) position = 0f;
			}

			// A restarting loop passes its end and then its start, so sequences can fire and rewind.
			int fromLoop = prevLoops, toLoop = isComplete ? completedLoops - 1 : completedLoops;
			if (to > prevFull && toLoop > fromLoop && !wasComplete)
			{
				int crossings = Math.Min(toLoop - fromLoop, 2);
				for (int l = toLoop - crossings; l < toLoop && active; l++)
				{
					ApplyLoop(l, duration, fireInternalCallbacks, UpdateNotice.None);
					if (active) ApplyLoop(l + 1, 0f, false, UpdateNotice.RewindStep);
				}
			}
			if (!active) return false;
			ApplyLoop(toLoop, isComplete ? duration : position, fireInternalCallbacks, UpdateNotice.None);
			if (!active) return false;

			if (fireUpdate) Fire(onUpdate);
			int stepsDone = completedLoops - prevLoops;
			for (int i = 0; i < Math.Min(stepsDone, 2) && active; i++) Fire(onStepComplete);
			if (isComplete && !wasComplete && active)
			{
				isPlaying = false;
				try { Fire(onComplete); }
				finally { if (active && autoKill && sequenceParent == null) TweenManager.Kill(this); }
			}
			return active;
		}

		void ApplyLoop(int loopIndex, float pos, bool fireInternalCallbacks, UpdateNotice notice)
		{
			if (loopIndex < 0) loopIndex = 0;
			bool inverse = loopType == LoopType.Yoyo && (loopIndex & 1) == 1;
			ApplyAt(inverse ? duration - pos : pos, fireInternalCallbacks, notice);
		}

		/// <summary>Back to the start (values too), without callbacks.</summary>
		internal void DoRewind(bool includeDelay)
		{
			if (!active) return;
			isComplete = false; completedLoops = 0; position = 0f;
			if (startupDone) ApplyAt(0f, false, UpdateNotice.RewindStep);
			if (includeDelay) elapsedDelay = 0f;
		}

		internal void Fire(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { Report(e); }
		}

		/// <summary>Errors in callbacks and setters are handled like the engine's: logged, or rethrown when the host asks.</summary>
		internal static void Report(Exception e)
		{
			if (UnityEngine.FrameLoop.ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
			UnityEngine.FrameLoop.Exceptions.Add(e);
			UnityEngine.Debug.LogException(e);
		}

		/// <summary>Safe-mode kill: a nested tween just drops out, its sequence carries on.</summary>
		internal void KillSafely()
		{
			if (sequenceParent != null) TweenManager.KillNested(this);
			else TweenManager.Kill(this);
		}

		internal bool TargetGone()
		{
			return target is UnityEngine.Object o && o == null;
		}
	}

	/// <summary>A tween that animates one value.</summary>
	public abstract class Tweener : Tween
	{
		/// <summary>Makes the tween run from the given end value to the current one, setting it now.</summary>
		internal abstract void DoFrom();
	}
}

namespace DG.Tweening.Core
{
	/// <summary>A tweener whose value is read with a getter and written with a setter, computed by a plug-in.</summary>
	public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
	{
		public T2 startValue, endValue, changeValue;
		public TPlugOptions plugOptions;
		public DOGetter<T1> getter;
		public DOSetter<T1> setter;
		internal ABSTweenPlugin<T1, T2, TPlugOptions> tweenPlugin;

		internal TweenerCore(ABSTweenPlugin<T1, T2, TPlugOptions> plugin, DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration)
		{
			tweenPlugin = plugin;
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration < 0f ? 0f : duration;
		}

		internal override void DoFrom()
		{
			if (isFrom || startupDone) return;
			try { tweenPlugin.SetFrom(this, isRelative); }
			catch (Exception) { KillSafely(); return; }
			isFrom = true;
		}

		internal override bool Startup()
		{
			if (TargetGone()) return false;
			try
			{
				if (!isFrom)
				{
					startValue = tweenPlugin.ConvertToStartValue(this, getter());
					if (isRelative)
					{
						changeValue = endValue;
						tweenPlugin.SetRelativeEndValue(this);
					}
				}
				tweenPlugin.SetChangeValue(this);
				if (isSpeedBased)
				{
					duration = tweenPlugin.GetSpeedBasedDuration(plugOptions, duration, changeValue);
					if (duration < 0f || float.IsNaN(duration)) duration = 0f;
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("DOTween: tween could not start: " + e.Message);
				return false;
			}
			return true;
		}

		internal override void ApplyAt(float loopPosition, bool fireInternalCallbacks, UpdateNotice notice)
		{
			if (TargetGone()) { KillSafely(); return; }
			try
			{
				tweenPlugin.EvaluateAndApply(plugOptions, this, isRelative, getter, setter, loopPosition, startValue, changeValue, duration, false, notice);
			}
			catch (Exception e)
			{
				// Like the library's safe mode: a tween whose target broke is killed, not the frame.
				KillSafely();
				Report(e);
			}
		}
	}
}
