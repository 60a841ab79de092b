// Stand-in for 2D Toolkit (tk2d): UI layouts (bounds boxes that move and stretch their items) and container sizers that stack child layouts.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item of a layout: a child layout, sliced sprite or object, with the edges of the parent it
/// follows (snap*) when the parent is reshaped. In a container, fixedSize items keep their size
/// along the stacking axis and the others share what is left by sizeProportion.
/// </summary>
[Serializable]
public class tk2dUILayoutItem
{
	public tk2dBaseSprite sprite;
	public tk2dUILayout layout;
	public GameObject gameObj;
	public bool snapLeft, snapRight, snapTop, snapBottom;
	public bool fixedSize;
	public float fillPercentage = -1f;
	public float sizeProportion = 1f;
	public bool inLayoutList;

	public static tk2dUILayoutItem FixedSizeLayoutItem()
	{
		return new tk2dUILayoutItem { fixedSize = true };
	}
}

/// <summary>
/// A box (bMin..bMax, local to the transform). Reshape moves its edges; items follow the edges
/// they snap to: a child layout is reshaped, a sliced sprite is resized, an object is moved.
/// </summary>
public class tk2dUILayout : MonoBehaviour
{
	public Vector3 bMin = new Vector3(0f, -1f, 0f);
	public Vector3 bMax = new Vector3(1f, 0f, 0f);
	public List<tk2dUILayoutItem> layoutItems = new List<tk2dUILayoutItem>();

	/// <summary>Raised after a reshape with the moves of the min and max edges.</summary>
	public event Action<Vector3, Vector3> OnReshape { add { tk2dHandlers.Add(this, "OnReshape", value); } remove { tk2dHandlers.Remove(this, "OnReshape", value); } }

	/// <summary>World position of the lower-left corner.</summary>
	public Vector3 GetMinBounds() { return Vector3.Min(transform.TransformPoint(bMin), transform.TransformPoint(bMax)); }

	/// <summary>World position of the upper-right corner.</summary>
	public Vector3 GetMaxBounds() { return Vector3.Max(transform.TransformPoint(bMin), transform.TransformPoint(bMax)); }

	/// <summary>Moves the min edges by dMin and the max edges by dMax (local units).</summary>
	public virtual void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
	{
		bMin += dMin;
		bMax += dMax;
		if (updateChildren)
		{
			foreach (tk2dUILayoutItem item in layoutItems)
			{
				if (item.inLayoutList) { continue; }
				Vector3 itemMin = new Vector3(
					item.snapLeft ? dMin.x : item.snapRight ? dMax.x : 0f,
					item.snapBottom ? dMin.y : item.snapTop ? dMax.y : 0f, 0f);
				Vector3 itemMax = new Vector3(
					item.snapRight ? dMax.x : item.snapLeft ? dMin.x : 0f,
					item.snapTop ? dMax.y : item.snapBottom ? dMin.y : 0f, 0f);
				ReshapeItem(item, itemMin, itemMax);
			}
		}
		var reshaped = tk2dHandlers.Get<Action<Vector3, Vector3>>(this, "OnReshape");
		if (reshaped != null) { reshaped(dMin, dMax); }
	}

	/// <summary>Moves an item's edges by dMin and dMax (in this layout's local units).</summary>
	protected static void ReshapeItem(tk2dUILayoutItem item, Vector3 dMin, Vector3 dMax)
	{
		if (item.layout != null)
		{
			item.layout.Reshape(dMin, dMax, true);
			return;
		}
		var sliced = item.sprite as tk2dSlicedSprite;
		Transform t = sliced != null ? sliced.transform : item.sprite != null ? item.sprite.transform : item.gameObj != null ? item.gameObj.transform : null;
		if (t == null) { return; }
		Vector2 pivot = sliced != null ? tk2dBaseSprite.AnchorPivot(sliced.anchor) : new Vector2(0.5f, 0.5f);
		Vector3 grow = dMax - dMin;
		if (sliced != null)
		{
			sliced.dimensions = new Vector2(sliced.dimensions.x + grow.x, sliced.dimensions.y + grow.y);
		}
		else
		{
			grow = Vector3.zero;        // plain objects only move, by the middle of the edge moves
			pivot = Vector2.zero;
			dMin = (dMin + dMax) * 0.5f;
		}
		t.localPosition += new Vector3(dMin.x + grow.x * pivot.x, dMin.y + grow.y * pivot.y, 0f);
	}
}

/// <summary>A layout whose items are child layouts arranged by the concrete container.</summary>
public abstract class tk2dUILayoutContainer : tk2dUILayout
{
	protected Vector2 innerSize = Vector2.zero;
	[NonSerialized] bool refreshing;

	/// <summary>Raised after a layout is added or removed.</summary>
	public event Action OnChangeContent { add { tk2dHandlers.Add(this, "OnChangeContent", value); } remove { tk2dHandlers.Remove(this, "OnChangeContent", value); } }

	public int ItemCount { get { return layoutItems.Count; } }

	/// <summary>Size the arranged items take, margins and spacing included.</summary>
	public Vector2 GetInnerSize() { return innerSize; }

