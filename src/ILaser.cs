using UnityEngine;

/// <summary>
/// A beam fired from a source at a target, with hit effects at the target.
/// </summary>
public interface ILaser
{
    void StartLaser();
    void EndLaser();
    void SetTarget(Vector3 targetPos);
}
