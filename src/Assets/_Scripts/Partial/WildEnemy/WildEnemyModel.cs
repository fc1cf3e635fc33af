/*
 * Manages wild enemy groups. Once per in-game day, when the hour reaches the configured spawn
 * hour, it builds new groups from that day's rule and starts a handler for each one. Group data
 * lives in the saved model data, and handlers live in a separate map keyed by the same group id;
 * when a handler reports its group cleared, both entries are removed and the kill wave count
 * rises. Call InitModelCacheData first, then Init, which restores handlers for saved groups and
 * subscribes to hour updates. Kill reports are routed by enemy id to the handler that has that
 * actor on the map.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class WildEnemyModel : Model<WildEnemyModel, WildEnemyModelEvent>
{
    /// <summary>
    /// Running handlers by group id; this map is not saved and is rebuilt from the saved groups in
    /// Init.
    /// </summary>
    private Dictionary<long, WildEnemyGroupHandler> m_HandlerStore = new Dictionary<long, WildEnemyGroupHandler>();

    private WildEnemyModelVo m_ModelVo;

    /// <summary>刷新出生时间点。</summary>
    private int m_SpawnHour;

    /// <summary>预警时间点。</summary>
    private int m_WarningHour;

    #region 属性相关

    /// <summary>模块名称。</summary>
    public override string ModelName
    {
        get { return "WildEnemyModel"; }
    }

    #endregion Properties
    #region 数据相关

    /// <summary>初始化缓存数据。</summary>
    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<WildEnemyModelVo>(ModelName, null);
        if (m_ModelVo == null)
        {
            m_ModelVo = new WildEnemyModelVo();

            // Fresh data starts SpawnDay at -1, so any passDay of 0 or more counts as not yet
            // spawned.
            m_ModelVo.SpawnDay = -1;
        }

        // Both hours are read with int.Parse, so setting content that is not an integer throws a
        // FormatException here.
        Common.GameSettingLO lo_2 = Common.GameSettingLO.Get("Map_WildEnemySpawnHour");
        m_SpawnHour = int.Parse(lo_2.Content);
        Common.GameSettingLO lo_3 = Common.GameSettingLO.Get("Map_WildEnemyWarningHour");
        m_WarningHour = int.Parse(lo_3.Content);
    }

    #endregion 数据相关
    #region 初次初始化

    public void Init()
    {
        // Saved groups are already in Store, so UpdateEnemyGroups only creates and starts their
        // handlers.
        if (m_ModelVo.Store.Count > 0)
        {
            Dictionary<long, WildEnemyGroupVo>.Enumerator tor = m_ModelVo.Store.GetEnumerator();

            while (tor.MoveNext())
            {
                UpdateEnemyGroups(tor.Current.Value);
            }

            tor.Dispose();
        }

        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateHourUpdate, TimeUpdateHandler);
        // Runs the check once right away, so a day whose spawn hour has already passed spawns at
        // load instead of waiting for the next hour update.
        TimeUpdateHandler(null, null);
    }

    #endregion 初次初始化
    #region 刷新怪物

    /// <summary>时间变动监听。</summary>
    private void TimeUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        int passDay = Model<UserModel, UserModelEventType>.Instance.PassDay;
        // Spawns at most once per day. With spawn hour 20, SpawnDay 2 and passDay 3, an update at
        // hour 21 spawns and sets SpawnDay to 3, so later updates that day do nothing.
        if (m_ModelVo.SpawnDay < passDay && Model<UserModel, UserModelEventType>.Instance.GetHour() >= m_SpawnHour)
        {
            m_ModelVo.SpawnDay = passDay;
            SpawnWildEnemy(passDay);
        }
    }

    /// <summary>
    /// Adds the group to the saved data if it is missing, and starts a handler only if none exists
    /// for its id, so calling this twice for one group is harmless. The AI update and the events
    /// fire only when a handler is created.
    /// </summary>
    public void UpdateEnemyGroups(WildEnemyGroupVo vo)
    {
        if (!m_ModelVo.Store.ContainsKey(vo.Id)) { m_ModelVo.Store.Add(vo.Id, vo); }

        if (!m_HandlerStore.ContainsKey(vo.Id))
        {
            WildEnemyGroupHandler handler = Singleton<PoolManager>.Instance.Impl<WildEnemyGroupHandler>();
            handler.Init(vo, EnemyGroupKillHandler);
            handler.StartHandler();
            m_HandlerStore.Add(vo.Id, handler);

            Singleton<MapManager>.Instance.UpdateActorAi(UnitType.Risker);

            DispatchEvent(WildEnemyModelEvent.Update);
            DispatchEvent(WildEnemyModelEvent.Add);
        }
    }

    /// <summary>
    /// Callback from a handler whose group is cleared. The handler's id is used for both removals
    /// before the handler goes back to the pool. KillWave counts cleared groups, not single
    /// enemies.
    /// </summary>
    private void EnemyGroupKillHandler(WildEnemyGroupHandler handler)
    {
        if (m_ModelVo.Store.ContainsKey(handler.Id))
        {
            m_ModelVo.Store.Remove(handler.Id);

            if (m_HandlerStore.ContainsKey(handler.Id))
            {
                m_HandlerStore.Remove(handler.Id);
                Singleton<PoolManager>.Instance.Recover(handler);
            }

            m_ModelVo.KillWave++;
            DispatchEvent(WildEnemyModelEvent.Update);
            DispatchEvent(WildEnemyModelEvent.Remove);
            DispatchEvent(WildEnemyModelEvent.KillWaveUpdate);
        }
    }

    #endregion 刷新怪物
    #region 生产&清理

    /// <summary>生成野怪。</summary>
    public void SpawnWildEnemy(int passDay)
    {
        // Days past the last rule reuse the last one: with 10 rules, passDay 15 becomes 9, since
        // rules are looked up by ids 0 to Count - 1.
        passDay = Mathf.Min(passDay, Map.WildEnemyRuleLO.Dictionary.Count - 1);
        Map.WildEnemyRuleLO lo = Map.WildEnemyRuleLO.Get(passDay);
        // Creates WaveAmount groups, each with its own id and its own random edge part.
        for (int i = 0; i < lo.WaveAmount; i++)
        {
            WildEnemyGroupVo vo = GetNewEnemyGroupVo(passDay);
            UpdateEnemyGroups(vo);
        }
    }

    /// <summary>生成组对象数据。</summary>
    private WildEnemyGroupVo GetNewEnemyGroupVo(int passDay)
    {
        Map.WildEnemyRuleLO lo = Map.WildEnemyRuleLO.Get(passDay);
        WildEnemyGroupVo vo = new WildEnemyGroupVo();
        // The group id comes from SystemModel's id source for this model name.
        vo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(ModelName);
        vo.RuleId = lo.id;
        vo.SpawnIsoPosition = GetWildEnemyRandomSpawnIsoPosition();

        vo.Store = new Dictionary<long, EnemyVo>();
        vo.EnemyStock = new List<long>();
        vo.BossStock = new List<long>();
        vo.EnemySpawned = new List<long>();

        //怪物生成
        int remainder = lo.EnemyAmount;
        while (remainder > 0)
        {
            Actor.MonsterTemplateConfigLO monsterTemplateLo = Actor.MonsterTemplateConfigLO.Get(RandomUtils.GetRandomElm(lo.EnemyTemplates));
            EnemyVo enemyVo = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyVo(lo.EnemyLevel, monsterTemplateLo.SkinPath, monsterTemplateLo.Name, monsterTemplateLo.IsReverse, monsterTemplateLo.AtkRange);
            enemyVo.Type = UnitType.WildEnemy;
            enemyVo.ForceType = ForceType.Enemy;
            enemyVo.Name = monsterTemplateLo.Name;
            enemyVo.IdeaType = IdeaStateType.WildEnemy;
            enemyVo.Rewards = lo.EnemyReward;
            enemyVo.Natures = monsterTemplateLo.Natures;

            // Dictionary.Add throws if an enemy id repeats.
            vo.Store.Add(enemyVo.Id, enemyVo);
            vo.EnemyStock.Add(enemyVo.Id);

            remainder--;
        }

        // Bosses go into Store and the boss queue, which handlers spawn from only after the enemy
        // queue is empty.
        remainder = lo.BossAmount;
        while (remainder > 0)
        {
            Actor.MonsterTemplateConfigLO monsterTemplateLo = Actor.MonsterTemplateConfigLO.Get(RandomUtils.GetRandomElm(lo.BossTemplates));
            EnemyVo enemyVo = Model<BattleModel, BaseModelEvent>.Instance.GetBossVo(lo.EnemyLevel, monsterTemplateLo.SkinPath, "Boss", monsterTemplateLo.IsReverse, monsterTemplateLo.AtkRange);
            enemyVo.Type = UnitType.WildEnemy;
            enemyVo.ForceType = ForceType.Enemy;
            enemyVo.Name = "Boss";
            enemyVo.IdeaType = IdeaStateType.WildEnemy;
            enemyVo.Rewards = lo.EnemyReward;
            enemyVo.Natures = monsterTemplateLo.Natures;

            vo.Store.Add(enemyVo.Id, enemyVo);
            vo.BossStock.Add(enemyVo.Id);

            remainder--;
        }

        return vo;
    }

    /// <summary>获取随机生成点数据。</summary>
    public List<Vector2Int> GetWildEnemyRandomSpawnIsoPosition()
    {
        // Picks one random edge part and collects the edge tiles inside its rect, with xMax and
        // yMax exclusive. The result is null when there are no edge parts, and an empty list if
        // the part has no edge tiles.
        List<MapPartVo> edgePartList = Model<MapModel, MapModelEventType>.Instance.GetEdgeParts();
        if (edgePartList != null && edgePartList.Count > 0)
        {
            int randomPartIndex = RandomUtils.GetRandom(0, edgePartList.Count - 1);
            MapPartVo partVo = edgePartList[randomPartIndex];
            List<Vector2Int> spawnPosition = new List<Vector2Int>();
            for (int i = partVo.PartRect.xMin; i < partVo.PartRect.xMax; i++)
            {
                for (int j = partVo.PartRect.yMin; j < partVo.PartRect.yMax; j++)
                {
                    MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(i, j);
                    if (tile.IsEdge) { spawnPosition.Add(tile.IsoPosition); }
                }
            }

            return spawnPosition;
        }
        return null;
    }

    #endregion 生产&清理
    #region 出生&杀死

    /// <summary>[enemyId]获取对应的游荡组管理器。</summary>
    public WildEnemyGroupHandler GetGroupHandlerFormEnemy(long id)
    {
        // Linear scan that returns the first handler with this enemy on the map, or null; enemies
        // still in a queue are not found.
        WildEnemyGroupHandler handler = null;
        if (m_HandlerStore.Count > 0)
        {
            Dictionary<long, WildEnemyGroupHandler>.Enumerator tor = m_HandlerStore.GetEnumerator();

            while (tor.MoveNext())
            {
                if (tor.Current.Value.HasEnemy(id))
                {
                    handler = tor.Current.Value;
                    break;
                }
            }
            tor.Dispose();
        }

        return handler;
    }

    /// <summary>获取当前活跃野怪数量。</summary>
    public int GetWildEnemyAmount()
    {
        // Counts active groups, not single enemies.
        return m_HandlerStore.Count;
    }

    /// <summary>设置杀死野怪记录。</summary>
    public void SetEnemyDead(long id)
    {
        // Kill reports for ids that no handler has on the map are ignored.
        WildEnemyGroupHandler handler = GetGroupHandlerFormEnemy(id);
        if (handler != null)
        {
            handler.SetEnemyDead(id);
        }
    }

    #endregion 出生&杀死
    #region 外部函数

    /// <summary>
    /// 获取生成时间
    /// </summary>
    public int GetSpawnHour()
    {
        return m_SpawnHour;
    }

    /// <summary>
    /// 获取预警时间
    /// </summary>
    public int GetWarningHour()
    {
        return m_WarningHour;
    }

    /// <summary>累计杀死野怪数。</summary>
    public int GetKillWave()
    {
        return m_ModelVo.KillWave;
    }
    #endregion 外部函数

    #region 内存相关

    public override void SaveCacheData()
    {
        // Saving this also saves the group data, including the queues and spawned lists the
        // handlers have changed.
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    public override void ClearCacheData()
    {
        // Drops the data and returns every running handler to the pool before the base clears.
        m_ModelVo = null;

        if (m_HandlerStore.Count > 0)
        {
            Dictionary<long, WildEnemyGroupHandler>.Enumerator tor = m_HandlerStore.GetEnumerator();

            while (tor.MoveNext())
            {
                Singleton<PoolManager>.Instance.Recover(tor.Current.Value);
            }

            tor.Dispose();

            m_HandlerStore.Clear();
        }

        base.ClearCacheData();
    }

    #endregion 内存相关
}
