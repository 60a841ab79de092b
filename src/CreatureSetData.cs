using System;

/// <summary>
/// Saved state of one custom creature part set: how many complete sets are owned and whether the
/// set is still marked new.
/// </summary>
[Serializable]
public class CreatureSetData
{
	public string shortKey;
	public int noOfSet;
	public bool isNew;
}
