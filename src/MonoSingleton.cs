using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind components. Instance finds the object placed in the scene,
/// or creates one, and init runs once for it.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    private bool isInitialized;

    public static bool isInstanceReady
    {
        get { return instance != null; }
    }

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                instance.Initialize();
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
        if (instance == this)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        if (isInitialized)
        {
            return;
        }
        isInitialized = true;
        init();
    }

    /// <summary>
    /// One-time setup of the instance; subclasses override it and call base.init().
    /// </summary>
    protected virtual void init()
    {
    }

    /// <summary>
    /// Unity's quit message; subclasses that write state on quit override it and call the base.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
    }
}
