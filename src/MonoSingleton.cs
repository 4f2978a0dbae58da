/*
 * Gives each MonoBehaviour subclass T one static instance, which is set in Awake by the first copy
 * to wake; any later copy destroys its own GameObject at once. A subclass that overrides Awake has
 * to call this version for Instance to be set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance != null)
        {
            DestroyImmediate(gameObject);
            return;
        }

        T comp = this as T;

        if (comp == null)
        {
            comp = FindObjectOfType<T>();
        }

        _instance = comp;

        if (_instance == null)
        {
            Debug.LogError("Failed to initialise singleton for " + name);
        }
    }
}
