using UnityEngine;

/// <summary>
/// Base of the game's controllers that live once in a scene. Instance is the one live instance,
/// made on a new GameObject when the scene holds none.
/// </summary>
public class JaldeRexSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>(true);
            }
            if (instance == null)
            {
                instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return instance;
        }
    }
}
