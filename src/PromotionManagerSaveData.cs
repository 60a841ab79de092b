using System;
using System.Collections.Generic;

/// <summary>
/// Promotions as saved: those still active, the ids of completed and expired ones, and the value
/// pack queue with its timers.
/// </summary>
[Serializable]
public class PromotionManagerSaveData
{
    public List<PromotionManager.Promotion> activePromotions = new List<PromotionManager.Promotion>();
    public List<string> completedPromotions = new List<string>();
    public List<string> expiredPromotions = new List<string>();
    public List<string> valuePackPromotions = new List<string>();
    public List<string> valuePackUnlocked = new List<string>();
    public string lastValuePack;
    public float valuePackTimeRemaining;
    public float firstConchTimeRemaining;
    public float firstGeneTimeRemaining;
}
