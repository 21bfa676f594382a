/*
 * Generic base that gives each subclass T a static Instance, found lazily with FindObjectOfType
 * and then cached.
 */
using UnityEngine;

public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance = null;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                // Stays null when no object of type T exists in the loaded scenes.
                _instance = FindObjectOfType(typeof(T)) as T;
            }
            return _instance;
        }
    }

    public static void ReleaseInstance()
    {
        if (_instance != null)
            Destroy(_instance.gameObject);
    }
}
