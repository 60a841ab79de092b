/*
 * For a creature passed to HitCreature, freezes it and places a pooled frozen obstacle over it
 * with a random rotation, sized by the creature's frozenScale and linked to that creature.
 */
using UnityEngine;

public class MonsterFreezeWaveEffect : MonsterRoarEffect
{
	protected override void HitCreature(Creature creature)
	{
		creature.Freeze();
		
		GameObject frozenObjectGameObject = MonoSingleton<ObjectPoolManager>.Instance.RequestObject("FrozenObstacle");
		
		FrozenObstacle frozenObstacle = frozenObjectGameObject.GetComponent<FrozenObstacle>();
		frozenObjectGameObject.transform.position = creature.Transform.position;
		frozenObjectGameObject.transform.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		frozenObstacle.SetSpriteScale(creature.frozenScale);
		frozenObstacle.AssignFrozenCreature(creature);
		frozenObstacle.Show();
	}
}
