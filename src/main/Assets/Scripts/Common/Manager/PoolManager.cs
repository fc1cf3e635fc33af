/*
 * Pools IPoolInstance objects in one list per concrete type. Impl reuses a pooled instance or
 * creates one with a parameterless constructor, then calls its Impl hook. Recover calls the
 * Recover hook and stores the instance for reuse.
 */
using System;
using System.Collections.Generic;

public class PoolManager : Singleton<PoolManager>
{
    private const string InterfaceName = "IPoolInstance";
    /// <summary>
    /// Only the starting capacity of each list; a list grows past 50 if more instances are
    /// recovered.
    /// </summary>
    private const int Capacity = 50;

    private Dictionary<Type, List<IPoolInstance>> m_Store = new Dictionary<Type, List<IPoolInstance>>();

    public T Impl<T>()
    {
        Type t = typeof(T);
        // The interface is looked up by name; a type without it gets a warning and default(T),
        // which is null for reference types.
        if (t.GetInterface(InterfaceName) == null )
        {
            Singleton<LogMgr>.Instance.LogWarning(t.Name, "不是对象池类型!");
            return default(T);
        }

        if (m_Store.ContainsKey(t) == false)
        {
            m_Store[t] = new List<IPoolInstance>(Capacity);
        }

        List<IPoolInstance> list = m_Store[t];
        IPoolInstance ins;
        if (list.Count > 0)
        {
            // Takes the oldest pooled instance; because Recover appends at the end, reuse is
            // first-in, first-out.
            ins = list[0];
            list.RemoveAt(0);
        }
        else
        {
            ins = Activator.CreateInstance(t) as IPoolInstance;
        }

        ins.Impl();
        return (T)ins;
    }

    public IPoolInstance Impl(Type type)
    {
        if (type.GetInterface(InterfaceName) == null)
        {
            Singleton<LogMgr>.Instance.LogWarning( type.Name, "不是对象池类型!");
            return null;
        }

        if (m_Store.ContainsKey(type) == false)
        {
            m_Store[type] = new List<IPoolInstance>(Capacity);
        }

        List<IPoolInstance> list = m_Store[type];
        IPoolInstance ins;
        if (list.Count > 0)
        {
            ins = list[0];
            list.RemoveAt(0);
        }
        else
        {
            ins = Activator.CreateInstance(type) as IPoolInstance;
        }

        ins.Impl();
        return ins;
    }

    public void Recover(IPoolInstance ins)
    {
        if (ins == null)
        {
            return;
        }

        Type t = ins.GetType();

        if (m_Store.ContainsKey(t) == false)
        {
            m_Store[t] = new List<IPoolInstance>(Capacity);
        }

        List<IPoolInstance> list = m_Store[t];
        // An instance already in the pool is rejected with a warning, so its Recover hook does not
        // run twice.
        if (list.Contains(ins))
        {
            Singleton<LogMgr>.Instance.LogWarning("对象池中已存在该对象，出现重复回收的问题，请检查代码。");
            return;
        }

        ins.Recover();
        // Stored under the runtime type, so Impl<T> finds it only when T is that exact class.
        list.Add(ins);
    }


}
