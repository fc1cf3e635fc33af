using UnityEngine;
using Common;

using System.Collections.Generic;

/// <summary>
/// 战斗系统配置节
/// </summary>
public class BattleConfigVo
{
    /// <summary>
    /// 配置索引
    /// </summary>
    public int Index;
    /// <summary>
    /// 战斗类型
    /// </summary>
    public BattleType Type;
    /// <summary>
    /// 入口位置
    /// </summary>
    public Vector2Int EntryIsoPosition   ;
    /// <summary>
    /// 战斗成员
    /// </summary>
    public List<long> Fighters    ;
    /// <summary>
    /// 战力
    /// </summary>
    public Dictionary<long,float> InBattleFighters  ;
    /// <summary>
    /// 集结战斗成员
    /// </summary>
    public List<long> RallyFighters;
    /// <summary>
    /// 最大战斗次数
    /// </summary>
    public int MaxEvent;
    /// <summary>
    /// 击杀怪物数量
    /// </summary>
    public int Killed;
    /// <summary>
    /// 怪物数量
    /// </summary>
    public int MaxEnemy;
    /// <summary>
    /// Each event's Distance is measured from the one before it. Distances of 10, 5 and 8 place
    /// events at 10, 15 and 23.
    /// </summary>
    public List<BattleEventVo> Events;
    public float Distance;
    /// <summary>
    /// 地图资源名
    /// </summary>
    public string MapTileName;
    public List<string> Logs;
    /// <summary>
    /// 战斗结果类型
    /// </summary>
    public BattleResultType ResultType;
}
public class BattleEventVo
{
    /// <summary>
    /// 距离上一个
    /// </summary>
    public float Distance;
    /// <summary>
    /// 发放宝箱数量
    /// </summary>
    public int BoxReward;
    /// <summary>
    /// 出怪列表
    /// </summary>
    public List<EnemyVo> Enemies;
}
