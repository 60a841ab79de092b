/*
 * Marks its GameObject in Awake so that it survives scene loads. Unity only applies this to root
 * objects.
 */
using UnityEngine;

public class DontDestroyOnLoadObject : MonoBehaviour {

    void Awake() {
        DontDestroyOnLoad(gameObject);
    }
}
