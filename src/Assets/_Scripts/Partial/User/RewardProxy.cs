/*
 * Holds reward table data for the current flow: fixed amounts per reward type, plus grouped and
 * weighted random reward sets.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>[write log]当前流程读表数据。</summary>
public class RewardProxy
{
    public Dictionary<RewardType, int> BaseRewards;     //奖励，key模块，value数量
    public List<Dictionary<int, Dictionary<RewardType, RewardVo>>> OnceRandomRewards;  //一次组随机奖励{组Id-{模块-数值}}
    public List<Dictionary<float, Dictionary<RewardType, RewardVo>>> TimesRandomRewards;   //多次随机奖励{最大随机数-{模块-数值}}
}
