// Stand-in for DOTween (DG.Tweening): the easing curves (DG.Tweening.Core.Easing.EaseManager).
using System;

namespace DG.Tweening.Core.Easing
{
	public static class EaseManager
	{
		const float PiOver2 = (float)(Math.PI / 2);
		const float TwoPi = (float)(Math.PI * 2);

		/// <summary>Eased fraction (usually 0..1, beyond for Back/Elastic) for a tween at the given time,
		/// using its AnimationCurve when one was set.</summary>
		public static float Evaluate(Tween t, float time, float duration, float overshootOrAmplitude, float period)
		{
			if (t != null && t.customEase != null)
				return duration <= 0f ? t.customEase.Evaluate(1f) : t.customEase.Evaluate(time / duration);
			return Evaluate(t == null ? Ease.Linear : t.easeType, time, duration, overshootOrAmplitude, period);
		}

		public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
		{
			if (duration <= 0f) return 1f;
			float x = time / duration;
			// This stub clamps the fraction to 0..1 before every curve, so a time past the
			// duration gives the end value. DOTween's own ease functions work on time / duration
			// without clamping it.
			if (x <= 0f) x = 0f; else if (x >= 1f) x = 1f;
			float s = overshootOrAmplitude;
			switch (easeType)
			{
				case Ease.Unset:
				case Ease.Linear: return x;
				case Ease.InSine: return 1f - (float)Math.Cos(x * PiOver2);
				case Ease.OutSine: return (float)Math.Sin(x * PiOver2);
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
				case Ease.InQuad: return In(x, 2);
				case Ease.OutQuad: return Out(x, 2);
				case Ease.InOutQuad: return InOut(x, 2);
				case Ease.InCubic: return In(x, 3);
				case Ease.OutCubic: return Out(x, 3);
				case Ease.InOutCubic: return InOut(x, 3);
				case Ease.InQuart: return In(x, 4);
				case Ease.OutQuart: return Out(x, 4);
				case Ease.InOutQuart: return InOut(x, 4);
				case Ease.InQuint: return In(x, 5);
				case Ease.OutQuint: return Out(x, 5);
				case Ease.InOutQuint: return InOut(x, 5);
				case Ease.InExpo: return x == 0f ? 0f : (float)Math.Pow(2, 10 * x - 10);
				case Ease.OutExpo: return x == 1f ? 1f : 1f - (float)Math.Pow(2, -10 * x);
				case Ease.InOutExpo:
					if (x == 0f || x == 1f) return x;
					return x < 0.5f ? (float)Math.Pow(2, 20 * x - 10) / 2f : (2f - (float)Math.Pow(2, -20 * x + 10)) / 2f;
				case Ease.InCirc: return 1f - (float)Math.Sqrt(1 - x * x);
				case Ease.OutCirc: return (float)Math.Sqrt(1 - (x - 1) * (x - 1));
				case Ease.InOutCirc:
					return x < 0.5f
						? (1f - (float)Math.Sqrt(1 - 4 * x * x)) / 2f
						: ((float)Math.Sqrt(1 - (-2 * x + 2) * (-2 * x + 2)) + 1f) / 2f;
				case Ease.InBack: return x * x * ((s + 1) * x - s);
				case Ease.OutBack: { float u = x - 1; return u * u * ((s + 1) * u + s) + 1; }
				case Ease.InOutBack:
				{
					float s2 = s * 1.525f;
					if (x < 0.5f) { float u = 2 * x; return u * u * ((s2 + 1) * u - s2) / 2f; }
					float v = 2 * x - 2; return (v * v * ((s2 + 1) * v + s2) + 2) / 2f;
				}
				case Ease.InElastic: return InElastic(x, s, period <= 0 ? 0.3f : period);
				case Ease.OutElastic: return 1f - InElastic(1f - x, s, period <= 0 ? 0.3f : period);
				case Ease.InOutElastic:
				{
					float p = period <= 0 ? 0.45f : period;
					return x < 0.5f ? InElastic(2 * x, s, p) / 2f : 1f - InElastic(2 - 2 * x, s, p) / 2f;
				}
				case Ease.InBounce: return 1f - OutBounce(1f - x);
				case Ease.OutBounce: return OutBounce(x);
				case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1 - 2 * x)) / 2f : (1f + OutBounce(2 * x - 1)) / 2f;
				default: return x;
			}
		}

		static float In(float x, int n) { return (float)Math.Pow(x, n); }
		static float Out(float x, int n) { return 1f - (float)Math.Pow(1 - x, n); }
		static float InOut(float x, int n)
		{
			return x < 0.5f ? (float)(Math.Pow(2, n - 1) * Math.Pow(x, n)) : 1f - (float)Math.Pow(-2 * x + 2, n) / 2f;
		}

		static float InElastic(float x, float amplitude, float period)
		{
			if (x <= 0f) return 0f;
			if (x >= 1f) return 1f;
			float a = amplitude, s;
			if (a < 1f) { a = 1f; s = period / 4f; }
			else s = period / TwoPi * (float)Math.Asin(1 / a);
			float u = x - 1;
			return -(a * (float)Math.Pow(2, 10 * u) * (float)Math.Sin((u - s) * TwoPi / period));
		}

		static float OutBounce(float x)
		{
			const float n = 7.5625f, d = 2.75f;
			if (x < 1 / d) return n * x * x;
			if (x < 2 / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
			if (x < 2.5 / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
			x -= 2.625f / d; return n * x * x + 0.984375f;
		}
	}
}