	public tk2dUILayoutItem AddLayout(tk2dUILayout layout, tk2dUILayoutItem item)
	{
		return AddLayoutAtIndex(layout, item, layoutItems.Count);
	}

	/// <summary>Makes the layout a child of this container at the index (clamped) and lays the items out again.</summary>
	public tk2dUILayoutItem AddLayoutAtIndex(tk2dUILayout layout, tk2dUILayoutItem item, int index)
	{
		item.layout = layout;
		item.gameObj = layout.gameObject;
		item.inLayoutList = true;
		layout.transform.SetParent(transform, false);
		layoutItems.Insert(Mathf.Clamp(index, 0, layoutItems.Count), item);
		Refresh();
		ContentChanged();
		return item;
	}

	/// <summary>Takes the layout out of the container (and out of its hierarchy) and lays the rest out again.</summary>
	public void RemoveLayout(tk2dUILayout layout)
	{
		int index = layoutItems.FindIndex(i => i.layout == layout);
		if (index < 0) { return; }
		layoutItems.RemoveAt(index);
		if (layout != null) { layout.transform.SetParent(null, true); }
		Refresh();
		ContentChanged();
	}

	public override void Reshape(Vector3 dMin, Vector3 dMax, bool updateChildren)
	{
		base.Reshape(dMin, dMax, false);
		if (updateChildren) { Refresh(); }
	}

	/// <summary>Lays the items out again (reentrant calls from item reshape handlers are ignored).</summary>
	public void Refresh()
	{
		if (refreshing) { return; }
		refreshing = true;
		try { DoChildLayout(); }
		finally { refreshing = false; }
	}

	protected abstract void DoChildLayout();

	void ContentChanged()
	{
		var changed = tk2dHandlers.Get<Action>(this, "OnChangeContent");
		if (changed != null) { changed(); }
	}
}

/// <summary>
/// Stacks its child layouts top to bottom (or left to right when horizontal), spacing apart,
/// inside the margin; with expand on, each child is stretched across the other axis.
/// </summary>
public class tk2dUILayoutContainerSizer : tk2dUILayoutContainer
{
	public bool horizontal;
	public bool expand = true;
	public Vector2 margin = Vector2.zero;
	public float spacing;

	protected override void DoChildLayout()
	{
		int axis = horizontal ? 0 : 1;
		int cross = 1 - axis;
		var live = layoutItems.FindAll(i => i.layout != null);

		float available = (bMax[axis] - bMin[axis]) - 2f * margin[axis] - spacing * Mathf.Max(0, live.Count - 1);
		float fixedTotal = 0f, proportionTotal = 0f;
		foreach (var item in live)
		{
			if (item.fixedSize) { fixedTotal += item.layout.bMax[axis] - item.layout.bMin[axis]; }
			else { proportionTotal += Mathf.Max(0f, item.sizeProportion); }
		}
		float shared = Mathf.Max(0f, available - fixedTotal);

		// Vertical stacks start at the top and go down; horizontal ones start at the left.
		float cursor = horizontal ? bMin.x + margin.x : bMax.y - margin.y;
		float crossMin = bMin[cross] + margin[cross];
		float crossMax = bMax[cross] - margin[cross];
		float used = 0f, crossUsed = 0f;
		foreach (var item in live)
		{
			tk2dUILayout child = item.layout;
			float size = item.fixedSize ? child.bMax[axis] - child.bMin[axis]
				: item.fillPercentage > 0f ? available * item.fillPercentage / 100f
				: proportionTotal > 0f ? shared * Mathf.Max(0f, item.sizeProportion) / proportionTotal : 0f;

			Vector3 min = child.bMin, max = child.bMax;
			if (horizontal) { min.x = cursor; max.x = cursor + size; }
			else { max.y = cursor; min.y = cursor - size; }
			if (expand) { min[cross] = crossMin; max[cross] = crossMax; }
			else
			{
				float w = child.bMax[cross] - child.bMin[cross];
				if (horizontal) { max.y = crossMax; min.y = crossMax - w; }
				else { min.x = crossMin; max.x = crossMin + w; }
			}
			PlaceChild(child, min, max);

			cursor += horizontal ? size + spacing : -(size + spacing);
			used += size;
			crossUsed = Mathf.Max(crossUsed, max[cross] - min[cross]);
		}
		if (live.Count > 1) { used += spacing * (live.Count - 1); }
		used += 2f * margin[axis];
		crossUsed += 2f * margin[cross];
		innerSize = horizontal ? new Vector2(used, crossUsed) : new Vector2(crossUsed, used);
	}

	/// <summary>Moves the child so its box lands on min..max (this container's local units), then resizes it.</summary>
	void PlaceChild(tk2dUILayout child, Vector3 min, Vector3 max)
	{
		Transform t = child.transform;
		Vector3 local = t.localPosition;
		Vector3 target = min - child.bMin;
		t.localPosition = new Vector3(target.x, target.y, local.z);
		Vector3 dMax = (max - min) - (child.bMax - child.bMin);
		dMax.z = 0f;
		if (dMax != Vector3.zero) { child.Reshape(Vector3.zero, dMax, true); }
	}
}
