using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A creature on the field (a crab, a queen's creature, a special or custom creature). It heads
/// for the active monster at its slot's speed, steering onto the monster's body, and on reaching
/// it deals its slot's damage (critical by chance) and is gone. Monsters can hit it back
/// (AttackedByMonster), freeze it or kill it. Pooled: dying disables it, which returns it.
/// </summary>
public class Creature : MonoBehaviour
{
	public enum Family
	{
		Krill,
		Crab,
		Lobster
	}

	public enum State
	{
		Alive,
		Disabled,
		Frozen,
		Cinematic,
		Dead
	}

	/// <summary>Seconds between steering corrections towards the monster.</summary>
	public const float RETARGET_INTERVAL = 0.25f;

	public tk2dBaseSprite sprite;
	public Collider2D CrabCollider;
	public EffectsManager.Effects spawnEffect;
	/// <summary>Scale of the ice put over the creature when it freezes.</summary>
	public Vector3 frozenScale = Vector3.one;
	/// <summary>Speed used when the creature has no slot (a scene's creature).</summary>
	public float defaultSpeed = 300f;
	/// <summary>Seconds a creature that reaches nothing lives before it leaves.</summary>
	public float maxLifetime = 8f;

	public bool hasBubbleShield;
	public bool isInvincible;
	public bool isMutated;
	public bool isClone;

	protected State currentState = State.Alive;

	private Transform cachedTransform;
	private bool isMovementEnabled = true;
	private float lifetime;
	private float nextRetargetTime;
	private readonly Dictionary<string, AttachedEffect> attachedEffects = new Dictionary<string, AttachedEffect>();

	public CreatureSlot OriginCreatureSlot { get; set; }

	public Transform Transform
	{
		get { return thisTransform; }
	}

	protected Transform thisTransform
	{
		get
		{
			if (cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public bool IsMovementEnabled
	{
		get { return isMovementEnabled; }
	}

	public float Speed
	{
		get { return OriginCreatureSlot != null && OriginCreatureSlot.FinalSpeed > 0f ? OriginCreatureSlot.FinalSpeed : defaultSpeed; }
	}

	#region Unity
	protected virtual void OnEnable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.AddActiveCreature(this);
		}
		lifetime = 0f;
		nextRetargetTime = 0f;
		EnableMovement();
		if (currentState != State.Cinematic)
		{
			currentState = State.Alive;
		}
		if (CrabCollider != null)
		{
			CrabCollider.enabled = true;
		}
		if (sprite != null)
		{
			sprite.color = isClone ? new Color(0, 0, 0, 0.5f) : Color.white;
		}
	}

	protected virtual void OnDisable()
	{
		if (MonoSingleton<CreatureSpawnManager>.isInstanceReady)
		{
			MonoSingleton<CreatureSpawnManager>.Instance.RemoveActiveCreature(this);
		}
		DisableMovement();
		RemoveAllEffects();
		isClone = false;
		hasBubbleShield = false;
		isInvincible = false;
		isMutated = false;
		if (currentState == State.Frozen)
		{
			if (CrabCollider != null)
			{
				CrabCollider.enabled = true;
			}
			EnableAnimation();
		}
	}

	protected virtual void Update()
	{
		if (!isMovementEnabled || (currentState != State.Alive && currentState != State.Cinematic))
		{
			return;
		}

		float deltaTime = Time.deltaTime;
		thisTransform.position += thisTransform.up * (Speed * deltaTime);
		lifetime += deltaTime;

		if (currentState == State.Alive)
		{
			Monster monster = GetTargetMonster();
			if (monster != null && monster.IsAlive && monster.gameObject.activeInHierarchy)
			{
				if (monster.IsPointOnBody(thisTransform.position))
				{
					HitMonster(monster);
					return;
				}
				if (lifetime >= nextRetargetTime)
				{
					nextRetargetTime = lifetime + RETARGET_INTERVAL;
					RetargetMonster(monster, false, false);
				}
			}
		}

		if (lifetime >= maxLifetime)
		{
			Die();
		}
	}
	#endregion

	#region Targeting
	/// <summary>The monster this creature fights: the coop battle's for custom creatures, else the main one.</summary>
	protected virtual Monster GetTargetMonster()
	{
		if (OriginCreatureSlot != null && OriginCreatureSlot.CreatureType == UpgradeSystem.CreatureUpgradeType.CustomCreature
			&& MonoSingleton<CoopGameManager>.isInstanceReady && MonoSingleton<CoopGameManager>.Instance.ActiveMonster != null)
		{
			return MonoSingleton<CoopGameManager>.Instance.ActiveMonster;
		}
		return MonoSingleton<MonsterSystem>.isInstanceReady ? MonoSingleton<MonsterSystem>.Instance.ActiveMonster : null;
	}

	/// <summary>
	/// Turns the creature towards the monster's body. A forced retarget aims at the part of the
	/// body across from the creature (a creature on the left aims at the left side); otherwise the
	/// creature keeps its heading unless that would miss the body, and then aims at its edge.
	/// useFakeYPosition aims at the height a boss will stand at instead of the monster's.
	/// </summary>
	public virtual void RetargetMonster(Monster monster, bool forceRetarget = false, bool useFakeYPosition = false)
	{
		if (monster == null)
		{
			return;
		}

		Vector3 bodyPosition = monster.GetBodyPosition();
		float radius = monster.GetBodyRadius();
		float targetY = bodyPosition.y;
		if (useFakeYPosition && MonoSingleton<GameManager>.Instance.bossSpawnPosition != null)
		{
			targetY = MonoSingleton<GameManager>.Instance.bossSpawnPosition.position.y + 200f;
		}

		Vector3 target;
		if (forceRetarget)
		{
			float spread = radius * 0.5f;
			target = new Vector3(Mathf.Clamp(thisTransform.position.x, bodyPosition.x - spread, bodyPosition.x + spread)
				+ Random.Range(-spread, spread) * 0.5f, targetY, thisTransform.position.z);
		}
		else
		{
			if (targetY <= thisTransform.position.y)
			{
				return;
			}
			target = MathUtils.CalculateLinearPositionAtY(thisTransform.position, thisTransform.up, targetY);
			float edge = radius * 0.8f;
			if (thisTransform.up.y > 0f && Mathf.Abs(target.x - bodyPosition.x) <= edge)
			{
				return;
			}
			target.x = Mathf.Clamp(target.x, bodyPosition.x - edge, bodyPosition.x + edge);
		}
		LookAt(target);
	}

	/// <summary>Turns the creature in the screen plane so its up points at target.</summary>
	protected void LookAt(Vector3 target)
	{
		Vector3 direction = target - thisTransform.position;
		direction.z = 0f;
		if (direction.sqrMagnitude < 1e-6f)
		{
			return;
		}
		float angle = Mathf.Atan2(-direction.x, direction.y) * Mathf.Rad2Deg;
		thisTransform.eulerAngles = new Vector3(0f, 0f, angle);
	}
	#endregion

	#region Attack
	/// <summary>Deals the slot's damage to the monster (critical by chance) and dies.</summary>
	protected virtual void HitMonster(Monster monster)
	{
		CreatureSlot slot = OriginCreatureSlot;
		BigNumber damage = slot != null ? slot.FinalDamage : BigNumber.ZERO;
		bool isCritical = false;
		if (slot != null)
		{
			if (Random.Range(0f, 100f) < slot.FinalCriticalChance)
			{
				isCritical = true;
				MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1);
				damage *= Mathf.Max(1f, slot.FinalCriticalDamageMultiplier);
				CriticalShakeCamera();
			}
			if (monster.IsBoss && slot.FinalDamageVsBoss > 0f)
			{
				damage *= 1f + slot.FinalDamageVsBoss / 100f;
			}
		}
		if (hasBubbleShield)
		{
			damage *= GetBubbleShieldMultiplier();
		}
		monster.Hit(BigNumber.Round(damage), isCritical, thisTransform.position);
		Die();
	}

	/// <summary>A short shake of the game camera for a critical hit.</summary>
	protected virtual void CriticalShakeCamera()
	{
		if (MonoSingleton<GameManager>.isInstanceReady)
		{
			Camera camera = MonoSingleton<GameManager>.Instance.gameCamera;
			if (camera != null && !DOTween.IsTweening(camera.transform))
			{
				camera.transform.DOShakePosition(0.2f, new Vector3(15f, 15f, 0f), 20, 40f);
			}
		}
	}

	/// <summary>Damage multiplier while shielded (none for a plain creature).</summary>
	protected virtual float GetBubbleShieldMultiplier()
	{
		return 1f;
	}
	#endregion

	#region Monster attacks
	/// <summary>How a monster's attack on this creature resolves.</summary>
	protected HitResult CheckHitResult()
	{
		if (isInvincible)
		{
			return HitResult.Invincible;
		}
		if (OriginCreatureSlot != null && Random.Range(0f, 100f) < OriginCreatureSlot.FinalDodgeChance)
		{
			return HitResult.Dodged;
		}
		if (hasBubbleShield)
		{
			// A shield takes one hit and breaks.
			hasBubbleShield = false;
			RemoveEffect("GeneticSplit_BubbleShield");
			return HitResult.Blocked;
		}
		return HitResult.Hit;
	}

	/// <summary>A monster attacks this creature; returns true when the attack lands (the creature dies).</summary>
	public virtual bool AttackedByMonster()
	{
		if (currentState == State.Cinematic)
		{
			return true;
		}
		if (currentState != State.Alive)
		{
			return false;
		}
		if (CheckHitResult() != HitResult.Hit)
		{
			return false;
		}
		Die();
		return true;
	}

	/// <summary>Stops the creature in ice; it stays until the ice breaks (FrozenObstacle kills it).</summary>
	public void Freeze()
	{
		if (currentState == State.Dead)
		{
			return;
		}
		currentState = State.Frozen;
		DisableMovement();
		DisableAnimation();
		if (CrabCollider != null)
		{
			CrabCollider.enabled = false;
		}
	}

	/// <summary>Takes the creature off the field; a pooled creature goes back to its pool.</summary>
	public virtual void Die()
	{
		if (currentState == State.Dead && !gameObject.activeSelf)
		{
			return;
		}
		DisableMovement();
		RemoveAllEffects();
		// Restores what freezing took, then leaves the frozen state so disabling does not redo it.
		if (currentState == State.Frozen)
		{
			if (CrabCollider != null)
			{
				CrabCollider.enabled = true;
			}
			EnableAnimation();
		}
		currentState = State.Dead;
		PooledObject pooledObject = GetComponent<PooledObject>();
		gameObject.SetActive(false);
		if (pooledObject != null)
		{
			pooledObject.ReturnObject();
		}
	}
	#endregion

	#region Movement and animation
	public void EnableMovement()
	{
		isMovementEnabled = true;
	}

	public void DisableMovement()
	{
		isMovementEnabled = false;
	}

	public virtual void EnableAnimation()
	{
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		if (animator != null)
		{
			animator.PlayFrom(0);
		}
	}

	public virtual void DisableAnimation()
	{
		tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
		if (animator != null)
		{
			animator.StopAndResetFrame();
		}
	}
	#endregion

	#region Attached effects
	/// <summary>Attaches an effect under a key; one already under that key is removed first.</summary>
	public void AttachEffect(string key, AttachedEffect effect, bool followRotation = false)
	{
		if (effect == null)
		{
			return;
		}
		RemoveEffect(key);
		effect.AttachTo(thisTransform, followRotation);
		attachedEffects[key] = effect;
	}

	public void RemoveEffect(string key)
	{
		AttachedEffect effect;
		if (attachedEffects.TryGetValue(key, out effect))
		{
			attachedEffects.Remove(key);
			if (effect != null)
			{
				effect.Remove();
			}
		}
	}

	void RemoveAllEffects()
	{
		if (attachedEffects.Count == 0)
		{
			return;
		}
		foreach (string key in new List<string>(attachedEffects.Keys))
		{
			RemoveEffect(key);
		}
	}
	#endregion
}
