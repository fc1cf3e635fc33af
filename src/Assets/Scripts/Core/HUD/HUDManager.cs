/*
 * Pools HUD elements by concrete type and parents them under one Elements node. CreateElm reuses
 * the first cached element of the requested type or constructs a new one, then parents it under
 * the root. RemoveElm puts an element back into its type's list. Init must run first, because it
 * locates the root and the HUD camera.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HUDManager : Singleton<HUDManager>
{
    /// <summary>
    /// HUD元素的父节点
    /// </summary>
    private Transform m_Root;

    /// <summary>
    /// 池管理.
    /// </summary>
    private Dictionary<Type, List<IHUDElm>> m_CacheDic = new Dictionary<Type, List<IHUDElm>>();

    private static readonly string HUDInterface = "IHUDElm";

    /// <summary>
    /// 摄像头
    /// </summary>
    private Camera m_Camera;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init(Transform root)
    {
        if (m_Root == null)
        {
            // Expects root to hold a HUDRoot child with Elements and HUDCamera children; once the
            // root is found, later calls are ignored.
            m_Root = root.transform.Find("HUDRoot").Find("Elements");
            m_Camera = root.transform.Find("HUDRoot").Find("HUDCamera").GetComponent<Camera>();
        }
    }

    public T CreateElm<T>()
    {
        var type = typeof(T);
        if (type.GetInterface(HUDInterface) == null)
        {
            Singleton<LogMgr>.Instance.LogError("创建的对象没有实现 IHUDElm 接口，不能创建。");
            return default(T);
        }

        IHUDElm elm = null;
        if (m_CacheDic.ContainsKey(type))
        {
            List<IHUDElm> cache = m_CacheDic[type];
            if (cache.Count > 0)
            {
                elm = cache[0];
                cache.RemoveAt(0);
            }
        }

        if (elm == null)
        {
            // Elements the pool cannot supply come from the parameterless constructor.
            elm = Activator.CreateInstance<T>() as IHUDElm;
        }

        elm.SetParent(m_Root);

        return (T)elm;
    }

    public void RemoveElm(IHUDElm elm)
    {
        var type = elm.GetType();
        if (type.GetInterface(HUDInterface) == null)
        {
            Singleton<LogMgr>.Instance.LogError("创建的对象没有实现 IHUDElm 接口，不能回收。");
            return;
        }
        List<IHUDElm> cache = null;
        if (!m_CacheDic.ContainsKey(type))
        {
            cache = new List<IHUDElm>();
            m_CacheDic.Add(type, cache);
        }
        cache = m_CacheDic[type];

        // An element that is already pooled is not added a second time.
        if (cache.Contains(elm))
        {
            Singleton<LogMgr>.Instance.LogError("回收的对象已存在缓存，请检查代码。");
            return;
        }

        cache.Add(elm);
    }

    public void Clear()
    {

    }

    /// <summary>
    /// Hud的摄像头
    /// </summary>
    public Camera Camera
    {
        get
        {
            return m_Camera;
        }
    }

}
