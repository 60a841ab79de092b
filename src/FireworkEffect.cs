/*
 * Replays a firework particle system forever at random 1.5 to 3 second gaps, with a sound only
 * when playSound is set and the audio manager is ready.
 */
using UnityEngine;
using System.Collections;

public class FireworkEffect : MonoBehaviour
{
	public ParticleSystem firework;
	public bool playSound;

	private void Start()
	{
		StartCoroutine(FireworkDelay());
	}

	private IEnumerator FireworkDelay()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(1.5f, 3f));
			firework.Play();

			if(playSound && MonoSingleton<AudioManager>.Instance.IsAudioManagerReady)
			{
				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.CNY_SPECIAL_FIREWORK);
			}
		}
	}
}
