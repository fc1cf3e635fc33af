/*
 * Runs queued plugin loaders one after another, then fires one completion callback. LoadPlugin
 * removes the first loader and passes itself as that loader's done callback, so each loader starts
 * only when the previous one calls back; with an empty queue, Start fires the callback at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginsLoaderManager : Singleton<PluginsLoaderManager>
{
    private Action m_Callback;


    /// <summary>
    /// 加载
    /// </summary>
    private List<IPluginLoader> m_Loaders; 

    public PluginsLoaderManager()
    {
        if (m_Loaders == null)
        {
            m_Loaders = new List<IPluginLoader>();
        }
    }

    public void Start(Action callback)
    {
        m_Callback = callback;
        LoadPlugin();
    }

    /// <summary>
    /// 加载插件[递归方式]
    /// </summary>
    private void LoadPlugin()
    {
        if (m_Loaders != null && m_Loaders.Count > 0)
        {
            var loader = m_Loaders[0];
            m_Loaders.RemoveAt(0);
            loader.Load(LoadPlugin);
        }
        else
        {
            if (m_Callback != null)
            {
                var theCallback = m_Callback;
                // Cleared before it is invoked, so a later LoadPlugin call on the empty queue
                // cannot fire the same callback a second time.
                m_Callback = null;
                theCallback();
            }
        }
    }
}
