/*
 * Calls SetActive only when the object's own active flag differs from the requested value. It
 * compares activeSelf, not activeInHierarchy.
 */
using UnityEngine;

public static class GameObjectExtensions  {

    public static void SetActiveWithCheck(this GameObject gameObject, bool value) {
        if (gameObject.activeSelf != value) {
            gameObject.SetActive(value);
        }
    }
}
