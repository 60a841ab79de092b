using System;
using UnityEngine;

/// <summary>
/// Maps a 0..1 cooldown ratio onto the clip range between the bottom and top margins, so ratio 0
/// clips at bottomMarginClip and ratio 1 at 1 - topMarginClip.
/// </summary>
public class CooldownProgressBar : ClippedProgressBar {
    // variables
    private float actualClipHeightRatio;
    public float topMarginClip = 0.03f; // visually larger than margin value
    public float bottomMarginClip = 0.07f; // need to subtract 'topMargin' for compensation

    // functions
    private void Awake() {
        // compensate bottom margin size by subtracting 'topMargin' size
        actualClipHeightRatio = (1f - topMarginClip - bottomMarginClip);
        SetBarValueHeight(1f - topMarginClip);
    }

    // setting cooldown value
    public void UpdateProgressBar(float ratio) {
        ratio = (float)Math.Round(ratio, 2); // by floating point error, animation stops abruptly upon completion

        // With default margins the usable span is 0.9, so ratio 0.5 gives 0.07 + 0.45 = 0.52.
        float actualBarRatio = actualClipHeightRatio * ratio;
        SetBarValueHeight(bottomMarginClip + actualBarRatio);
    }

    /// <summary>
    /// Returns the tween unstarted by this class so the caller can sequence or kill it; the target
    /// is computed the same way as UpdateProgressBar.
    /// </summary>
    public DG.Tweening.Tween ResetCooldownTween(float ratio, float duration) {
        ratio = (float)Math.Round(ratio, 2); // by floating point error, animation stops abruptly upon completion

        float actualBarRatio = actualClipHeightRatio * ratio;

        return DOTweenUtils.DOClipHeight(clippedSpriteBar, actualBarRatio + bottomMarginClip, duration);
    }
}
