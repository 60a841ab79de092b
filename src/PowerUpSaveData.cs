using System;

/// <summary>
/// A power-up as saved. Each power-up stores what it needs: its level and talent, the time left
/// on an active instance and on its cooldown, or when it was last activated.
/// </summary>
[Serializable]
public class PowerUpSaveData
{
    public int Lvl;
    public int Talent;
    public float DurationRemaining;
    public float CooldownRemaining;
    public DateTime LastActivate;
}
