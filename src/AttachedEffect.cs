/*
 * Moves an effect onto a target transform's origin, then returns it, hidden, to its previous
 * parent.
 */
using UnityEngine;

public class AttachedEffect : MonoBehaviour
{
    private Transform originalParent;

    public void AttachTo(Transform parent, bool followRotation = false)
    {
        originalParent = transform.parent;
        transform.SetParent(parent);
        transform.localPosition = Vector3.zero;

        // Rotation is zeroed only on request, aligning the effect with the parent.
        if (followRotation)
            transform.localEulerAngles = Vector3.zero;
    }

    public void Remove()
    {
        transform.SetParent(originalParent);
        gameObject.SetActive(false);
    }
}
