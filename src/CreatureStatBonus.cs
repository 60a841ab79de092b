using System;

/// <summary>
/// A stat bonus a creature's evolution shows in its choice list. Stat is the one kind there is,
/// so an evolution's Stat[] reads as CreatureStatBonus[].
/// </summary>
[Serializable]
public abstract class CreatureStatBonus
{
	public abstract string GetShortDescription(bool isColored = false);
}
