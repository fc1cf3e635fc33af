/*
 * Loads the "LocalData" config bytes asynchronously, parses them on a thread-pool worker through
 * LocalDataParserMgr, and hands completion back to the update loop. Load stores the callback and
 * registers for updates. CompleteHandler passes the bytes to LocalDataProgressThread, which sets
 * m_IsDone only after a successful parse. OnUpdate polls that flag, runs the callback once and
 * unregisters.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public class LocalDataMgr : Singleton<LocalDataMgr>,IForceUpdate
{
    private Action m_Handler;
    /// <summary>
    /// Written by the worker thread and read by OnUpdate; if parsing throws it stays false, so the
    /// callback never runs and polling goes on.
    /// </summary>
    private bool m_IsDone;

    public void Load(Action callback = null)
    {
        m_Handler = callback;
        Singleton<GameResMgr>.Instance.GetConfigBytesAsync("LocalData", CompleteHandler);
        // Registered as IForceUpdate, so polling continues even while UpdateManager is paused.
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }

    public bool HasInited
    {
        get { return m_IsDone; }
    }

    private void CompleteHandler(object data, object args)
    {
        Byte[] buffer = null;
        if (data is TextAsset)
        {
            buffer = (data as TextAsset).bytes;
        }
        else
        {
            // Data that is neither a TextAsset nor a byte array gives null here; the MemoryStream
            // constructor then throws on the worker, where the exception is only logged.
            buffer = data as Byte[];
        }
        ThreadPool.QueueUserWorkItem(LocalDataProgressThread, buffer);
    }

    private void LocalDataProgressThread(object obj)
    {
        try
        {
            using (MemoryStream stream = new MemoryStream(obj as Byte[]))
            {
                LocalDataParserMgr.WriteBinaryData(new BinaryReader(stream));
            }
            m_IsDone = true;
        }
        catch (Exception ex)
        {
            Singleton<LogMgr>.Instance.LogException(ex);
        }
    }

    public void OnUpdate(float deltaTime)
    {
        if (!m_IsDone)
        {
            return;
        }

        Action tHandler = m_Handler;
        m_Handler = null;
        if (null != tHandler)
        {
            tHandler();
        }

        Singleton<UpdateManager>.Instance.RemoveHandler(this);
    }
}
