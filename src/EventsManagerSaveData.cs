using System;
using System.Collections.Generic;

/// <summary>
/// Codes of the events the player has completed.
/// </summary>
[Serializable]
public class EventsManagerSaveData
{
    public List<string> completedEvents = new List<string>();
}
