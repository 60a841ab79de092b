// Stand-in for 2D Toolkit (tk2d): UI items (touch events a host can fire), toggle buttons and progress bars.
using System;
using UnityEngine;

/// <summary>
/// A touchable UI item. Unity's input isn't here: a host fires touches with SimulateDown,
/// SimulateUp or SimulateClick, in the order tk2d raises them for a tap (down, up, click, release).
/// A disabled item or one on an inactive object ignores touches.
/// </summary>
public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown { add { tk2dHandlers.Add(this, "OnDown", value); } remove { tk2dHandlers.Remove(this, "OnDown", value); } }
	public event Action OnClick { add { tk2dHandlers.Add(this, "OnClick", value); } remove { tk2dHandlers.Remove(this, "OnClick", value); } }
	public event Action OnRelease { add { tk2dHandlers.Add(this, "OnRelease", value); } remove { tk2dHandlers.Remove(this, "OnRelease", value); } }
	public event Action<tk2dUIItem> OnClickUIItem { add { tk2dHandlers.Add(this, "OnClickUIItem", value); } remove { tk2dHandlers.Remove(this, "OnClickUIItem", value); } }

	[NonSerialized] bool isPressed;
	[NonSerialized] bool touchActive;

	/// <summary>True while a touch is down on the item and hasn't left it.</summary>
	public bool IsPressed { get { return isPressed; } }

	/// <summary>Host: a touch goes down on the item. False if the item can't be touched now.</summary>
	public bool SimulateDown()
	{
		if (!enabled || !gameObject.activeInHierarchy) { return false; }
		touchActive = true;
		isPressed = true;
		Raise("OnDown");
		return true;
	}

	/// <summary>Host: the touch lifts. If it is still on the item this is a click (up, click, release).</summary>
	public void SimulateUp()
	{
		if (!touchActive) { return; }
		touchActive = false;
		if (isPressed)
		{
			isPressed = false;
			Raise("OnUp");
			Raise("OnClick");
		}
		Raise("OnRelease");
	}

	/// <summary>Host: a tap on the item. False if the item can't be touched now.</summary>
	public bool SimulateClick()
	{
		if (!SimulateDown()) { return false; }
		SimulateUp();
		return true;
	}

	/// <summary>The touch leaves the item: it is no longer pressed and lifting it won't click.</summary>
	public void Exit()
	{
		if (!isPressed) { return; }
		isPressed = false;
		Raise("OnUp");
	}

	/// <summary>Ends the current touch now, without a click.</summary>
	public void Release()
	{
		if (!touchActive) { return; }
		touchActive = false;
		Exit();
		Raise("OnRelease");
	}

	protected virtual void OnDisable()
	{
		Release();
	}

	/// <summary>Raises an event and then its UIItem twin; a handler's exception is logged (FrameLoop.Exceptions) as the engine logs any message's.</summary>
	void Raise(string name)
	{
		try
		{
			var plain = tk2dHandlers.Get<Action>(this, name);
			if (plain != null) { plain(); }
			var withItem = tk2dHandlers.Get<Action<tk2dUIItem>>(this, name + "UIItem");
			if (withItem != null) { withItem(this); }
		}
		catch (Exception e) { FrameLoop.ReportException(e); }
	}
}

/// <summary>A button that flips between on and off when its UI item is clicked.</summary>
public class tk2dUIToggleButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	/// <summary>Shown while on / while off.</summary>
	public GameObject onStateGO, offStateGO;

	[SerializeField] bool isOn = true;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) { return; }
			isOn = value;
			SetState();
		}
	}

	void Awake()
	{
		if (uiItem == null) { uiItem = GetComponent<tk2dUIItem>(); }
		SetState();
	}

	void OnEnable()
	{
		if (uiItem != null) { uiItem.OnClick += ButtonToggle; }
	}

	void OnDisable()
	{
		if (uiItem != null) { uiItem.OnClick -= ButtonToggle; }
	}

	void ButtonToggle() { IsOn = !isOn; }

	void SetState()
	{
		if (onStateGO != null) { onStateGO.SetActive(isOn); }
		if (offStateGO != null) { offStateGO.SetActive(!isOn); }
	}
}

/// <summary>A bar showing a value from 0 to 1 by resizing a sliced sprite (its full width is taken when the bar wakes).</summary>
public class tk2dUIProgressBar : MonoBehaviour
{
	public tk2dSlicedSprite slicedSpriteBar;

	[SerializeField] float percent;
	float fullSlicedWidth = -1f;

	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			UpdateBar();
		}
	}

	void Awake()
	{
		CaptureFullWidth();
		UpdateBar();
	}

	void CaptureFullWidth()
	{
		if (fullSlicedWidth < 0f && slicedSpriteBar != null) { fullSlicedWidth = slicedSpriteBar.dimensions.x; }
	}

	void UpdateBar()
	{
		if (slicedSpriteBar != null)
		{
			CaptureFullWidth();
			slicedSpriteBar.dimensions = new Vector2(fullSlicedWidth * percent, slicedSpriteBar.dimensions.y);
		}
	}
}
