/*
 * Clock that fixes its start moment once, as the device time minus the time already run. Now adds
 * Time.realtimeSinceStartup to that start, so later changes to the device clock do not move it.
 */
using System;
using UnityEngine;

/// <summary>
/// 时间源：启动时的设备时间，加上启动以来的真实时间（后台暂停期间也计时）
/// </summary>
public class UnbiasedTime : Singleton<UnbiasedTime>
{
    private DateTime m_StartTime = DateTime.Now.AddSeconds(-Time.realtimeSinceStartup);

    public DateTime Now()
    {
        return m_StartTime.AddSeconds(Time.realtimeSinceStartup);
    }
}
