/// <summary>
/// Background music tracks: the intro plays once at loading, then the loop takes over.
/// </summary>
public enum Music
{
    BGM_INTRO = 0,
    BGM_LOOP,
}
