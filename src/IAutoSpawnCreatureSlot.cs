/// <summary>
/// A creature slot whose creatures come by themselves (AutoSpawnCreature): how long between two and
/// whether they come at all.
/// </summary>
public interface IAutoSpawnCreatureSlot
{
	/// <summary>Seconds until the next creature; read once per spawn.</summary>
	float AutoSpawnInterval { get; }

	bool IsAutoSpawnEnabled { get; }
}
