// Stand-in for DOTween (DG.Tweening): the plug-in base (ABSTweenPlugin), plug-in options and the value plug-ins.
using System;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Core
{
	/// <summary>
	/// Computes a tween's values. The tweener calls, on start: ConvertToStartValue (from the getter),
	/// SetRelativeEndValue when relative (changeValue holds the given amount then), SetChangeValue and,
	/// when speed based, GetSpeedBasedDuration; SetFrom on From(); EvaluateAndApply on every step.
	/// </summary>
	public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct
	{
		public abstract void Reset(TweenerCore<T1, T2, TPlugOptions> t);
		public abstract void SetFrom(TweenerCore<T1, T2, TPlugOptions> t, bool isRelative);
		public abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);
		public abstract void SetRelativeEndValue(TweenerCore<T1, T2, TPlugOptions> t);
		public abstract void SetChangeValue(TweenerCore<T1, T2, TPlugOptions> t);
		public abstract float GetSpeedBasedDuration(TPlugOptions options, float unitsXSecond, T2 changeValue);
		public abstract void EvaluateAndApply(TPlugOptions options, Tween t, bool isRelative, DOGetter<T1> getter, DOSetter<T1> setter,
			float elapsed, T2 startValue, T2 changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice);
	}
}

namespace DG.Tweening.Plugins.Options
{
	public struct NoOptions { }
	public struct FloatOptions { public bool snapping; }
	/// <summary>
	/// This stub's VectorOptions has only snapping. DOTween's also carries an axis constraint, so a
	/// vector tween here always moves every axis.
	/// </summary>
	public struct VectorOptions { public bool snapping; }
	public struct ColorOptions { public bool alphaOnly; }
	/// <summary>
	/// This stub's StringOptions is empty. DOTween's holds the rich-text and scramble settings, so
	/// a string tween here always types plain characters and never scrambles them.
	/// </summary>
	public struct StringOptions { }
	/// <summary>
	/// Only rotateMode is kept here. DOTween's QuaternionOptions also has an axis constraint and an
	/// up vector, which this stub never reads.
	/// </summary>
	public struct QuaternionOptions { public RotateMode rotateMode; }

	/// <summary>Punch (springs around the start) or shake (random jolts), both fading back to the start value.</summary>
	public struct PunchShakeOptions
	{
		public bool isShake, fadeOut;
		public Vector3 strength;
		public int vibrato;
		public float elasticity, randomness;
		internal Vector3[] jolts;
	}

	public struct PathOptions
	{
		public PathType pathType;
		public PathMode mode;
		public int resolution;
		public bool isLocal, hasLookAt;
		public float lookAhead;
		public Vector3 forward, up;
		public Transform target;
		internal Vector3[] samples;     // points along the path, start included
		internal float[] lengths;       // cumulative length at each sample
	}
}

namespace DG.Tweening.Plugins
{
	/// <summary>A plug-in for values that add, subtract and scale linearly.</summary>
	public abstract class LinearPlugin<T, TOptions> : ABSTweenPlugin<T, T, TOptions> where TOptions : struct
	{
		protected abstract T Add(T a, T b);
		protected abstract T Sub(T a, T b);
		protected abstract T Mul(T a, float f);
		protected abstract float Length(T a);
		protected virtual void Apply(TOptions options, DOGetter<T> getter, DOSetter<T> setter, T value) { setter(value); }

