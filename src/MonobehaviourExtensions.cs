/*
 * Combines the world bounds of every renderer GetComponentsInChildren finds on the object and its
 * children into one box.
 */
using UnityEngine;

public static class MonobehaviourExtensions  {

    public static Bounds GetBoundsIncludingChildren(this MonoBehaviour mono)
    {
        Bounds res = new Bounds();
        var renderers = mono.GetComponentsInChildren<Renderer>();
        foreach (var r in renderers)
        {
            // A new Bounds has zero size at the origin. The first non-empty renderer therefore
            // replaces it instead of stretching the box to include the origin. With no renderers,
            // the zero box at the origin is returned.
            if (res.size != Vector3.zero)
                res.Encapsulate(r.bounds);
            else
                res = r.bounds;
        }
        return res;
    }
}
