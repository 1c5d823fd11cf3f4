using UnityEngine;

/// <summary>
/// The run's one T: the one in the scene if there is one, else made on a new object that outlives
/// scene loads.
/// </summary>
public class Singleton<T> where T : MonoBehaviour {

    static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = Object.FindObjectOfType<T>();
            }
            if (instance == null) {
                GameObject owner = new GameObject(typeof(T).Name);
                instance = owner.AddComponent<T>();
                Object.DontDestroyOnLoad(owner);
            }
            return instance;
        }
    }
}
