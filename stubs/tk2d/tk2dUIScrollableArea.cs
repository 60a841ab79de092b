// Stand-in for 2D Toolkit (tk2d): scrollable area that moves its content by a 0..1 scroll value.
using System;
using UnityEngine;

/// <summary>
/// Scrolls contentContainer along one axis: Value 0 shows the start of the content, 1 the end,
/// over ContentLength - VisibleAreaLength. A vertical area moves content up as it scrolls, a
/// horizontal one left. With a ContentLayoutContainer, ContentLength follows that container's size.
/// A host drags with Value (nothing touches the screen here).
/// </summary>
public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;

	[SerializeField] float contentLength;
	[SerializeField] float visibleAreaLength = 1f;
	[SerializeField] tk2dUILayoutContainer contentLayoutContainer;

	float percent;
	Vector3 contentStart;
	GameObject contentStartOf;
	bool started;

	/// <summary>Raised when Value changes.</summary>
	public event Action<tk2dUIScrollableArea> OnScroll { add { tk2dHandlers.Add(this, "OnScroll", value); } remove { tk2dHandlers.Remove(this, "OnScroll", value); } }

	public float Value
	{
		get { return percent; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == percent) { return; }
			percent = v;
			Apply();
			var scrolled = tk2dHandlers.Get<Action<tk2dUIScrollableArea>>(this, "OnScroll");
			if (scrolled != null) { scrolled(this); }
		}
	}

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = Mathf.Max(0f, value); Apply(); }
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set { visibleAreaLength = Mathf.Max(0f, value); Apply(); }
	}

	public tk2dUILayoutContainer ContentLayoutContainer
	{
		get { return contentLayoutContainer; }
		set
		{
			if (contentLayoutContainer == value) { return; }
			if (contentLayoutContainer != null) { contentLayoutContainer.OnChangeContent -= ContentChanged; }
			contentLayoutContainer = value;
			if (started && contentLayoutContainer != null) { contentLayoutContainer.OnChangeContent += ContentChanged; }
		}
	}

	void Awake()
	{
		started = true;
		if (contentLayoutContainer != null) { contentLayoutContainer.OnChangeContent += ContentChanged; }
	}

	void ContentChanged()
	{
		Vector2 size = contentLayoutContainer.GetInnerSize();
		ContentLength = scrollAxes == Axes.YAxis ? size.y : size.x;
	}

	/// <summary>Puts the content at the offset Value gives (no offset when it all fits).</summary>
	void Apply()
	{
		if (contentContainer == null) { return; }
		if (contentStartOf != contentContainer)
		{
			// The first time a container is moved, its position is taken as the unscrolled one.
			contentStartOf = contentContainer;
			contentStart = contentContainer.transform.localPosition - Offset(percent);
		}
		contentContainer.transform.localPosition = contentStart + Offset(percent);
	}

	Vector3 Offset(float value)
	{
		float offset = value * Mathf.Max(0f, contentLength - visibleAreaLength);
		return scrollAxes == Axes.YAxis ? new Vector3(0f, offset, 0f) : new Vector3(-offset, 0f, 0f);
	}
}