		public override void Reset(TweenerCore<T, T, TOptions> t) { }
		public override void SetFrom(TweenerCore<T, T, TOptions> t, bool isRelative)
		{
			T given = t.endValue;
			t.endValue = t.getter();
			t.startValue = isRelative ? Add(t.endValue, given) : given;
			Apply(t.plugOptions, t.getter, t.setter, t.startValue);
		}
		public override T ConvertToStartValue(TweenerCore<T, T, TOptions> t, T value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<T, T, TOptions> t) { t.endValue = Add(t.startValue, t.changeValue); }
		public override void SetChangeValue(TweenerCore<T, T, TOptions> t) { t.changeValue = Sub(t.endValue, t.startValue); }
		public override float GetSpeedBasedDuration(TOptions options, float unitsXSecond, T changeValue)
		{
			return unitsXSecond <= 0f ? 0f : Length(changeValue) / unitsXSecond;
		}
		public override void EvaluateAndApply(TOptions options, Tween t, bool isRelative, DOGetter<T> getter, DOSetter<T> setter,
			float elapsed, T startValue, T changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice)
		{
			if (t.loopType == LoopType.Incremental && t.IncrementalLoops > 0)
				startValue = Add(startValue, Mul(changeValue, t.IncrementalLoops));
			float e = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			Apply(options, getter, setter, Add(startValue, Mul(changeValue, e)));
		}
	}

	public sealed class FloatPlugin : LinearPlugin<float, FloatOptions>
	{
		public static readonly FloatPlugin Instance = new FloatPlugin();
		protected override float Add(float a, float b) { return a + b; }
		protected override float Sub(float a, float b) { return a - b; }
		protected override float Mul(float a, float f) { return a * f; }
		protected override float Length(float a) { return Math.Abs(a); }
		protected override void Apply(FloatOptions o, DOGetter<float> getter, DOSetter<float> setter, float v)
		{ setter(o.snapping ? (float)Math.Round(v) : v); }
	}

	public sealed class IntPlugin : LinearPlugin<int, NoOptions>
	{
		public static readonly IntPlugin Instance = new IntPlugin();
		protected override int Add(int a, int b) { return a + b; }
		protected override int Sub(int a, int b) { return a - b; }
		protected override int Mul(int a, float f) { return (int)Math.Round(a * f); }
		protected override float Length(int a) { return Math.Abs(a); }
	}

