/*
 * Loads prefabs, textures, sprites, materials and config assets from Unity Resources, building
 * each path from a folder enum. Loading happens either at once or deferred to the next update.
 * Each async request becomes a queued loader with an id and joins the update loop. The next
 * OnUpdate drains the queue, loads each path synchronously and calls its callback with the asset
 * and the caller's extra args. RemoveLoader cancels a request only while it is still queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum PrefabSubFolderName
{
    Actors,
    ActorSkinRoots,
    ActorSkinParts,
    Builds,
    Bullets,
    MapTiles,
}

public enum TextureSubFolderName
{
    BattleStages,
    PushRewards,
    Towns,
}

public enum MaterialSubFolderName
{
    Common,
}

/// <summary>
/// 资源管理器：从Resources加载预设、图片、材质和配置，异步加载在下一帧回调
/// </summary>
public class GameResMgr : Singleton<GameResMgr>, IForceUpdate
{
    private class Loader
    {
        public uint Id;
        public string Path;
        public Action<object, object[]> Callback;
        public object[] Args;
    }

    private Transform m_CacheTransform;
    private uint m_NextLoaderId;
    private List<Loader> m_Loaders = new List<Loader>();

    /// <summary>
    /// 缓存不显示的对象的节点
    /// </summary>
    public Transform CacheTransform
    {
        get
        {
            // Unity's null check is also true for a destroyed object, so the node is rebuilt if it
            // was destroyed; because it is inactive, children placed under it stay hidden.
            if (m_CacheTransform == null)
            {
                var go = new GameObject("ResCache");
                go.SetActive(false);
                GameObject.DontDestroyOnLoad(go);
                m_CacheTransform = go.transform;
            }
            return m_CacheTransform;
        }
    }

    public GameObject GetPrefab(string name, PrefabSubFolderName folder)
    {
        // The enum's member name becomes the folder, so name X in Actors loads Prefabs/Actors/X.
        return Resources.Load<GameObject>("Prefabs/" + folder + "/" + name);
    }

    public uint GetPrefabAsync(string name, PrefabSubFolderName folder, Action<object, object[]> callback, params object[] args)
    {
        return AddLoader("Prefabs/" + folder + "/" + name, callback, args);
    }

    public uint GetUIPrefabAsync(string name, Action<object, object[]> callback, params object[] args)
    {
        return AddLoader("UI/" + name, callback, args);
    }

    public void GetConfigBytesAsync(string name, Action<object, object[]> callback, params object[] args)
    {
        // The loader id is discarded, so this request cannot be cancelled.
        AddLoader("Config/" + name, callback, args);
    }

    public uint GetTextureAsync(string name, TextureSubFolderName folder, Action<object, object[]> callback, params object[] args)
    {
        return AddLoader("Textures/" + folder + "/" + name, callback, args);
    }

    public Sprite GetSprite(string name, TextureSubFolderName folder)
    {
        return Resources.Load<Sprite>("Textures/" + folder + "/" + name);
    }

    public Texture GetTexture(string name, TextureSubFolderName folder)
    {
        return Resources.Load<Texture>("Textures/" + folder + "/" + name);
    }

    public Material GetMaterial(string name, MaterialSubFolderName folder)
    {
        return Resources.Load<Material>("Materials/" + folder + "/" + name);
    }

    public void RemoveLoader(uint id)
    {
        // Has no effect once OnUpdate has taken the loader, since the queue is already cleared.
        m_Loaders.RemoveAll(l => l.Id == id);
    }

    private uint AddLoader(string path, Action<object, object[]> callback, object[] args)
    {
        // Ids start at 1 because the counter begins at 0 and is incremented first.
        var loader = new Loader { Id = ++m_NextLoaderId, Path = path, Callback = callback, Args = args };
        m_Loaders.Add(loader);
        // Registered on every request; OnUpdate unregisters when it drains the queue.
        Singleton<UpdateManager>.Instance.AddHandler(this);
        return loader.Id;
    }

    public void OnUpdate(float deltaTime)
    {
        // The queue is copied and cleared before any callback runs, so a load requested inside a
        // callback waits for a later update instead of changing this loop.
        var loaders = m_Loaders.ToArray();
        m_Loaders.Clear();
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        for (int i = 0; i < loaders.Length; i++)
        {
            var res = Resources.Load(loaders[i].Path);
            if (res == null)
            {
                // A missing asset is logged, but its callback still runs with null.
                Singleton<LogMgr>.Instance.LogError("资源不存在:", loaders[i].Path);
            }
            loaders[i].Callback(res, loaders[i].Args);
        }
    }
}
