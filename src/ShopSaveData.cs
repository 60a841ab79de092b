using System;

/// <summary>
/// Shop state as saved: the VIP subscription, or null when none is active.
/// </summary>
[Serializable]
public class ShopSaveData
{
    public SubscriptionSaveData VipData;
}
