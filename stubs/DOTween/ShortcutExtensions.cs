// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on Transform, Material and Component that the game calls.
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static T On<T>(T t, object target) where T : Tween { t.target = target; return t; }

		static TweenerCore<Vector3, Vector3, VectorOptions> V3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration, bool snapping)
		{
			var t = On(DOTween.To(g, s, end, duration), target);
			t.plugOptions.snapping = snapping;
			return t;
		}

		static TweenerCore<float, float, FloatOptions> F(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration, bool snapping)
		{
			var t = On(DOTween.To(g, s, end, duration), target);
			t.plugOptions.snapping = snapping;
			return t;
		}

		// ---- Transform: position ----
		public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return V3(target, () => target.position, x => target.position = x, endValue, duration, snapping); }

		public static TweenerCore<float, float, FloatOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return F(target, () => target.position.x, x => { var p = target.position; target.position = new Vector3(x, p.y, p.z); }, endValue, duration, snapping); }

		public static TweenerCore<float, float, FloatOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return F(target, () => target.position.y, y => { var p = target.position; target.position = new Vector3(p.x, y, p.z); }, endValue, duration, snapping); }

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{ return V3(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping); }

		public static TweenerCore<float, float, FloatOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{ return F(target, () => target.localPosition.x, x => { var p = target.localPosition; target.localPosition = new Vector3(x, p.y, p.z); }, endValue, duration, snapping); }

		public static TweenerCore<float, float, FloatOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{ return F(target, () => target.localPosition.y, y => { var p = target.localPosition; target.localPosition = new Vector3(p.x, y, p.z); }, endValue, duration, snapping); }

		// ---- Transform: rotation and scale ----
		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			var t = On(DOTween.To(RotationPlugin.Instance, () => target.rotation, x => target.rotation = x, endValue, duration), target);
			t.plugOptions.rotateMode = mode;
			return t;
		}

		public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			var t = On(DOTween.To(RotationPlugin.Instance, () => target.localRotation, x => target.localRotation = x, endValue, duration), target);
			t.plugOptions.rotateMode = mode;
			return t;
		}

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
		{ return V3(target, () => target.localScale, x => target.localScale = x, endValue, duration, false); }

		public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
		{ return target.DOScale(new Vector3(endValue, endValue, endValue), duration); }

		// ---- Transform: punch, shake, path ----
		/// <summary>Springs the scale out by punch and back, vibrato times, ending at the original scale.</summary>
		public static TweenerCore<Vector3, Vector3, PunchShakeOptions> DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			var t = On(DOTween.To(PunchShakePlugin.Instance, () => target.localScale, x => target.localScale = x, Vector3.zero, duration), target);
			t.plugOptions.strength = punch;
			t.plugOptions.vibrato = vibrato;
			t.plugOptions.elasticity = elasticity < 0f ? 0f : (elasticity > 1f ? 1f : elasticity);
			return t;
		}

		/// <summary>Jolts the position randomly within strength, ending at the original position.</summary>
		public static TweenerCore<Vector3, Vector3, PunchShakeOptions> DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
			float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			// The snapping argument is never used here, whereas DOTween's DOShakePosition snaps
			// the shaken position to whole values when it is true.
			var t = On(DOTween.To(PunchShakePlugin.Instance, () => target.localPosition, x => target.localPosition = x, Vector3.zero, duration), target);
			t.plugOptions.isShake = true;
			t.plugOptions.strength = strength;
			t.plugOptions.vibrato = vibrato;
			t.plugOptions.randomness = randomness;
			t.plugOptions.fadeOut = fadeOut;
			t.easeType = Ease.Linear;
			return t;
		}

		/// <summary>Moves the local position along the waypoints, from where the transform is now.</summary>
		public static TweenerCore<Vector3, Vector3[], PathOptions> DOLocalPath(this Transform target, Vector3[] path, float duration,
			PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
		{
			// The gizmoColor argument is ignored in this stub, while DOTween uses it to draw the
			// path as a gizmo in the editor's Scene view.
			var t = On(DOTween.To(PathPlugin.Instance, () => target.localPosition, x => target.localPosition = x, path ?? new Vector3[0], duration), target);
			t.plugOptions.pathType = pathType;
			t.plugOptions.mode = pathMode;
			t.plugOptions.resolution = resolution;
			t.plugOptions.isLocal = true;
			t.plugOptions.target = target;
			return t;
		}

		// ---- Material ----
		public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
		{ return On(DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration), target); }

		public static TweenerCore<Vector2, Vector2, VectorOptions> DOOffset(this Material target, Vector2 endValue, float duration)
		{ return On(DOTween.To(() => target.mainTextureOffset, x => target.mainTextureOffset = x, endValue, duration), target); }

		// ---- Control by target ----
		public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
		public static int DOComplete(this Component target, bool withCallbacks = false) { return DOTween.Complete(target, withCallbacks); }
	}
}
