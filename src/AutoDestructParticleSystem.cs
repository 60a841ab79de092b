/*
 * Waits for a particle system and its children to finish, checking every half second from each
 * enable, then destroys or deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class AutoDestructParticleSystem : MonoBehaviour
{
	public bool OnlyDeactivate = false;
	public ParticleSystem targetParticleSystem;

	protected virtual ParticleSystem TargetParticleSystem {
		get {
			if (targetParticleSystem == null) {
				targetParticleSystem = GetComponent<ParticleSystem> ();
			}

			return targetParticleSystem;
		}
	}

	void OnEnable() {
		StartCoroutine ("CheckIfAlive");
	}

	IEnumerator CheckIfAlive() {
		while (true) {
			yield return new WaitForSeconds (0.5f);

			if (!TargetParticleSystem.IsAlive (true)) {
				if (OnlyDeactivate) {
					// Deactivating also stops this coroutine, and re-enabling the object starts a
					// fresh check.
					gameObject.SetActive (false);
				} else {
					Destroy (gameObject);
				}
				break;
			}
		}
	}
}
