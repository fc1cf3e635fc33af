/*
 * Describes scheduled callbacks. The abstract base holds the id, the repeat interval and the next
 * due time. Each subclass stores a delegate taking zero to three arguments, plus the argument
 * values that DoAction passes to it. A null Action throws when DoAction runs.
 */
using System;

/// <summary>
/// 定时器数据
/// </summary>
public abstract class AbsTimerData
{
    public UInt32 Id;
    // 重复间隔，0为只执行一次
    public float Interval;
    // 下次执行的时间
    public float NextTick;

    public abstract void DoAction();
}

public class TimerData : AbsTimerData
{
    public Action Action;

    public override void DoAction()
    {
        Action();
    }
}

public class TimerData<T> : AbsTimerData
{
    public Action<T> Action;
    public T Arg1;

    public override void DoAction()
    {
        Action(Arg1);
    }
}

public class TimerData<T, U> : AbsTimerData
{
    public Action<T, U> Action;
    public T Arg1;
    public U Arg2;

    public override void DoAction()
    {
        Action(Arg1, Arg2);
    }
}

public class TimerData<T, U, V> : AbsTimerData
{
    public Action<T, U, V> Action;
    public T Arg1;
    public U Arg2;
    public V Arg3;

    public override void DoAction()
    {
        Action(Arg1, Arg2, Arg3);
    }
}
