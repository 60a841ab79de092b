using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The artifacts of artifactSettings and which the player owns. A purchase (paid in relics by the
/// caller) gives a random artifact not yet owned at level 1; upgrades raise its level. Owned
/// artifacts put their bonuses, and complete sets their set bonus, into GlobalStatSystem. Kept
/// through prestige; saved under "Artifact" as an ArtifactSaveData per artifact id.
/// </summary>
public class ArtifactManager : MonoSingleton<ArtifactManager>, ISaveGameDataHandler
{
    public ArtifactSettings artifactSettings;

    /// <summary>Raised after an artifact was bought (the number owned changed).</summary>
    public event Action OnArtifactOwnedQuantityChanged;
    /// <summary>Raised after any artifact was bought, upgraded or loaded.</summary>
    public event Action OnArtifactsUpdated;

    private List<ArtifactSet> allSets;
    private readonly List<Artifact> allArtifacts = new List<Artifact>();
    private readonly List<ArtifactSet> orderedOwnedSets = new List<ArtifactSet>();
    private readonly HashSet<ArtifactSet> completeSets = new HashSet<ArtifactSet>();
    private Dictionary<int, ArtifactSaveData> pendingSaveData;

    protected override void init()
    {
        base.init();
        SaveGameSystem.Instance.RegisterSaveGameData("Artifact", this);
    }

    /// <summary>Sets with at least one owned artifact, in the order they were first owned.</summary>
    public List<ArtifactSet> OrderedOwnedArtifactSetsList
    {
        get { EnsureBuilt(); return orderedOwnedSets; }
    }

    public int ArtifactsCount
    {
        get
        {
            EnsureBuilt();
            int count = 0;
            foreach (Artifact artifact in allArtifacts)
            {
                if (artifact.IsOwned) count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Gives a random artifact not owned yet at level 1, recording cost as spent on it; null when
    /// every artifact is owned. The caller has taken the relics.
    /// </summary>
    public Artifact BuyArtifact(int cost)
    {
        EnsureBuilt();
        List<Artifact> notOwned = allArtifacts.FindAll(a => !a.IsOwned);
        if (notOwned.Count == 0)
        {
            return null;
        }
        Artifact artifact = notOwned[UnityEngine.Random.Range(0, notOwned.Count)];
        SetArtifactLevel(artifact, 1, new BigNumber(cost));
        AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Relic", cost, "Artifact", artifact.data.analyticsName ?? artifact.data.shortKey);

        if (OnArtifactOwnedQuantityChanged != null)
        {
            OnArtifactOwnedQuantityChanged();
        }
        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }
        return artifact;
    }

    /// <summary>Raises an owned artifact by levels (up to its cap); the caller has taken totalCost relics.</summary>
    public void UpgradeArtifact(Artifact artifact, BigNumber totalCost, int levels)
    {
        if (artifact == null || !artifact.IsOwned || levels <= 0)
        {
            return;
        }
        SetArtifactLevel(artifact, artifact.Level + levels, artifact.RelicsSpent + totalCost);
        AnalyticsManager.SendResourceEvent(AnalyticsManager.ResourceFlowType.Sink, "Relic", totalCost.ToFloat(), "ArtifactUpgrade", artifact.data.analyticsName ?? artifact.data.shortKey);

        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }
    }

    /// <summary>Moves the artifact's stats (and its set's bonus) in GlobalStatSystem to the new level.</summary>
    private void SetArtifactLevel(Artifact artifact, int level, BigNumber relicsSpent)
    {
        GlobalStatSystem stats = MonoSingleton<GlobalStatSystem>.Instance;
        foreach (Stat stat in artifact.GetStats(true))
        {
            stats.RemoveStat(stat);
        }
        artifact.SetLevel(level, relicsSpent);
        foreach (Stat stat in artifact.GetStats(true))
        {
            stats.AddStat(stat);
        }

        ArtifactSet set = artifact.parentSet;
        if (set.IsOwned && !orderedOwnedSets.Contains(set))
        {
            orderedOwnedSets.Add(set);
        }
        if (set.IsSetComplete && completeSets.Add(set))
        {
            stats.AddStat(set.SetStatBonus);
        }
        else if (!set.IsSetComplete && completeSets.Remove(set))
        {
            stats.RemoveStat(set.SetStatBonus);
        }
    }

    /// <summary>Makes the sets from artifactSettings on first use, then applies loaded data.</summary>
    private void EnsureBuilt()
    {
        if (allSets != null)
        {
            return;
        }
        allSets = new List<ArtifactSet>();
        if (artifactSettings != null && artifactSettings.allArtifactSets != null)
        {
            foreach (ArtifactSetData setData in artifactSettings.allArtifactSets)
            {
                var set = new ArtifactSet(setData);
                allSets.Add(set);
                allArtifacts.AddRange(set.artifacts);
            }
        }
        if (pendingSaveData != null)
        {
            ApplySaveData(pendingSaveData);
            pendingSaveData = null;
        }
    }

    private void ApplySaveData(Dictionary<int, ArtifactSaveData> data)
    {
        // The owned order comes from the save: sets in the order their artifacts were written.
        orderedOwnedSets.Clear();
        foreach (int id in data.Keys)
        {
            Artifact saved = allArtifacts.Find(a => a.Id == id);
            if (saved != null && !orderedOwnedSets.Contains(saved.parentSet))
            {
                orderedOwnedSets.Add(saved.parentSet);
            }
        }
        foreach (Artifact artifact in allArtifacts)
        {
            ArtifactSaveData saved;
            if (data.TryGetValue(artifact.Id, out saved) && saved != null)
            {
                SetArtifactLevel(artifact, saved.Lvl, saved.Relics);
            }
            else if (artifact.IsOwned)
            {
                SetArtifactLevel(artifact, 0, new BigNumber(0));
            }
        }
        orderedOwnedSets.RemoveAll(s => !s.IsOwned);
        if (OnArtifactOwnedQuantityChanged != null)
        {
            OnArtifactOwnedQuantityChanged();
        }
        if (OnArtifactsUpdated != null)
        {
            OnArtifactsUpdated();
        }
    }

    #region ISaveGameDataHandler

    public string GetSaveGameData()
    {
        EnsureBuilt();
        var data = new Dictionary<int, ArtifactSaveData>();
        // Sets are written in the order they were first owned, so loading keeps that order.
        foreach (ArtifactSet set in orderedOwnedSets)
        {
            foreach (Artifact artifact in set.artifacts)
            {
                if (artifact.IsOwned)
                {
                    data[artifact.Id] = new ArtifactSaveData { Lvl = artifact.Level, Relics = artifact.RelicsSpent };
                }
            }
        }
        return JsonConvert.SerializeObject(data);
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        var data = JsonConvert.DeserializeObject<Dictionary<int, ArtifactSaveData>>(dataString) ?? new Dictionary<int, ArtifactSaveData>();
        if (allSets == null)
        {
            pendingSaveData = data;
            return;
        }
        ApplySaveData(data);
    }

    #endregion
}
