using System;
using System.Collections.Generic;

/// <summary>
/// A set of artifacts. Once every artifact of it is owned the set is complete and its set bonus
/// counts. orderedArtifactIndexList is the display order: owned artifacts first, each group in
/// the data's order.
/// </summary>
public class ArtifactSet
{
    public readonly ArtifactSetData data;
    public readonly Artifact[] artifacts;
    public readonly List<int> orderedArtifactIndexList = new List<int>();

    /// <summary>Raised after an artifact of the set changed level.</summary>
    public event Action OnUpdated;
    /// <summary>Raised after orderedArtifactIndexList changed.</summary>
    public event Action OnOrderUpdated;

    public ArtifactSet(ArtifactSetData data)
    {
        this.data = data;
        ArtifactData[] artifactData = data.artifacts ?? new ArtifactData[0];
        artifacts = new Artifact[artifactData.Length];
        for (int i = 0; i < artifacts.Length; i++)
        {
            artifacts[i] = new Artifact(artifactData[i], this);
            artifacts[i].OnUpdated += ArtifactUpdatedHandler;
        }
        UpdateOrder(false);
    }

    public string Name { get { return data.Name; } }
    public Stat SetStatBonus { get { return data.setStatBonus; } }

    public int OwnedCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < artifacts.Length; i++)
            {
                if (artifacts[i].IsOwned) count++;
            }
            return count;
        }
    }

    public bool IsOwned { get { return OwnedCount > 0; } }
    public bool IsSetComplete { get { return artifacts.Length > 0 && OwnedCount == artifacts.Length; } }

    private void ArtifactUpdatedHandler()
    {
        UpdateOrder(true);
        if (OnUpdated != null)
        {
            OnUpdated();
        }
    }

    private void UpdateOrder(bool notify)
    {
        var order = new List<int>();
        for (int i = 0; i < artifacts.Length; i++)
        {
            if (artifacts[i].IsOwned) order.Add(i);
        }
        for (int i = 0; i < artifacts.Length; i++)
        {
            if (!artifacts[i].IsOwned) order.Add(i);
        }
        bool changed = order.Count != orderedArtifactIndexList.Count;
        for (int i = 0; !changed && i < order.Count; i++)
        {
            changed = order[i] != orderedArtifactIndexList[i];
        }
        if (!changed)
        {
            return;
        }
        orderedArtifactIndexList.Clear();
        orderedArtifactIndexList.AddRange(order);
        if (notify && OnOrderUpdated != null)
        {
            OnOrderUpdated();
        }
    }
}
