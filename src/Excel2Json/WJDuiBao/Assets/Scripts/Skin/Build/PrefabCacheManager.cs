/*
 * Pools GameObjects per prefab name in a dictionary of lists. RecoverGameObject stores an
 * instance, and GetGameObject pops the most recently stored one or returns null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 预设实例缓存池：按预设名回收和复用已实例化的皮肤对象
/// </summary>
public class PrefabCacheManager : Singleton<PrefabCacheManager>
{
    private Dictionary<string, List<GameObject>> m_CacheDic = new Dictionary<string, List<GameObject>>();

    /// <summary>
    /// 取出缓存的实例，没有时返回null（由调用者加载）
    /// </summary>
    public GameObject GetGameObject(string prefabName)
    {
        List<GameObject> cache;
        if (m_CacheDic.TryGetValue(prefabName, out cache))
        {
            while (cache.Count > 0)
            {
                var go = cache[cache.Count - 1];
                cache.RemoveAt(cache.Count - 1);
                // Unity's null check catches instances destroyed while pooled. They are dropped
                // and the loop tries the next entry.
                if (go != null)
                    return go;
            }
        }
        return null;
    }

    public void RecoverGameObject(string prefabName, GameObject go)
    {
        if (go == null) return;

        List<GameObject> cache;
        if (!m_CacheDic.TryGetValue(prefabName, out cache))
        {
            cache = new List<GameObject>();
            m_CacheDic.Add(prefabName, cache);
        }
        // The Contains check stops one object from being pooled twice, which would let two callers
        // receive the same instance.
        if (!cache.Contains(go))
            cache.Add(go);
    }
}
