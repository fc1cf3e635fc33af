/*
 * Base for save-upgrade steps keyed by a version string. The constructor converts Version to an
 * integer once, with GameUtils.GetVersionValue. Parser logs the step before a subclass does its
 * work. CompareTo orders steps by that integer, so sorting a list of steps puts older versions
 * first.
 */
using UnityEngine;
using System;

public interface IVersionUpper
{
    int VersionValue
    {
        get;
    }
    void Parser();
}

public abstract class BaseVersionUpper : IVersionUpper, IComparable<IVersionUpper>
{
    public BaseVersionUpper()
    {
        m_VersionValue = GameUtils.GetVersionValue(Version);
    }

    public abstract string Version
    {
        get;
    }

    public virtual void Parser()
    {
        Singleton<LogMgr>.Instance.LogWarning("执行版本数据更新：", Version);
    }

    private int m_VersionValue;
    public int VersionValue
    {
        get { return m_VersionValue; }
    }

    public int CompareTo(IVersionUpper other)
    {
        if (VersionValue > other.VersionValue)
        {
            return 1;
        }
        else if (VersionValue < other.VersionValue)
        {
            return -1;
        }
        return 0;
    }
}
