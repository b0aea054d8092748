using UnityEngine;

/// <summary>
/// Gives the one live T: the one in the scene, else a new GameObject with T added. A destroyed
/// instance reads as null, so the next call finds or makes another.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
