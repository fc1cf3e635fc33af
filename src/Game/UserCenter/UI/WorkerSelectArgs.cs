/*
 * Holds no logic: the limit defaults to one and both id lists start empty, so callers set only
 * what differs.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 打开员工选择面板时的参数
/// </summary>
public class WorkerSelectArgs
{
    public long BuildId;
    public int Limit = 1;
    public List<long> SelectedList = new List<long>();
    public Action<List<long>> Callback;
    public List<long> ValidList = new List<long>();
    public Func<ResidentActor, string> StateDescFunc;
}
