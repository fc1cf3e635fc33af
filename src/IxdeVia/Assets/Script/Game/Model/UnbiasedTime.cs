using System;

/// <summary>
/// 时间源
/// </summary>
public class UnbiasedTime : Singleton<UnbiasedTime>
{
    public DateTime Now()
    {
        return DateTime.Now;
    }
}
