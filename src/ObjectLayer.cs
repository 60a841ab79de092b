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
}
