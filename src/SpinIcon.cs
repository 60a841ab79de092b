/*
 * Spins the object endlessly about its local z axis, one full turn every four seconds.
 */
using UnityEngine;
using DG.Tweening;

public class SpinIcon : MonoBehaviour {
    Vector3 spinAngle = new Vector3(0, 0, 360);
    void Start () {
        Sequence mSequence = DOTween.Sequence();
        // FastBeyond360 stops a 360-degree turn from collapsing to no rotation; -1 loops repeats
        // forever.
        mSequence.Append(transform.DOLocalRotate(-spinAngle, 4f, RotateMode.FastBeyond360)).SetRelative().SetLoops(-1);
    }
}
