// Stand-in for DOTween (DG.Tweening): namespace DOTweenExtension, the tween helpers the game imports for components.
// (The game's own DOTweenUtils holds its tk2d DO* shortcuts; this namespace only adds what they don't.)
using DG.Tweening;
using UnityEngine;

namespace DOTweenExtension
{
	public static class ComponentTweenExtensions
	{
		/// <summary>True while a live tween has this component as its id or target.</summary>
		public static bool IsTweening(this Component target, bool alsoCheckIfIsPlaying = false)
		{
			return DOTween.IsTweening(target, alsoCheckIfIsPlaying);
		}
	}
}
