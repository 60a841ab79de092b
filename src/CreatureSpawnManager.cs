using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Puts creatures on the field from object pools: a player crab where the player taps, and the
/// creatures of every auto-spawning slot (queens, special creatures) through one AutoSpawnCreature
/// each. Keeps the list of creatures on the field. A slot whose creature data has no prefab gets a
/// plain creature made from a template.
/// </summary>
public class CreatureSpawnManager : MonoSingleton<CreatureSpawnManager>
{
	private const float CREATURE_POSITION_GAP = -0.0001f;
	private const int MAX_CREATURE_POSITION_COUNT = 10000;

	/// <summary>Parent of pooled creatures; the game's creatures container, or this object, when unset.</summary>
	public Transform creaturesContainer;
	/// <summary>Where auto-spawned creatures appear; a strip along the bottom of the field when unset.</summary>
	public Area autoSpawnArea;
	public Vector3 defaultAutoSpawnPosition = new Vector3(0f, -700f, 0f);
	public float defaultAutoSpawnWidth = 800f;
	public float defaultAutoSpawnHeight = 200f;
	/// <summary>Creature used for slots whose data has no prefab; built when unset.</summary>
	public GameObject defaultCreaturePrefab;
	public float defaultCreatureRadius = 40f;
	public int initialPoolSize = 10;
	/// <summary>Whether spawn effects play (off while power saving).</summary>
	public bool hasEffect = true;

	public List<Creature> allActiveCreatures = new List<Creature>();

	private readonly Dictionary<string, ObjectPool> creaturePools = new Dictionary<string, ObjectPool>();
	private readonly List<AutoSpawnCreature> autoSpawns = new List<AutoSpawnCreature>();
	private InputManager subscribedInputManager;
	private int creaturePositionCounter;

	void Start()
	{
		subscribedInputManager = MonoSingleton<InputManager>.Instance;
		subscribedInputManager.OnTap += TapHandler;
	}

	void OnDestroy()
	{
		if (subscribedInputManager != null)
		{
			subscribedInputManager.OnTap -= TapHandler;
			subscribedInputManager = null;
		}
	}

	/// <summary>
	/// Redoes the creature systems' totals (queens' DPS, crabs' average damage) once a frame when
	/// their slots changed without it, e.g. after the queens were rebuilt at a prestige.
	/// </summary>
	void LateUpdate()
	{
		AutoCreatureSystem.Instance.RecalculateTotalsIfRequired();
		if (PlayerCreatureSystem.IsInstanceReady)
		{
			PlayerCreatureSystem.Instance.RecalculateTotalsIfRequired();
		}
	}

	/// <summary>A tap on the field sends one of the player's unlocked crabs from that point.</summary>
	void TapHandler(Vector3 tapPosition)
	{
		if (MonoSingleton<GameManager>.isInstanceReady && MonoSingleton<GameManager>.Instance.CurrentGameState != GameManager.GameState.Playing)
		{
			return;
		}
		SpawnTappedCreature(tapPosition);
	}

	/// <summary>Sends a crab picked by PlayerCreatureSystem from position; null while none is unlocked.</summary>
	public Creature SpawnTappedCreature(Vector3 position)
	{
		CreatureSlot slot = PlayerCreatureSystem.Instance.GetRandomCreatureSlot();
		return slot != null ? SpawnPlayerCreature(position, slot, true) : null;
	}

	/// <summary>Puts one of the slot's creatures on the field at position, headed for the monster.</summary>
	public Creature SpawnPlayerCreature(Vector3 position, CreatureSlot slot, bool playSpawnEffect)
	{
		if (slot == null)
		{
			return null;
		}
		ObjectPool pool = GetCreaturePool(slot);
		return SpawnFromPool(pool, slot, position, playSpawnEffect);
	}

