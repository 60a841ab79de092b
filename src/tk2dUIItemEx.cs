using System;
using UnityEngine;

/// <summary>
/// A UI item that also tells a double click (two clicks within doubleClickTime) and a long press
/// (held down on the item for longPressTime). Both are timed from the item's own down, click and
/// release events; the long press is checked each frame in Update. A click that ends a long press
/// doesn't count toward a double click. Times are unscaled, so a paused game still reads them.
/// </summary>
public class tk2dUIItemEx : tk2dUIItem
{
    public float doubleClickTime = 0.3f;
    public float longPressTime = 0.5f;

    public event Action<tk2dUIItem> OnDoubleClickUIItem;
    public event Action<tk2dUIItem> OnLongPressUIItem;

    private bool isHeld;
    private bool longPressRaised;
    private float downTime;
    private float lastClickTime = float.NegativeInfinity;

    protected virtual void Awake()
    {
        OnDown += HandleDown;
        OnClick += HandleClick;
        OnRelease += HandleRelease;
    }

    protected virtual void Update()
    {
        if (isHeld && !longPressRaised && IsPressed && Time.unscaledTime - downTime >= longPressTime)
        {
            longPressRaised = true;
            lastClickTime = float.NegativeInfinity;
            if (OnLongPressUIItem != null)
            {
                OnLongPressUIItem(this);
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        isHeld = false;
        longPressRaised = false;
        lastClickTime = float.NegativeInfinity;
    }

    private void HandleDown()
    {
        isHeld = true;
        longPressRaised = false;
        downTime = Time.unscaledTime;
    }

    private void HandleRelease()
    {
        isHeld = false;
    }

    private void HandleClick()
    {
        if (longPressRaised)
        {
            return;
        }

        float now = Time.unscaledTime;
        if (now - lastClickTime <= doubleClickTime)
        {
            // The pair is used up: a third quick click starts a new pair.
            lastClickTime = float.NegativeInfinity;
            if (OnDoubleClickUIItem != null)
            {
                OnDoubleClickUIItem(this);
            }
        }
        else
        {
            lastClickTime = now;
        }
    }
}
