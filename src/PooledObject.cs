/*
 * Links a pooled GameObject back to its ObjectPool and returns it there when disabled, if
 * autoReturnWhenDisabled is set.
 */
using UnityEngine;

public class PooledObject : MonoBehaviour
{
    public ObjectPool objectPool;
    public bool autoReturnWhenDisabled = false;

    private void OnDisable()
    {
        if (autoReturnWhenDisabled)
        {
            ReturnObject();
        }
    }

    public void ReturnObject()
    {
        if (objectPool != null)
        {
            objectPool.ReturnObject(this.gameObject);
        }
    }
}