	Creature SpawnFromPool(ObjectPool pool, CreatureSlot slot, Vector3 position, bool playSpawnEffect)
	{
		GameObject creatureObject = pool != null ? pool.RequestObject() : null;
		if (creatureObject == null)
		{
			return null;
		}
		Creature creature = creatureObject.GetComponent<Creature>();
		creature.OriginCreatureSlot = slot;
		if (pool.pooledObjectPrefab == defaultCreaturePrefab)
		{
			creature.spawnEffect = GetDefaultSpawnEffect(slot);
		}
		creature.Transform.position = new Vector3(position.x, position.y, GetNextSpawnedCreaturePositionZ());
		creature.Transform.eulerAngles = Vector3.zero;
		if (MonoSingleton<MonsterSystem>.isInstanceReady)
		{
			creature.RetargetMonster(MonoSingleton<MonsterSystem>.Instance.ActiveMonster, true, false);
		}
		creatureObject.SetActive(true);
		// Registered here too, as the creature's OnEnable may have run before this manager existed.
		AddActiveCreature(creature);

		if (playSpawnEffect && hasEffect)
		{
			MonoSingleton<EffectsManager>.Instance.PlayEffect(creature.spawnEffect, position);
		}
		return creature;
	}

	/// <summary>The pool of the slot's current creature (an evolved crab has its own), made on first use.</summary>
	ObjectPool GetCreaturePool(CreatureSlot slot)
	{
		string key = "Creature_" + GetCreatureKey(slot);
		ObjectPool pool;
		if (creaturePools.TryGetValue(key, out pool) && pool != null)
		{
			return pool;
		}
		ObjectPoolManager poolManager = MonoSingleton<ObjectPoolManager>.Instance;
		if (poolManager.HasPool(key) && poolManager.GetPool(key) != null)
		{
			pool = poolManager.GetPool(key);
		}
		else
		{
			pool = poolManager.CreatePool(key, GetCreaturePrefab(slot), GetCreaturesContainer(), initialPoolSize, ObjectPool.GrowMode.AutoGrow, true);
		}
		creaturePools[key] = pool;
		return pool;
	}

	/// <summary>The family's spawn effect, the queens' own for auto creatures.</summary>
	static EffectsManager.Effects GetDefaultSpawnEffect(CreatureSlot slot)
	{
		bool isAuto = slot.CreatureType == UpgradeSystem.CreatureUpgradeType.AutoCreature;
		switch (slot.CreatureFamily)
		{
			case Creature.Family.Crab:
				return isAuto ? EffectsManager.Effects.AutoCreature_Spawn_B : EffectsManager.Effects.Creature_Spawn_B;
			case Creature.Family.Lobster:
				return isAuto ? EffectsManager.Effects.AutoCreature_Spawn_C : EffectsManager.Effects.Creature_Spawn_C;
			default:
				return isAuto ? EffectsManager.Effects.AutoCreature_Spawn_A : EffectsManager.Effects.Creature_Spawn_A;
		}
	}

	static string GetCreatureKey(CreatureSlot slot)
	{
		CreatureData data = slot.CreatureData;
		return data != null && !string.IsNullOrEmpty(data.shortKey) ? data.shortKey : slot.CreatureType.ToString();
	}

	GameObject GetCreaturePrefab(CreatureSlot slot)
	{
		CreatureData data = slot.CreatureData;
		if (data != null && data.creature != null && data.creature.GetComponent<Creature>() != null)
		{
			return data.creature;
		}
		return GetDefaultCreaturePrefab();
	}

	/// <summary>An inactive creature with a body collider and sprite, tagged "Creature".</summary>
	GameObject GetDefaultCreaturePrefab()
	{
		if (defaultCreaturePrefab == null)
		{
			var template = new GameObject("CreatureTemplate");
			template.SetActive(false);
			template.transform.SetParent(transform);
			template.tag = "Creature";
			var collider = template.AddComponent<CircleCollider2D>();
			collider.radius = defaultCreatureRadius;
			collider.isTrigger = true;
			Creature creature = template.AddComponent<Creature>();
			creature.CrabCollider = collider;
			creature.sprite = template.AddComponent<tk2dSprite>();
			defaultCreaturePrefab = template;
		}
		return defaultCreaturePrefab;
	}

	Transform GetCreaturesContainer()
	{
		if (creaturesContainer == null)
		{
			Transform gameContainer = MonoSingleton<GameManager>.isInstanceReady ? MonoSingleton<GameManager>.Instance.creaturesContainer : null;
			creaturesContainer = gameContainer != null ? gameContainer : transform;
		}
		return creaturesContainer;
	}

