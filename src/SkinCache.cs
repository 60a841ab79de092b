using System;

/// <summary>
/// Remembers, per event, whether its not-for-sale skins were last seen on sale, so the skin shop
/// can decide offline.
/// </summary>
[Serializable]
public class SkinCache
{
	public string eventCode;
	public bool isNotForSale;

	public SkinCache()
	{
	}

	public SkinCache(string eventCode, bool isNotForSale)
	{
		this.eventCode = eventCode;
		this.isNotForSale = isNotForSale;
	}
}
