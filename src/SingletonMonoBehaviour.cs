using UnityEngine;

/// <summary>
/// A MonoBehaviour of which one instance lives for the whole run. The first one to wake (or the
/// one found in the scene) becomes Instance; when Instance is asked for before any exists, one is
/// made on a new object named after the type, kept across scene loads.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    static T msInstance;

    public static T Instance
    {
        get
        {
            if (msInstance == null)
            {
                T[] found = FindObjectsOfType<T>();
                if (found.Length > 0)
                {
                    msInstance = found[0];
                    return msInstance;
                }
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                msInstance = go.AddComponent<T>();
            }
            return msInstance;
        }
    }

    protected virtual void Awake()
    {
        if (msInstance == null)
        {
            msInstance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        if (msInstance == this)
        {
            msInstance = null;
        }
    }
}
