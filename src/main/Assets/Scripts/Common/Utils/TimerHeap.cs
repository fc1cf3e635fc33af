/*
 * Runs delayed and repeating callbacks from two lists kept sorted by NextTick. Regular timers use
 * m_Timestamp, which OnUpdate advances by deltaTime, so they halt while UpdateManager is paused.
 * Force timers compare against Time.time in OnLateUpdate, which is a force handler, so they run
 * during a pause. Each add sorts its list and re-registers the heap, and each update pops due
 * timers from the front, re-queues repeating ones and runs their actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimerHeap : Singleton<TimerHeap>, IUpdate, IForceLateUpdate
{
    private float m_Timestamp;
    /// <summary>
    /// Shared by both lists and pre-incremented, so the first id is 1 and RemoveTimer can search
    /// both lists with one id.
    /// </summary>
    private UInt32 m_NextTimerID;
    private List<AbsTimerData> m_Timers = new List<AbsTimerData>();
    private List<AbsTimerData> m_ForceTimers = new List<AbsTimerData>();

    public TimerHeap()
    {
        // The regular clock starts at the user model's timestamp, not at 0.
        m_Timestamp = Model<UserModel, UserModelEventType>.Instance.Timestamp;
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }

    public UInt32 AddTimerForce(float interval, Action handler)
    {
        // A zero delay makes the first call due at once; later calls come every interval.
        TimerData p = GetTimerForceData(new TimerData(), 0.0f, interval);
        p.Action = handler;
        return AddTimerForce(p);
    }

    public UInt32 CallLaterForce(Action handler)
    {
        // Without an explicit delay, a call fires 0.05 seconds later.
        TimerData p = GetTimerForceData(new TimerData(), 0.05f, 0f);
        p.Action = handler;
        return AddTimerForce(p);
    }

    public UInt32 CallLaterForce(float delay, Action handler)
    {
        TimerData p = GetTimerForceData(new TimerData(), delay, 0f);
        p.Action = handler;
        return AddTimerForce(p);
    }

    public UInt32 CallLaterForce<T>(float delay, Action<T> handler, T arg1)
    {
        TimerData<T> p = GetTimerForceData(new TimerData<T>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        return AddTimerForce(p);
    }

    public UInt32 CallLaterForce<T, U>(float delay, Action<T, U> handler, T arg1, U arg2)
    {
        TimerData<T, U> p = GetTimerForceData(new TimerData<T, U>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        p.Arg2 = arg2;
        return AddTimerForce(p);
    }

    public UInt32 CallLaterForce<T, U, V>(float delay, Action<T, U, V> handler, T arg1, U arg2, V arg3)
    {
        TimerData<T, U, V> p = GetTimerForceData(new TimerData<T, U, V>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        p.Arg2 = arg2;
        p.Arg3 = arg3;
        return AddTimerForce(p);
    }

    public UInt32 AddTimer(float interval, Action handler)
    {
        // Example: with Timestamp at 10, AddTimer(2, h) sets NextTick to 10, so h runs on the next
        // update and then at 12, 14 and so on.
        TimerData p = GetTimerData(new TimerData(), 0f, interval);
        p.Action = handler;
        return AddTimer(p);
    }

    public UInt32 CallLater(Action handler)
    {
        TimerData p = GetTimerData(new TimerData(), 0.05f, 0f);
        p.Action = handler;
        return AddTimer(p);
    }

    public UInt32 CallLater(float delay, Action handler)
    {
        TimerData p = GetTimerData(new TimerData(), delay, 0f);
        p.Action = handler;
        return AddTimer(p);
    }

    public UInt32 CallLater<T>(float delay, Action<T> handler, T arg1)
    {
        TimerData<T> p = GetTimerData(new TimerData<T>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        return AddTimer(p);
    }

    public UInt32 CallLater<T, U>(float delay, Action<T, U> handler, T arg1, U arg2)
    {
        TimerData<T, U> p = GetTimerData(new TimerData<T, U>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        p.Arg2 = arg2;
        return AddTimer(p);
    }

    public UInt32 CallLater<T, U, V>(float delay, Action<T, U, V> handler, T arg1, U arg2, V arg3)
    {
        TimerData<T, U, V> p = GetTimerData(new TimerData<T, U, V>(), delay, 0f);
        p.Action = handler;
        p.Arg1 = arg1;
        p.Arg2 = arg2;
        p.Arg3 = arg3;
        return AddTimer(p);
    }

    /// <summary>
    /// Ids are unique across both lists, so at most one timer is removed.
    /// </summary>
    public void RemoveTimer(UInt32 timerId)
    {
        RemoveTimerFromList(timerId, m_Timers);
        RemoveTimerFromList(timerId, m_ForceTimers);
    }

    private void RemoveTimerFromList(UInt32 timerId, List<AbsTimerData> list)
    {
        if (list.Count > 0)
        {
            int index = -1;
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].Id == timerId)
                {
                    index = i;
                    break;
                }
            }

            if (index >= 0)
            {
                list.RemoveAt(index);
            }
        }
    }

    private AbsTimerData GetTimeData(UInt32 timerId)
    {
        for (int i = 0, count = m_Timers.Count; i < count; i++)
        {
            if (m_Timers[i].Id == timerId)
            {
                return m_Timers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Due timers are drained in a loop, so a long frame can fire a repeating timer several times.
    /// Example: NextTick 10, interval 0.5, timestamp moving from 10 to 11.2 fires at 10, 10.5 and
    /// 11, then stops at 11.5.
    /// </summary>
    public void OnUpdate(float deltaTime)
    {
        m_Timestamp += deltaTime;
        while (m_Timers.Count > 0)
        {
            AbsTimerData p = m_Timers[0];
            if (Timestamp < p.NextTick)
            {
                break;
            }

            m_Timers.RemoveAt(0);
            // An interval of zero or less means one-shot. A repeating timer is re-queued with the
            // same id before its action runs, so the action can cancel it with RemoveTimer.
            if (p.Interval > 0)
            {
                p.NextTick += p.Interval;
                AddTimer(p);
                p.DoAction();
            }
            else
            {
                RemoveTimer(p.Id);
                p.DoAction();
            }
        }
    }

    /// <summary>
    /// Force timers compare against Time.time, which follows Unity's scaled game time, not the
    /// m_Timestamp clock.
    /// </summary>
    public void OnLateUpdate(float deltaTime)
    {
        while (m_ForceTimers.Count > 0)
        {
            AbsTimerData p = m_ForceTimers[0];
            if (Time.time < p.NextTick)
            {
                break;
            }

            m_ForceTimers.RemoveAt(0);
            if (p.Interval > 0)
            {
                p.NextTick += p.Interval;
                AddTimerForce(p);
                p.DoAction();
            }
            else
            {
                RemoveTimer(p.Id);
                p.DoAction();
            }
        }
    }


    /// <summary>
    /// Only regular timers are dropped; force timers and the id counter are untouched.
    /// </summary>
    public void Reset()
    {
        m_Timers.Clear();
    }

    private UInt32 AddTimerForce(AbsTimerData p)
    {
        m_ForceTimers.Add(p);
        // Sorting after every add keeps the earliest NextTick at index 0, which the update loops
        // depend on to stop at the first timer that is not yet due.
        m_ForceTimers.Sort(Sort);
        Singleton<UpdateManager>.Instance.AddHandler(this);
        return p.Id;
    }

    private UInt32 AddTimer(AbsTimerData p)
    {
        m_Timers.Add(p);
        m_Timers.Sort(Sort);
        Singleton<UpdateManager>.Instance.AddHandler(this);
        return p.Id;
    }

    /// <summary>
    /// List.Sort is not stable, so timers with equal NextTick may fire in any order.
    /// </summary>
    private int Sort(AbsTimerData a, AbsTimerData b)
    {
        if (a.NextTick < b.NextTick)
        {
            return -1;
        }
        else if (a.NextTick > b.NextTick)
        {
            return 1;
        }

        return 0;
    }

    private T GetTimerForceData<T>(T p, float delay, float interval) where T : AbsTimerData
    {
        p.Interval = interval;
        p.Id = ++m_NextTimerID;
        p.NextTick = Time.time + delay;
        return p;
    }

    private T GetTimerData<T>(T p, float delay, float interval) where T : AbsTimerData
    {
        p.Interval = interval;
        p.Id = ++m_NextTimerID;
        // Regular timers are scheduled on m_Timestamp; mixing in Time.time here would put them on
        // the wrong clock.
        p.NextTick = Timestamp + delay;
        return p;
    }

    public float Timestamp => m_Timestamp;

    public void ResetTime(float value)
    {
        m_Timestamp = value;
    }

    /// <summary>
    /// Moves the clock without touching scheduled NextTick values. For example, FixTime(5) makes a
    /// timer due at 20 fire once the clock passes 15 in unshifted terms.
    /// </summary>
    public void FixTime(float value)
    {
        m_Timestamp += value;
    }
}
