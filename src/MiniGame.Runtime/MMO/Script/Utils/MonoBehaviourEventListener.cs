/*
 * Event store for one object, keyed by event type. Each key keeps a list of handlers, and each
 * handler is added at most once. Dispatch runs the handlers in the order they were added and
 * passes them this listener and the argument. All handlers are dropped when the object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour事件监听
/// </summary>
public class MonoBehaviourEventListener<T> : MonoBehaviour, IEventListener<T>
{
    private Dictionary<T, List<Action<IEventListener<T>, object>>> m_Store = new Dictionary<T, List<Action<IEventListener<T>, object>>>();

    public void AddEventListener(T type, Action<IEventListener<T>, object> handler)
    {
        List<Action<IEventListener<T>, object>> list;
        if (!m_Store.TryGetValue(type, out list) || list == null)
        {
            list = new List<Action<IEventListener<T>, object>>();
            m_Store[type] = list;
        }

        // Delegates compare by target and method, so adding the same method of the same object
        // twice is ignored.
        if (!list.Contains(handler))
        {
            list.Add(handler);
        }
    }

    public void RemoveEventListener(T type, Action<IEventListener<T>, object> handler)
    {
        List<Action<IEventListener<T>, object>> list;
        if (m_Store.TryGetValue(type, out list) && list != null)
        {
            if (list.Contains(handler))
            {
                list.Remove(handler);
            }
        }
    }

    public void ClearEventListener()
    {
        m_Store.Clear();
    }

    public void DispatchEvent(T type, object args = null)
    {
        List<Action<IEventListener<T>, object>> list;
        if (m_Store.TryGetValue(type, out list) && list != null)
        {
            // Handlers run from a copy, so a handler may add or remove handlers during dispatch. A
            // handler removed this way still runs in the current dispatch, and the changes take
            // effect from the next one.
            var snapshot = list.ToArray();
            for (int i = 0; i < snapshot.Length; i++)
            {
                var handler = snapshot[i];
                handler.Invoke(this, args);
            }
        }
    }

    public void OnDestroy()
    {
        ClearEventListener();    
    }
}