	float GetNextSpawnedCreaturePositionZ()
	{
		float z = creaturePositionCounter * CREATURE_POSITION_GAP;
		creaturePositionCounter = (creaturePositionCounter + 1) % MAX_CREATURE_POSITION_COUNT;
		return z;
	}

	#region Auto spawns
	/// <summary>
	/// Starts the slot's creatures coming by themselves, from a pool of their own (built over
	/// frames when isAsync). The slot must be an IAutoSpawnCreatureSlot.
	/// </summary>
	public AutoSpawnCreature CreateAutoSpawn(CreatureSlot slot, bool isAsync)
	{
		var autoSpawnSlot = slot as IAutoSpawnCreatureSlot;
		if (autoSpawnSlot == null)
		{
			return null;
		}

		var spawnObject = new GameObject("AutoSpawn_" + GetCreatureKey(slot));
		spawnObject.transform.SetParent(transform);

		ObjectPool pool = spawnObject.AddComponent<ObjectPool>();
		pool.poolName = spawnObject.name;
		pool.pooledObjectPrefab = GetCreaturePrefab(slot);
		pool.poolContainer = GetCreaturesContainer();
		pool.initialSize = initialPoolSize;
		pool.growMode = ObjectPool.GrowMode.AutoGrow;
		pool.autoReturnWhenDisabled = true;
		pool.InitPool(isAsync);

		AutoSpawnCreature autoSpawn = spawnObject.AddComponent<AutoSpawnCreature>();
		autoSpawn.objectPool = pool;
		autoSpawn.slot = autoSpawnSlot;
		autoSpawn.autoSpawnArea = GetAutoSpawnArea();
		autoSpawn.spawnCreatureFunction = (position, objectPool) => SpawnFromPool(objectPool, slot, position, true);
		autoSpawns.Add(autoSpawn);
		return autoSpawn;
	}

	/// <summary>Removes every auto spawn and its pool (with the creatures it has out).</summary>
	public void DestroyAllAutoSpawns()
	{
		for (int i = 0; i < autoSpawns.Count; i++)
		{
			if (autoSpawns[i] != null)
			{
				autoSpawns[i].slot = null;
				Destroy(autoSpawns[i].gameObject);
			}
		}
		autoSpawns.Clear();
	}

	Area GetAutoSpawnArea()
	{
		if (autoSpawnArea == null)
		{
			var areaObject = new GameObject("CreatureAutoSpawnArea");
			areaObject.transform.SetParent(transform);
			areaObject.transform.position = defaultAutoSpawnPosition;
			RectangleArea area = areaObject.AddComponent<RectangleArea>();
			area.width = defaultAutoSpawnWidth;
			area.height = defaultAutoSpawnHeight;
			autoSpawnArea = area;
		}
		return autoSpawnArea;
	}
	#endregion

	#region Active creatures
	public void AddActiveCreature(Creature creature)
	{
		if (creature != null && !allActiveCreatures.Contains(creature))
		{
			allActiveCreatures.Add(creature);
		}
	}

	public void RemoveActiveCreature(Creature creature)
	{
		allActiveCreatures.Remove(creature);
	}
	#endregion

	#region King mount
	/// <summary>Moves the king mount out of the way (down behind the field) and pauses it.</summary>
	public void PlayKingMountMoveBehind()
	{
		KingMount kingMount = GetActiveKingMount();
		if (kingMount != null)
		{
			kingMount.Pause();
			kingMount.transform.DOKill();
			kingMount.transform.DOLocalMove(kingMount.uiPosition, kingMount.moveDuration).SetEase(Ease.InOutSine);
		}
	}

	/// <summary>Brings the king mount back to its centre point and lets it act again.</summary>
	public void PlayKingMountMoveCenter()
	{
		KingMount kingMount = GetActiveKingMount();
		if (kingMount != null)
		{
			kingMount.MoveToCenterPointStatic().OnComplete(kingMount.Resume);
		}
	}

	static KingMount GetActiveKingMount()
	{
		if (!MonoSingleton<KingMountManager>.isInstanceReady || !MonoSingleton<KingMountManager>.Instance.HasKingMount)
		{
			return null;
		}
		KingMount kingMount = MonoSingleton<KingMountManager>.Instance.kingMount;
		return kingMount != null && kingMount.gameObject.activeSelf ? kingMount : null;
	}
	#endregion
}
