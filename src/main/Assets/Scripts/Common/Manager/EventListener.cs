/*
 * Keeps a handler list for each event type and calls the handlers in registration order when that
 * event is dispatched, passing itself as sender. Adding the same delegate twice for one type
 * registers it once. Dispatch runs over a snapshot and rechecks membership before each call.
 */
using System;
using System.Collections.Generic;

public interface IEventListener<E>
{
    void AddEventListener(E type, Action<IEventListener<E>, object> handler);
    void RemoveEventListener(E type, Action<IEventListener<E>, object> handler);
    void DispatchEvent(E type, object args = null);
}

/// <summary>
/// 事件派发器
/// </summary>
public class EventListener<E> : IEventListener<E>
{
    private Dictionary<E, List<Action<IEventListener<E>, object>>> m_Handlers = new Dictionary<E, List<Action<IEventListener<E>, object>>>();

    public void AddEventListener(E type, Action<IEventListener<E>, object> handler)
    {
        List<Action<IEventListener<E>, object>> list;
        if (!m_Handlers.TryGetValue(type, out list))
        {
            list = new List<Action<IEventListener<E>, object>>();
            m_Handlers[type] = list;
        }
        // Delegate equality compares target and method, so the same method on the same object is
        // registered only once.
        if (!list.Contains(handler))
        {
            list.Add(handler);
        }
    }

    public void RemoveEventListener(E type, Action<IEventListener<E>, object> handler)
    {
        List<Action<IEventListener<E>, object>> list;
        if (m_Handlers.TryGetValue(type, out list))
        {
            // Removing an unknown type or handler does nothing; an emptied list stays in the map.
            list.Remove(handler);
        }
    }

    public void ClearEventListener()
    {
        // Removes every type's handlers at once, including ones added by outside subscribers.
        m_Handlers.Clear();
    }

    public void DispatchEvent(E type, object args = null)
    {
        List<Action<IEventListener<E>, object>> list;
        if (!m_Handlers.TryGetValue(type, out list) || list.Count == 0)
        {
            return;
        }
        // 派发时处理器可能增删自己，所以遍历副本
        var handlers = list.ToArray();
        for (int i = 0; i < handlers.Length; i++)
        {
            // A handler removed by an earlier one during this dispatch is skipped; one added
            // during dispatch first runs on the next dispatch.
            if (list.Contains(handlers[i]))
            {
                handlers[i](this, args);
            }
        }
    }
}
