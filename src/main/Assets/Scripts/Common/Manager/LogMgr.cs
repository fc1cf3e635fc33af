/*
 * Logs through Unity's Debug and keeps the newest 200 messages in memory for a log panel. Each
 * call joins its arguments with spaces and appends the text under a lock. Once the count passes
 * 200, the oldest entry is dropped. GetLogs returns a copy taken under the same lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 日志管理器，保留最近的日志给日志面板
/// </summary>
public class LogMgr : Singleton<LogMgr>
{
    private const int Capacity = 200;
    private List<string> m_Logs = new List<string>();

    public void Log(params object[] args)
    {
        Debug.Log(Record(args));
    }

    public void LogWarning(params object[] args)
    {
        Debug.LogWarning(Record(args));
    }

    public void LogError(params object[] args)
    {
        Debug.LogError(Record(args));
    }

    public void LogException(Exception ex)
    {
        Record(ex.ToString());
        Debug.LogException(ex);
    }

    public List<string> GetLogs()
    {
        lock (m_Logs)
        {
            // Callers get a copy, so they can iterate it while other threads keep logging.
            return new List<string>(m_Logs);
        }
    }

    private string Record(params object[] args)
    {
        var msg = string.Join(" ", args);
        lock (m_Logs)
        {
            m_Logs.Add(msg);
            if (m_Logs.Count > Capacity)
            {
                m_Logs.RemoveAt(0);
            }
        }
        return msg;
    }
}