	public sealed class Vector2Plugin : LinearPlugin<Vector2, VectorOptions>
	{
		public static readonly Vector2Plugin Instance = new Vector2Plugin();
		protected override Vector2 Add(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		protected override Vector2 Sub(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		protected override Vector2 Mul(Vector2 a, float f) { return new Vector2(a.x * f, a.y * f); }
		protected override float Length(Vector2 a) { return (float)Math.Sqrt(a.x * a.x + a.y * a.y); }
		protected override void Apply(VectorOptions o, DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 v)
		{ setter(o.snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v); }
	}

	public sealed class Vector3Plugin : LinearPlugin<Vector3, VectorOptions>
	{
		public static readonly Vector3Plugin Instance = new Vector3Plugin();
		protected override Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		protected override Vector3 Sub(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		protected override Vector3 Mul(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		protected override float Length(Vector3 a) { return (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z); }
		protected override void Apply(VectorOptions o, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 v)
		{ setter(o.snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v); }
	}

	public sealed class ColorPlugin : LinearPlugin<Color, ColorOptions>
	{
		public static readonly ColorPlugin Instance = new ColorPlugin();
		protected override Color Add(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
		protected override Color Sub(Color a, Color b) { return new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a); }
		protected override Color Mul(Color a, float f) { return new Color(a.r * f, a.g * f, a.b * f, a.a * f); }
		protected override float Length(Color a) { return (float)Math.Sqrt(a.r * a.r + a.g * a.g + a.b * a.b + a.a * a.a); }

		public override void SetFrom(TweenerCore<Color, Color, ColorOptions> t, bool isRelative)
		{
			if (t.plugOptions.alphaOnly) { Color c = t.getter(); t.endValue = new Color(c.r, c.g, c.b, t.endValue.a); }
			base.SetFrom(t, isRelative);
		}
		public override void SetChangeValue(TweenerCore<Color, Color, ColorOptions> t)
		{
			base.SetChangeValue(t);
			if (t.plugOptions.alphaOnly) t.changeValue = new Color(0f, 0f, 0f, t.changeValue.a);
		}
		protected override void Apply(ColorOptions o, DOGetter<Color> getter, DOSetter<Color> setter, Color v)
		{
			// Alpha-only tweens keep whatever RGB the target has now.
			if (o.alphaOnly) { Color c = getter(); setter(new Color(c.r, c.g, c.b, v.a)); }
			else setter(v);
		}
	}

	/// <summary>Writes the end text over the start text, one more character as the tween goes on.</summary>
	public sealed class StringPlugin : ABSTweenPlugin<string, string, StringOptions>
	{
		public static readonly StringPlugin Instance = new StringPlugin();
		public override void Reset(TweenerCore<string, string, StringOptions> t) { }
		public override void SetFrom(TweenerCore<string, string, StringOptions> t, bool isRelative)
		{
			string given = t.endValue;
			t.endValue = t.getter() ?? string.Empty;
			t.startValue = given;
			t.setter(given);
		}
		public override string ConvertToStartValue(TweenerCore<string, string, StringOptions> t, string value) { return value ?? string.Empty; }
		public override void SetRelativeEndValue(TweenerCore<string, string, StringOptions> t) { t.endValue = t.startValue + t.changeValue; }
		public override void SetChangeValue(TweenerCore<string, string, StringOptions> t) { t.changeValue = t.endValue; }
		public override float GetSpeedBasedDuration(StringOptions options, float unitsXSecond, string changeValue)
		{
			return unitsXSecond <= 0f ? 0f : (changeValue ?? string.Empty).Length / unitsXSecond;
		}
		public override void EvaluateAndApply(StringOptions options, Tween t, bool isRelative, DOGetter<string> getter, DOSetter<string> setter,
			float elapsed, string startValue, string changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice)
		{
			string end = changeValue ?? string.Empty, start = startValue ?? string.Empty;
			float e = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			int n = (int)Math.Round(end.Length * Math.Max(0f, Math.Min(1f, e)));
			setter(end.Substring(0, n) + (start.Length > n ? start.Substring(n) : string.Empty));
		}
	}

	/// <summary>Rotations tweened as euler angles (the end value is given in degrees).</summary>
	public sealed class RotationPlugin : ABSTweenPlugin<Quaternion, Vector3, QuaternionOptions>
	{
		public static readonly RotationPlugin Instance = new RotationPlugin();
		public override void Reset(TweenerCore<Quaternion, Vector3, QuaternionOptions> t) { }
		public override void SetFrom(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, bool isRelative)
		{
			Vector3 given = t.endValue;
			t.endValue = t.getter().eulerAngles;
			t.startValue = isRelative || IsAdd(t.plugOptions) ? t.endValue + given : given;
			t.setter(Quaternion.Euler(t.startValue));
		}
		public override Vector3 ConvertToStartValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value) { return value.eulerAngles; }
		public override void SetRelativeEndValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t) { t.endValue = t.startValue + t.changeValue; }
		public override void SetChangeValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
		{
			if (IsAdd(t.plugOptions) && !t.isRelative && !t.isFrom) { t.changeValue = t.endValue; t.endValue = t.startValue + t.endValue; return; }
			Vector3 c = t.endValue - t.startValue;
			if (t.plugOptions.rotateMode == RotateMode.Fast && !t.isRelative)
				c = new Vector3(Shortest(c.x), Shortest(c.y), Shortest(c.z));
			t.changeValue = c;
		}
		public override float GetSpeedBasedDuration(QuaternionOptions options, float unitsXSecond, Vector3 changeValue)
		{
			return unitsXSecond <= 0f ? 0f : changeValue.magnitude / unitsXSecond;
		}
		public override void EvaluateAndApply(QuaternionOptions options, Tween t, bool isRelative, DOGetter<Quaternion> getter, DOSetter<Quaternion> setter,
			float elapsed, Vector3 startValue, Vector3 changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice)
		{
			if (t.loopType == LoopType.Incremental && t.IncrementalLoops > 0) startValue += changeValue * t.IncrementalLoops;
			float e = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			setter(Quaternion.Euler(startValue + changeValue * e));
		}

		static bool IsAdd(QuaternionOptions o) { return o.rotateMode == RotateMode.WorldAxisAdd || o.rotateMode == RotateMode.LocalAxisAdd; }
		static float Shortest(float a)
		{
			a %= 360f;
			if (a > 180f) a -= 360f; else if (a < -180f) a += 360f;
			return a;
		}
	}

	/// <summary>Punch and shake: start and end at the current value, moving around it in between.</summary>
	public sealed class PunchShakePlugin : ABSTweenPlugin<Vector3, Vector3, PunchShakeOptions>
	{
		public static readonly PunchShakePlugin Instance = new PunchShakePlugin();
		public override void Reset(TweenerCore<Vector3, Vector3, PunchShakeOptions> t) { }
		public override void SetFrom(TweenerCore<Vector3, Vector3, PunchShakeOptions> t, bool isRelative) { }
		public override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, PunchShakeOptions> t, Vector3 value) { return value; }
		public override void SetRelativeEndValue(TweenerCore<Vector3, Vector3, PunchShakeOptions> t) { t.endValue = t.startValue; }
		public override void SetChangeValue(TweenerCore<Vector3, Vector3, PunchShakeOptions> t)
		{
			t.endValue = t.startValue;
			t.changeValue = Vector3.zero;
			var o = t.plugOptions;
			if (!o.isShake) return;
			// Shakes pick their jolts up front: random directions within the strength, fading if asked.
			int n = Math.Max(2, (int)Math.Round(o.vibrato * t.duration));
			o.jolts = new Vector3[n + 1];
			for (int i = 0; i < n; i++)
			{
				float fade = o.fadeOut ? 1f - (float)i / n : 1f;
				// Jolt directions are drawn uniformly inside the strength box, and the randomness
				// field is never read. DOTween uses randomness, in degrees, to turn each jolt's
				// direction.
				var dir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
				o.jolts[i] = new Vector3(dir.x * o.strength.x, dir.y * o.strength.y, dir.z * o.strength.z) * fade;
			}
			o.jolts[n] = Vector3.zero;
			t.plugOptions = o;
		}
		public override float GetSpeedBasedDuration(PunchShakeOptions options, float unitsXSecond, Vector3 changeValue) { return unitsXSecond; }
		public override void EvaluateAndApply(PunchShakeOptions o, Tween t, bool isRelative, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
			float elapsed, Vector3 startValue, Vector3 changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice)
		{
			float p = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			if (p >= 1f || duration <= 0f) { setter(startValue); return; }
			if (p < 0f) p = 0f;
			Vector3 offset;
			if (o.isShake && o.jolts != null)
			{
				float f = p * (o.jolts.Length - 1);
				int i = (int)f;
				Vector3 from = i == 0 ? Vector3.zero : o.jolts[i - 1];
				offset = Vector3.Lerp(from, o.jolts[i], f - i);
			}
			else
			{
				// A damped spring: swings past the start by elasticity, dying out by the end.
				float s = (float)Math.Sin(p * Math.PI * Math.Max(1, o.vibrato));
				if (s < 0f) s *= o.elasticity;
				offset = o.strength * (s * (1f - p));
			}
			setter(startValue + offset);
		}
	}

