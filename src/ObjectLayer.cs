using System;
using UnityEngine;

/// <summary>
/// One object layer chosen in the inspector, stored as its index (0 to 31).
/// </summary>
[Serializable]
public struct ObjectLayer
{
    [SerializeField]
    private int layer;

    public ObjectLayer(int layer)
    {
        this.layer = layer;
    }

    /// <summary>
    /// The layer as a single-bit mask, as culling masks and layer masks use it.
    /// </summary>
    public int Mask
    {
        get { return 1 << layer; }
    }

    public static implicit operator int(ObjectLayer objectLayer)
    {
        return objectLayer.layer;
    }

    public static implicit operator ObjectLayer(int layer)
    {
        return new ObjectLayer(layer);
    }
}
