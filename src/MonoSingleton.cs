using UnityEngine;

/// <summary>
/// A behaviour with one instance. Instance is the one that woke last; reading it when there is
/// none creates it on an object of its own.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T mInstance;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return mInstance;
        }
    }

    protected virtual void Awake()
    {
        mInstance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (mInstance == this)
        {
            mInstance = null;
        }
    }
}
