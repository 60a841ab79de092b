using System;

/// <summary>
/// An active subscription: when it started and how many daily rewards were collected.
/// </summary>
[Serializable]
public class SubscriptionSaveData
{
    public DateTime StartDate;
    public int Days;
}
