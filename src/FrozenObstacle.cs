/*
 * Acts as an ice obstacle tied to one frozen creature, breaking when a trigger collider tagged
 * "Creature" or "MonsterRoar" enters it. A creature hit kills that creature, plays a hit effect,
 * an ice-break sound and a break effect, then calls Clear. A roar plays only the break effect
 * before Clear. Clear kills the assigned frozen creature and deactivates the obstacle, so
 * AssignFrozenCreature must run first or the obstacle stays active after breaking.
 */
using UnityEngine;

public class FrozenObstacle : MonoBehaviour {
	public Collider2D obstacleCollider;
	public tk2dBaseSprite obstacleSprite;
	public Transform thisTransform;

	private Creature frozenCreature;

	public void AssignFrozenCreature(Creature creature) {
		frozenCreature = creature;
	}

	public void Show() {
		gameObject.SetActiveWithCheck(true);
	}

	private void OnTriggerEnter2D(Collider2D coll) {
		if (coll.CompareTag("Creature")) {
			var creature = coll.gameObject.GetComponent<Creature>();
			if (creature!=null) {
				creature.Die();

				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.Creature_Hit,
				                                                  creature.Transform.position,
				                                                  Quaternion.LookRotation(
					creature.Transform.position - this.thisTransform.position));

				MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.ICE_BREAK, false, 1);

				// The break effect faces from the creature toward the obstacle, with Vector3.back
				// as its up axis.
				MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.FreezeObstacle_Break,
				                                                  this.thisTransform.position,
				                                                  Quaternion.LookRotation(
					                                                  this.thisTransform.position - creature.Transform.position, Vector3.back));

				Clear();
			}
		} else if (coll.CompareTag("MonsterRoar")) {
			MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.FreezeObstacle_Break,
			                                                  this.thisTransform.position,
			                                                  Quaternion.LookRotation(
				                                                  this.thisTransform.position - coll.transform.position, Vector3.back));

			Clear();
		}
	}

	public void SetSpriteScale(Vector3 scale) {
		obstacleSprite.scale = scale;
	}

	/// <summary>
	/// With no creature assigned this does nothing; nulling the field makes later calls no-ops, so
	/// the frozen creature dies at most once.
	/// </summary>
	public void Clear() {
		if (frozenCreature != null) {
			frozenCreature.Die();
			gameObject.SetActiveWithCheck(false);
			frozenCreature = null;
		}
	}
}
