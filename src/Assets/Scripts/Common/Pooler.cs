/*
 * Indexes everything under Resources/AutoLoad by object name. LoadResourcesPath must run before
 * GetResource, which gives null for an unknown name or a type mismatch. With duplicate names, the
 * last object loaded wins.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 资源池 按文件名索引Resources/AutoLoad下的资源
/// </summary>
public static class Pooler
{
    private static Dictionary<string, Object> resourceMap = new Dictionary<string, Object>();

    public static void LoadResourcesPath()
    {
        resourceMap.Clear();
        foreach (Object obj in Resources.LoadAll<Object>("AutoLoad"))
        {
            resourceMap[obj.name] = obj;
        }
    }

    public static T GetResource<T>(string name) where T : Object
    {
        resourceMap.TryGetValue(name, out Object obj);
        return obj as T;
    }
}
