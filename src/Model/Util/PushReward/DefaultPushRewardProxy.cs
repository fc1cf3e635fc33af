/*
 * Implements IPushRewardProxy without showing any video. PlayVideo stores the callback and args
 * and reports success at once, so callers get callback(true, args) synchronously, and IsPlaying is
 * always false.
 */
using System;
using UnityEngine;
using Player;

/// <summary>
/// Version:1.0.0
/// Date:2019/09/23
/// Descript:激励广告奖励服务
/// </summary>
public class DefaultPushRewardProxy : IPushRewardProxy
{
    bool m_IsInit;

    Action<bool, object> m_Callback;

    object m_Args;

    public void Init()
    {
        if (m_IsInit)
        {
            return;
        }
               
        m_IsInit = true;
    }

    public void PlayVideo(Action<bool, object> callback, string sid, object args)
    {
        m_Callback = callback;
        m_Args = args;

        Complete(true);
    }

    /// <summary>
    /// The callback is cleared before it runs, so each stored callback fires at most once, even if
    /// it calls PlayVideo again.
    /// </summary>
    void Complete(bool result)
    {
        if (m_Callback != null)
        {
            Action<bool, object> callback = m_Callback;
            m_Callback = null;
            callback(result, m_Args);
        }
    }

    public bool IsPlaying
    {
        get
        {
            return false;
        }
    }

    public void Destroy()
    {

    }
}
