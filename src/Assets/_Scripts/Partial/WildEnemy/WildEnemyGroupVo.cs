/*
 * Saved state of one group: its rule, spawn tiles, every enemy by id, unspawned enemy and boss
 * queues, and spawned ids.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>游荡组数据对象。</summary>
public class WildEnemyGroupVo : BaseVo
{
    public long Id;
    public int RuleId;
    public List<Vector2Int> SpawnIsoPosition;
    public Dictionary<long, EnemyVo> Store;
    public List<long> EnemyStock;
    public List<long> BossStock;
    public List<long> EnemySpawned;
}
