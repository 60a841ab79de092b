// Stand-in for DOTween (DG.Tweening): Sequence, a time line of nested tweens, intervals and callbacks.
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;

namespace DG.Tweening
{
	public sealed class Sequence : Tween
	{
		sealed class Item
		{
			public float start;
			public Tween tween;            // null for a callback
			public TweenCallback callback;
			public int order;
			public float End { get { return tween == null ? start : start + tween.FullDuration; } }
		}

		readonly List<Item> items = new List<Item>();
		float lastTweenInsertTime;
		float lastPos = -1f;               // last applied position inside a loop; -1 = before the start
		bool sorted = true;

		internal Sequence() { easeType = Ease.Linear; }

		bool CanEdit(Tween t)
		{
			if (!active || startupDone) { UnityEngine.Debug.LogWarning("DOTween: a Sequence can't be changed after it started or was killed."); return false; }
			if (t == null) return true;
			if (!t.active || t.sequenceParent != null || t == this) { UnityEngine.Debug.LogWarning("DOTween: this tween can't be added to a Sequence (killed, nested or itself)."); return false; }
			return true;
		}

		internal void DoInsert(float at, Tween t)
		{
			if (!CanEdit(t) || t == null) return;
			TweenManager.RemoveActive(t);
			t.sequenceParent = this;
			t.isPlaying = true;
			if (t.loops < 0) t.loops = 1;
			// A nested tween's delay becomes part of its place on the time line.
			at += t.delay;
			t.delay = 0f; t.elapsedDelay = 0f;
			if (at < 0f) at = 0f;
			items.Add(new Item { start = at, tween = t, order = items.Count });
			sorted = false;
			lastTweenInsertTime = at;
			Recalculate();
		}

		internal void DoInsertCallback(float at, TweenCallback callback)
		{
			if (!CanEdit(null) || callback == null) return;
			items.Add(new Item { start = at < 0f ? 0f : at, callback = callback, order = items.Count });
			sorted = false;
			Recalculate();
		}

		internal void DoAppend(Tween t) { DoInsert(duration, t); }
		internal void DoJoin(Tween t) { DoInsert(lastTweenInsertTime, t); }
		internal void DoAppendInterval(float interval) { if (CanEdit(null)) { duration += interval < 0f ? 0f : interval; } }

		void Recalculate()
		{
			foreach (var item in items)
				if (item.End > duration) duration = item.End;
		}

		void Sort()
		{
			if (sorted) return;
			items.Sort((a, b) => a.start != b.start ? a.start.CompareTo(b.start) : a.order.CompareTo(b.order));
			sorted = true;
		}

		internal override bool Startup()
		{
			Sort();
			return true;
		}

		internal void KillChildren()
		{
			foreach (var item in items)
				if (item.tween != null && item.tween.active) TweenManager.KillNested(item.tween);
		}

		internal override void ApplyAt(float p, bool fireInternalCallbacks, UpdateNotice notice)
		{
			Sort();
			if (easeType != Ease.Linear || customEase != null)
				p = EaseManager.Evaluate(this, p, duration, easeOvershootOrAmplitude, easePeriod) * duration;
			if (notice == UpdateNotice.RewindStep && p <= 0f)
			{
				// Rewind: children go back to their start in reverse order, no callbacks.
				for (int i = items.Count - 1; i >= 0 && active; i--)
				{
					var t = items[i].tween;
					if (t != null && t.startupDone) t.Goto(0f, false, false);
				}
				lastPos = -1f;
				return;
			}
			// Float sums can leave a child a hair short of the end: near the end everything is finished, and stays so.
			bool atEnd = p >= duration - 1e-5f;
			if (p >= lastPos)
			{
				for (int i = 0; i < items.Count && active; i++)
				{
					var item = items[i];
					if (item.start > p && !atEnd) break;
					if (item.tween == null)
					{
						if (fireInternalCallbacks && item.start > lastPos) Fire(item.callback);
						continue;
					}
					float local = atEnd ? item.tween.FullDuration : p - item.start;
					if (local > item.tween.FullDuration) local = item.tween.FullDuration;
					if (!item.tween.startupDone || item.tween.FullPosition != local || (local >= item.tween.FullDuration && !item.tween.isComplete))
						item.tween.Goto(local, fireInternalCallbacks, fireInternalCallbacks);
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0 && active; i--)
				{
					var item = items[i];
					if (item.tween == null || !item.tween.startupDone || item.start > lastPos) continue;
					float local = p - item.start;
					if (local < 0f) local = 0f;
					if (local > item.tween.FullDuration) local = item.tween.FullDuration;
					item.tween.Goto(local, false, fireInternalCallbacks);
				}
			}
			lastPos = atEnd ? duration : p;
		}
	}
}
