/// <summary>
/// How an attack on a creature resolved: it landed, was dodged, was blocked, or met an
/// invincible target.
/// </summary>
public enum HitResult
{
    Hit,
    Dodged,
    Blocked,
    Invincible
}
