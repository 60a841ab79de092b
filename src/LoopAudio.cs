/// <summary>
/// Sounds that repeat until stopped (wings of the flying special creatures).
/// </summary>
public enum LoopAudio
{
    GOLDEN_LEECH_WINGS_LOOP = 0,
    PEARL_CRAB_WINGS_LOOP,
}