	/// <summary>Moves along waypoints (linear or Catmull-Rom) at a constant speed, starting from the current position.</summary>
	public sealed class PathPlugin : ABSTweenPlugin<Vector3, Vector3[], PathOptions>
	{
		public static readonly PathPlugin Instance = new PathPlugin();
		public override void Reset(TweenerCore<Vector3, Vector3[], PathOptions> t) { }
		public override void SetFrom(TweenerCore<Vector3, Vector3[], PathOptions> t, bool isRelative) { }
		public override Vector3[] ConvertToStartValue(TweenerCore<Vector3, Vector3[], PathOptions> t, Vector3 value) { return new[] { value }; }
		public override void SetRelativeEndValue(TweenerCore<Vector3, Vector3[], PathOptions> t)
		{
			Vector3 from = t.startValue[0];
			var pts = new Vector3[t.changeValue.Length];
			for (int i = 0; i < pts.Length; i++) pts[i] = t.changeValue[i] + from;
			t.endValue = pts;
		}
		public override void SetChangeValue(TweenerCore<Vector3, Vector3[], PathOptions> t)
		{
			var wp = new System.Collections.Generic.List<Vector3> { t.startValue[0] };
			foreach (var p in t.endValue) if (p != wp[wp.Count - 1]) wp.Add(p);
			t.changeValue = wp.ToArray();
			var o = t.plugOptions;
			int perSegment = o.pathType == PathType.Linear ? 1 : Math.Max(2, o.resolution);
			int segs = Math.Max(1, wp.Count - 1);
			o.samples = new Vector3[segs * perSegment + 1];
			o.lengths = new float[o.samples.Length];
			for (int s = 0; s < segs; s++)
				for (int k = 0; k < perSegment; k++)
					o.samples[s * perSegment + k] = Point(wp, s, (float)k / perSegment, o.pathType);
			o.samples[o.samples.Length - 1] = wp[wp.Count - 1];
			for (int i = 1; i < o.samples.Length; i++)
				o.lengths[i] = o.lengths[i - 1] + (o.samples[i] - o.samples[i - 1]).magnitude;
			t.plugOptions = o;
		}
		public override float GetSpeedBasedDuration(PathOptions options, float unitsXSecond, Vector3[] changeValue)
		{
			float len = options.lengths == null ? 0f : options.lengths[options.lengths.Length - 1];
			return unitsXSecond <= 0f ? 0f : len / unitsXSecond;
		}
		public override void EvaluateAndApply(PathOptions o, Tween t, bool isRelative, DOGetter<Vector3> getter, DOSetter<Vector3> setter,
			float elapsed, Vector3[] startValue, Vector3[] changeValue, float duration, bool usingInversePosition, UpdateNotice updateNotice)
		{
			float e = EaseManager.Evaluate(t, elapsed, duration, t.easeOvershootOrAmplitude, t.easePeriod);
			Vector3 pos = At(o, e);
			setter(pos);
			if (o.hasLookAt && o.target != null)
			{
				// Faces the point a little further along the path (2D: a turn around z).
				Vector3 dir = At(o, Math.Min(1f, e + Math.Max(0.0001f, o.lookAhead))) - pos;
				if (dir.sqrMagnitude < 1e-8f) return;
				// Path mode, forward and up are ignored in this stub. The target is always turned
				// around z toward the next point, using only its x and y. DOTween orients the
				// target according to the path mode instead, including a full 3D look-at.
				float angle = (float)(Math.Atan2(dir.y, dir.x) * 180.0 / Math.PI);
				Vector3 euler = o.isLocal ? o.target.localEulerAngles : o.target.eulerAngles;
				euler = new Vector3(euler.x, euler.y, angle);
				if (o.isLocal) o.target.localEulerAngles = euler; else o.target.eulerAngles = euler;
			}
		}

