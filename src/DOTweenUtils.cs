/*
 * Adds DOTween extension methods that animate tk2d sprites, text meshes, sliced and clipped
 * sprites, camera zoom, animator frame rate and SpriteRenderer alpha. Each one builds a tween from
 * a getter and setter lambda over the live object. Each tween is tagged with its target as the id,
 * so DOTween kill or pause calls given that same object reach it. Callers get the Tweener back and
 * can chain further settings.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public static class DOTweenUtils {

	public static Tweener DOToAlpha(this tk2dTextMesh textMesh, float endValue, float duration)
	{
        // ToAlpha interpolates only the alpha channel, so any color change made elsewhere during
        // the tween keeps its RGB.
        return DOTween.ToAlpha(()=> textMesh.color, x=> textMesh.color = x, endValue, duration).SetId(textMesh);
	}

    public static Tweener DOToScale(this tk2dTextMesh textMesh, Vector3 endValue, float duration)
    {
        return DOTween.To(()=> textMesh.scale, x=> textMesh.scale = x, endValue, duration).SetId(textMesh);
    }
    
    public static Tweener DOToAlpha(this tk2dBaseSprite sprite, float endValue, float duration)
    {
        return DOTween.ToAlpha(()=> sprite.color, x=> sprite.color = x, endValue, duration).SetId(sprite);
    }
    
    public static Tweener DOToColor(this tk2dBaseSprite sprite, Color endColor, float duration)
    {
        return DOTween.To(() => sprite.color, x => sprite.color = x, endColor, duration).SetId(sprite);
    }
    
    public static Tweener DOToScale(this tk2dBaseSprite sprite, Vector3 endValue, float duration) {
        return DOTween.To(() => sprite.scale, x => sprite.scale = x, endValue, duration).SetId(sprite);
    }
    
    public static Tweener DOText(this tk2dTextMesh textMesh, string endValue, float duration, bool clearText = true) {
        // The character limit grows to fit the final string so the text mesh does not cut it off.
        // For example, maxChars 10 and a 25-character target raise it to 25.
        if (textMesh.maxChars < endValue.Length) {
            textMesh.maxChars = endValue.Length;
        }
        // With clearing, the text types in from empty. Without it, the tween starts from whatever
        // text is already shown.
        if (clearText) {
            textMesh.text = string.Empty;
        }
        return DOTween.To(()=> textMesh.text, x=> textMesh.text = x, endValue, duration).SetId(textMesh);
    }
    
    public static Tweener DODimensionsX(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        // Only one axis is tweened, so each step rebuilds the vector and rereads the other axis. A
        // concurrent change to that axis is then kept.
        return DOTween.To(()=> slicedSprite.dimensions.x, x => slicedSprite.dimensions = new Vector2(x, slicedSprite.dimensions.y), endValue, duration).SetId(slicedSprite);
    }

    public static Tweener DODimensionsY(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        return DOTween.To(() => slicedSprite.dimensions.y, y => slicedSprite.dimensions = new Vector2(slicedSprite.dimensions.x, y), endValue, duration).SetId(slicedSprite);
    }

    public static Tweener DOBorderTop(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        // SetBorder takes left, bottom, right, top, so the tweened value goes last here and second
        // in DOBorderBottom.
        return DOTween.To(() => slicedSprite.borderTop, x => slicedSprite.SetBorder(slicedSprite.borderLeft, slicedSprite.borderBottom, slicedSprite.borderRight, x), endValue, duration).SetId(slicedSprite);
    }

    public static Tweener DOBorderBottom(this tk2dSlicedSprite slicedSprite, float endValue, float duration) {
        return DOTween.To(()=> slicedSprite.borderBottom, x => slicedSprite.SetBorder(slicedSprite.borderLeft, x, slicedSprite.borderRight, slicedSprite.borderTop), endValue, duration).SetId(slicedSprite);
    }

    public static Tweener DOClipHeight(this tk2dClippedSprite clippedSprite, float endValue, float duration) {
        // Only the Y of the top-right clip corner moves, and X is reread on every step.
        return DOTween.To (() => clippedSprite.clipTopRight.y, y => clippedSprite.clipTopRight = new Vector2 (clippedSprite.clipTopRight.x, y), endValue, duration).SetId (clippedSprite);
    }

    public static Tweener DOClip(this tk2dClippedSprite clippedSprite, Vector2 endValue, float duration) {
        return DOTween.To (()=> clippedSprite.clipTopRight, x => clippedSprite.clipTopRight = x, endValue, duration).SetId(clippedSprite);
    }

	public static Tweener DOToAlpha(this SpriteRenderer renderer, float endValue, float duration){
		return DOTween.ToAlpha (()=> renderer.color, x => renderer.color = x, endValue, duration).SetId(renderer);
	}

	public static Tweener DOZoomFactor(this tk2dCamera camera, float endValue, float duration){
		return DOTween.To(() => camera.ZoomFactor, x => camera.ZoomFactor = x, endValue, duration).SetId(camera);
	}
		
	public static Tweener DOClipFps(this tk2dSpriteAnimator animator, float endValue, float duration){
		return DOTween.To(()=> animator.ClipFps, x => animator.ClipFps = x, endValue, duration).SetId(animator);
	}
	
}
