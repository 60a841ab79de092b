// Stand-in for 2D Toolkit (tk2d): sprites (plain, sliced, clipped) that keep their sprite, colour, scale and shape; nothing is drawn.
using UnityEngine;

/// <summary>Base of every tk2d sprite: which sprite of which collection, colour, scale, flips.</summary>
public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft, LowerCenter, LowerRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		UpperLeft, UpperCenter, UpperRight,
	}

	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	/// <summary>Times the (absent) mesh was rebuilt: a test can see that a change was committed.</summary>
	public int BuildCount { get; private set; }

	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null) { collection = tk2dSpriteCollectionData.Shared; }
			return collection;
		}
		set { SetSprite(value, _spriteId); }
	}

	/// <summary>Definition of the current sprite (null if the id is not in the collection).</summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get { return Collection.IsValidSpriteId(_spriteId) ? Collection.spriteDefinitions[_spriteId] : null; }
	}

	/// <summary>Name of the current sprite, or null.</summary>
	public string CurrentSpriteName { get { var def = CurrentSprite; return def != null ? def.name : null; } }

	public Color color
	{
		get { return _color; }
		set { if (_color != value) { _color = value; UpdateColors(); } }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { if (_scale != value) { _scale = value; UpdateGeometry(); } }
	}

	public bool FlipY
	{
		get { return _scale.y < 0f; }
		set { scale = new Vector3(_scale.x, Mathf.Abs(_scale.y) * (value ? -1f : 1f), _scale.z); }
	}

	/// <summary>Switches to the named sprite of the current collection (registered there if missing).</summary>
	public bool SetSprite(string spriteName) { return SetSprite(Collection, spriteName); }

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		_spriteId = newSpriteId;
		Build();
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		if (newCollection == null) { newCollection = Collection; }
		if (string.IsNullOrEmpty(spriteName))
		{
			Debug.LogError("SetSprite - empty sprite name on " + name);
			return false;
		}
		SetSprite(newCollection, newCollection.GetOrAddSpriteId(spriteName));
		return true;
	}

	/// <summary>Rebuilds the sprite's (absent) mesh from its current state.</summary>
	public virtual void Build() { BuildCount++; }

	protected virtual void UpdateColors() { }

	protected virtual void UpdateGeometry() { Build(); }

	/// <summary>Pivot of an anchor as a fraction of the size (0, 0.5 or 1 on each axis).</summary>
	public static Vector2 AnchorPivot(Anchor a)
	{
		int i = (int)a;
		return new Vector2((i % 3) * 0.5f, (i / 3) * 0.5f);
	}
}

/// <summary>A plain sprite.</summary>
public class tk2dSprite : tk2dBaseSprite
{ }

/// <summary>A nine-sliced sprite stretched to a size in pixels, with borders and an anchor.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);
	[SerializeField] Anchor _anchor = Anchor.LowerLeft;

	public float borderTop = 0.2f, borderBottom = 0.2f, borderLeft = 0.2f, borderRight = 0.2f;

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { if (_dimensions != value) { _dimensions = value; UpdateGeometry(); } }
	}

	public Anchor anchor
	{
		get { return _anchor; }
		set { if (_anchor != value) { _anchor = value; UpdateGeometry(); } }
	}

	public void SetBorder(float left, float bottom, float right, float top)
	{
		borderLeft = left; borderBottom = bottom; borderRight = right; borderTop = top;
		Build();
	}
}

/// <summary>A sprite showing only its part from the lower-left corner to clipTopRight (0..1 of its size).</summary>
public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipTopRight = Vector2.one;

	public Vector2 clipTopRight
	{
		get { return _clipTopRight; }
		set { if (_clipTopRight != value) { _clipTopRight = value; Build(); } }
	}
}
