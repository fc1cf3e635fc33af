/*
 * Adds work-building ids and text log entries to ResidentVo.
 */
using System.Collections.Generic;

/// <summary>
/// 族人数据
/// </summary>
public class RiskerVo : ResidentVo
{
    // 分配的工作建筑
    public List<long> AssignWorks = new List<long>();
    public List<string> Logs = new List<string>();
}
