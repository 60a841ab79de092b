/*
 * Spreads one clamped 0–1 value across several bars, each filling its own equal slice in turn.
 */
using UnityEngine;

public class tk2dUIMultipleProgressBar : MonoBehaviour
{
	public tk2dUIProgressBar[] progressBars;
	[SerializeField] private float percent;

	void Start() {
		Value = percent;
	}

	public float Value
	{
		get
		{
			return percent;
		}
		set
		{
			percent = Mathf.Clamp01(value);
			if(Application.isPlaying) {
				for(int i = 0; i < progressBars.Length; i++) {
					// With 4 bars, bar 0 covers 0.75–1 and bar 3 covers 0–0.25. A value of 0.6
					// fills bars 3 and 2 and sets bar 1 to 0.4.
					float max = 1 - (i * 1.0f / progressBars.Length);
					float min = max - 1.0f / progressBars.Length;

					if(percent >= max) {
						progressBars[i].Value = 1;
					} else if(percent <= min) {
						progressBars[i].Value = 0;
					} else {
						progressBars[i].Value = Mathf.InverseLerp(min, max, percent);
					}
				}
			}
		}
	}
}
