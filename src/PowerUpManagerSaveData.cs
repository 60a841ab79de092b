using System;

/// <summary>
/// Power-ups as saved: each basic power-up's data by array index, and each special power-up's
/// data under its own field.
/// </summary>
[Serializable]
public class PowerUpManagerSaveData
{
    public string[] BasicDatas = new string[0];
    public string BoostData;
    public string AbyssData;
    public string DmgData;
    public string SpawnData;
}