		static Vector3 At(PathOptions o, float e)
		{
			if (o.samples == null || o.samples.Length == 0) return Vector3.zero;
			float total = o.lengths[o.lengths.Length - 1];
			if (total <= 0f || e <= 0f) return o.samples[0];
			if (e >= 1f) return o.samples[o.samples.Length - 1];
			float d = e * total;
			int i = Array.BinarySearch(o.lengths, d);
			if (i >= 0) return o.samples[i];
			i = ~i;
			float seg = o.lengths[i] - o.lengths[i - 1];
			return Vector3.Lerp(o.samples[i - 1], o.samples[i], seg <= 0f ? 0f : (d - o.lengths[i - 1]) / seg);
		}

		static Vector3 Point(System.Collections.Generic.List<Vector3> wp, int seg, float u, PathType type)
		{
			Vector3 p1 = wp[seg], p2 = wp[Math.Min(seg + 1, wp.Count - 1)];
			if (type == PathType.Linear) return Vector3.Lerp(p1, p2, u);
			Vector3 p0 = seg > 0 ? wp[seg - 1] : p1 + (p1 - p2);
			Vector3 p3 = seg + 2 < wp.Count ? wp[seg + 2] : p2 + (p2 - p1);
			float u2 = u * u, u3 = u2 * u;
			return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
		}
	}
}
