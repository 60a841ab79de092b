// Stand-in for 2D Toolkit (tk2d): sprite collections and sprite definitions (names and sizes, no textures).
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of a collection: its name and its size in world units (nothing is drawn).</summary>
public class tk2dSpriteDefinition
{
	/// <summary>Size given to sprites a collection registers on demand.</summary>
	public static readonly Vector2 DefaultSize = new Vector2(32f, 32f);

	public string name;
	/// <summary>Size in world units.</summary>
	public Vector2 size = DefaultSize;

	/// <summary>Local bounds of the sprite, centred on its origin.</summary>
	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(size.x, size.y, 0f)); }
}

/// <summary>
/// A named list of sprite definitions. The art isn't here, so a collection registers a sprite the
/// first time a sprite asks for its name (see GetOrAddSpriteId); a host may also add sprites with sizes.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	static tk2dSpriteCollectionData shared;

	public string spriteCollectionName;
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	[System.NonSerialized] readonly Dictionary<string, int> idByName = new Dictionary<string, int>();

	/// <summary>Collection used by sprites that were never given one (created on first use).</summary>
	public static tk2dSpriteCollectionData Shared
	{
		get
		{
			if (shared == null) { shared = Create("default"); }
			return shared;
		}
	}

	/// <summary>Host helper: a new collection on its own GameObject holding the given sprite names.</summary>
	public static tk2dSpriteCollectionData Create(string name, params string[] spriteNames)
	{
		var go = new GameObject(name);
		var data = go.AddComponent<tk2dSpriteCollectionData>();
		data.spriteCollectionName = name;
		foreach (string spriteName in spriteNames) { data.AddSprite(spriteName, tk2dSpriteDefinition.DefaultSize); }
		return data;
	}

	/// <summary>Adds (or resizes) a sprite and returns its id.</summary>
	public int AddSprite(string spriteName, Vector2 size)
	{
		int id = GetSpriteIdByName(spriteName, -1);
		if (id < 0)
		{
			id = spriteDefinitions.Length;
			System.Array.Resize(ref spriteDefinitions, id + 1);
			spriteDefinitions[id] = new tk2dSpriteDefinition { name = spriteName };
			idByName[spriteName] = id;
		}
		spriteDefinitions[id].size = size;
		return id;
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (name == null) { return defaultValue; }
		int id;
		if (idByName.TryGetValue(name, out id) && id < spriteDefinitions.Length && spriteDefinitions[id] != null && spriteDefinitions[id].name == name) { return id; }
		for (int i = 0; i < spriteDefinitions.Length; i++)
		{
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
			{
				idByName[name] = i;
				return i;
			}
		}
		return defaultValue;
	}

	/// <summary>Id of the named sprite, registering it with the default size if the collection lacks it.</summary>
	public int GetOrAddSpriteId(string name)
	{
		int id = GetSpriteIdByName(name, -1);
		return id >= 0 ? id : AddSprite(name, tk2dSpriteDefinition.DefaultSize);
	}

	public bool IsValidSpriteId(int id) { return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null; }
}
