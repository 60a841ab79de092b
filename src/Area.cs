/*
 * Keeps a static name-to-instance registry of areas, so any script can find an area by its
 * GameObject name and place transforms at its centre or at a random point inside it. Each subclass
 * supplies the shape through GetRandomPosition and IsPointInsideArea. Registration happens in
 * Awake and removal in OnDestroy, so an area can only be looked up while its object exists.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Area : MonoBehaviour
{
    private static Dictionary<string, Area> areas = null;
	private GameObject thisGameObject;
	private string thisAreaName = string.Empty;
	
	/// <summary>
	/// Before Awake runs, thisGameObject is null, so the name is read live and not cached. After
	/// Awake, the first read caches the name, and renaming the GameObject later does not change the
	/// key used by the registry.
	/// </summary>
	public string AreaName
	{
		get
		{
			if (thisAreaName != string.Empty) {
				return thisAreaName;
			}
			
			if (thisGameObject != null)
			{
				thisAreaName = thisGameObject.name;
				return thisAreaName;
			}
			
			return this.gameObject.name;
		}
	}

    /// <summary>
    /// Returns null both when no area has ever registered and when the name is unknown.
    /// </summary>
    public static Area GetArea(string areaName)
    {
        if (areas != null && areas.ContainsKey(areaName))
        {
            return areas[areaName];
        }

        return null;
    }

    public static int Count
    {
        get
        {
            return areas != null ? areas.Count : 0;
        }
    }

    void Awake()
    {
		thisGameObject = this.gameObject;
		
        if (areas == null)
        {
            areas = new Dictionary<string, Area>();
        }

        // A second area with the same name is disabled rather than replacing the first, so the
        // earliest registered area keeps the name.
        if (areas.ContainsKey(AreaName))
        {
            Debug.Log("Area name [" + AreaName + "] already exists! Disabling this area!");
            this.gameObject.SetActive(false);
            return;
        }

        areas.Add(AreaName, this);
    }

    public abstract Vector3 GetRandomPosition();
    public abstract bool IsPointInsideArea(Vector3 point);

    public void SetPosition(Transform t)
    {
        t.position = this.transform.position;
    }

    public void SetRandomPosition(Transform t)
    {
        t.position = GetRandomPosition();
    }

    void OnDestroy()
    {
        Area registered;
        // The registered == this check keeps a destroyed duplicate from removing the original area
        // that owns the name.
        if (areas != null && areas.TryGetValue(AreaName, out registered) && registered == this)
        {
            areas.Remove(AreaName);
        }
    }
}
