/*
 * Gives each component type T one lazily resolved instance. The getter looks for a scene object
 * named after T and creates a persistent one if none exists. It then reuses or adds the T
 * component on it.
 */
using UnityEngine;

/// <summary>
/// 单例组件 挂在同名且不销毁的GameObject上
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                string name = typeof(T).Name;
                GameObject go = GameObject.Find(name);
                if (go == null)
                {
                    go = new GameObject(name);
                    // Only a newly created object is marked persistent. An object found by name
                    // keeps its scene lifetime.
                    DontDestroyOnLoad(go);
                }
                instance = go.GetComponent<T>();
                if (instance == null)
                {
                    instance = go.AddComponent<T>();
                }
            }
            return instance;
        }
    }
}
