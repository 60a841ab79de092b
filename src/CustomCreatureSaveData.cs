using System;

/// <summary>
/// A custom creature as saved: the short key of the part in each slot.
/// </summary>
[Serializable]
public class CustomCreatureSaveData
{
    public string Body;
    public string LClaw;
    public string RClaw;
    public string Legs;
}
