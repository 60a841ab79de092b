using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A "something new" badge. A leaf icon shows while SetActive(true); an icon with children (see
/// AddChild) shows while any child is alerting, so a tab lights up for any of its items. An icon
/// may be the child of several parents. Hide/Show suppress the badge without losing its state.
/// </summary>
public class AlertIcon : MonoBehaviour
{
    private readonly List<AlertIcon> children = new List<AlertIcon>();
    private readonly List<AlertIcon> parents = new List<AlertIcon>();
    private bool isActive;
    private bool isHidden;

    /// <summary>True while this icon has something to report.</summary>
    public bool IsAlerting
    {
        get
        {
            if (children.Count == 0)
            {
                return isActive;
            }
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] != null && children[i].IsAlerting)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public void AddChild(AlertIcon child)
    {
        if (child == null || child == this || children.Contains(child))
        {
            return;
        }
        children.Add(child);
        child.parents.Add(this);
        Refresh();
    }

    public void SetActive(bool value)
    {
        isActive = value;
        Refresh();
    }

    public void Show()
    {
        isHidden = false;
        Refresh();
    }

    public void Hide()
    {
        isHidden = true;
        Refresh();
    }

    /// <summary>
    /// After a prestige rebuilds a list: with removeChildren the old items' icons are dropped, and
    /// the icon goes dark until new items report.
    /// </summary>
    public void PrestigeReset(bool removeChildren)
    {
        if (removeChildren)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] != null)
                {
                    children[i].parents.Remove(this);
                }
            }
            children.Clear();
        }
        SetActive(false);
    }

    private void Refresh()
    {
        // Icons destroyed with their list item no longer count.
        children.RemoveAll(c => c == null);
        gameObject.SetActiveWithCheck(!isHidden && IsAlerting);
        for (int i = 0; i < parents.Count; i++)
        {
            if (parents[i] != null)
            {
                parents[i].Refresh();
            }
        }
    }

    private void OnDestroy()
    {
        for (int i = 0; i < parents.Count; i++)
        {
            if (parents[i] != null)
            {
                parents[i].children.Remove(this);
                parents[i].Refresh();
            }
        }
    }
}
