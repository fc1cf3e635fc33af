/*
 * Runs one wild enemy group on the map from its saved group data. A timer pulls enemy ids one at a
 * time from the enemy queue, then, after a pause, from the boss queue, and places each as a pooled
 * actor at a random spawn tile. Actors on the map are tracked by id, so a kill report can grant
 * the rule's enemy or boss reward and remove that actor. The queues and the spawned list are the
 * group data's own lists, so spawning progress is kept in that data. Call Init before
 * StartHandler; once the group's last enemy is removed, the callback given to Init runs once.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>野怪组控制者。</summary>
public class WildEnemyGroupHandler : IPoolInstance
{
    private const float EnemySpawnInterval = 0.5f;//0.5
    /// <summary>
    /// Pause, in seconds, after the current queue empties and before StartSpawnHandler picks the
    /// next queue.
    /// </summary>
    private const float BossSpawnInterval = 3f;//3

    private WildEnemyGroupVo m_Vo;
    private Map.WildEnemyRuleLO m_Lo;
    private Action<WildEnemyGroupHandler> m_Handler;
    /// <summary>
    /// Id of whichever timer is pending, either the spawn timer or the delayed restart; 0 means
    /// none, and ClearTimer relies on that.
    /// </summary>
    private uint m_SpawnTimerId;
    /// <summary>
    /// Same list object as the group data's EnemyStock or BossStock, so removing an id here also
    /// updates the saved queue.
    /// </summary>
    private List<long> m_CurSpawnList;
    /// <summary>
    /// Actors currently on the map, keyed by enemy id; enemies still waiting in a queue are not in
    /// here.
    /// </summary>
    private Dictionary<long, WildEnemyActor> m_AppearEnemyStore = new Dictionary<long, WildEnemyActor>();

    public void Init(WildEnemyGroupVo vo, Action<WildEnemyGroupHandler> handler = null)
    {
        m_Vo = vo;
        m_Lo = Map.WildEnemyRuleLO.Get(vo.RuleId);
        m_Handler = handler;
    }

    /// <summary>开始处理。</summary>
    public void StartHandler()
    {
        StartSpawnHandler();

        // Re-creates actors for enemies that were spawned earlier, such as in groups restored from
        // saved data; they keep the Position stored on their enemy data instead of getting a new
        // spawn tile.
        if (m_Vo.EnemySpawned.Count > 0)
        {
            for (int i = 0; i < m_Vo.EnemySpawned.Count; i++)
            {
                long id = m_Vo.EnemySpawned[i];
                EnemyVo vo = m_Vo.Store[id];
                WildEnemyActor actor = Singleton<PoolManager>.Instance.Impl<WildEnemyActor>();
                actor.Init(vo);
                Singleton<MapManager>.Instance.AddUnit(actor, true);
                m_AppearEnemyStore.Add(vo.Id, actor);

                actor.FreeActor();
            }
        }
    }

    #region 生成

    /// <summary>开始运行生成器。</summary>
    private void StartSpawnHandler()
    {
        // Clearing first leaves only one pending timer when this runs again from the delayed
        // restart.
        ClearTimer();

        // Enemies come before bosses: with 3 enemies and 1 boss queued, this gets EnemyStock; once
        // that is empty it gets BossStock; once both are empty it gets null, no timer is added,
        // and spawning ends.
        m_CurSpawnList = GetCurSpawnList();
        if (m_CurSpawnList != null)
        {
            m_SpawnTimerId = Singleton<TimerHeap>.Instance.AddTimer(EnemySpawnInterval, CreateEnemy);
        }
    }

    /// <summary>检查库存。</summary>
    private List<long> GetCurSpawnList()
    {
        if (m_Vo.EnemyStock.Count > 0)
        {
            return m_Vo.EnemyStock;
        }
        if (m_Vo.BossStock.Count > 0)
        {
            return m_Vo.BossStock;
        }

        return null;
    }

    /// <summary>移除计时器。</summary>
    private void ClearTimer()
    {
        if (m_SpawnTimerId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_SpawnTimerId);
            m_SpawnTimerId = 0;
        }
    }

    /// <summary>生成角色。</summary>
    private void CreateEnemy()
    {
        if (m_CurSpawnList != null && m_CurSpawnList.Count > 0)
        {
            // Takes the head of the queue and records it as spawned before the actor is built, so
            // the saved data already lists it as on the map.
            long id = m_CurSpawnList[0];
            m_CurSpawnList.RemoveAt(0);
            m_Vo.EnemySpawned.Add(id);

            EnemyVo vo = m_Vo.Store[id];
            // Only newly spawned enemies get a random spawn tile, and the chosen position is
            // stored on the enemy data.
            vo.Position = GetValidPatrolPosition();
            WildEnemyActor actor = Singleton<PoolManager>.Instance.Impl<WildEnemyActor>();
            actor.Init(vo);
            Singleton<MapManager>.Instance.AddUnit(actor, true);
            m_AppearEnemyStore.Add(vo.Id, actor);

            actor.FreeActor();
        }
        else
        {
            // The queue is empty: stop the current timer and rerun StartSpawnHandler after
            // BossSpawnInterval, which moves on to the next non-empty queue or stops.
            ClearTimer();
            m_SpawnTimerId = Singleton<TimerHeap>.Instance.CallLater(BossSpawnInterval, StartSpawnHandler);
        }
    }

    /// <summary>获取一个有效的出生位置。</summary>
    public Vector3 GetValidPatrolPosition()
    {
        // Picks one tile from the group's spawn tiles and converts it to a world position, with Z
        // adjusted for the isometric map.
        Vector2Int isoPos = RandomUtils.GetRandomElm(m_Vo.SpawnIsoPosition);
        return IsometricUtils.FixActorPositionZ(Singleton<MapManager>.Instance.GetWorldPosition(isoPos));
    }

    #endregion

    #region 外部函数

    /// <summary>包含目标怪物。</summary>
    public bool HasEnemy(long id)
    {
        // Only actors now on the map count, so an enemy still waiting in a queue gives false.
        return m_AppearEnemyStore.ContainsKey(id);
    }

    /// <summary>设置杀死成员。</summary>
    public void SetEnemyDead(long id)
    {
        if (m_AppearEnemyStore.ContainsKey(id))
        {
            // For an enemy on the map: take it off the map, grant the rule's boss or enemy reward,
            // add one to the kill log, then lock it and play its death.
            WildEnemyActor actor = m_AppearEnemyStore[id];
            Singleton<MapManager>.Instance.RemoveUnit(actor, false);
            if (actor.EnemyVo.IsBoss)
            {
                WriteRewards(m_Lo.BossReward);
            }
            else
            {
                WriteRewards(m_Lo.EnemyReward);
            }
            m_AppearEnemyStore.Remove(id);
            Model<UserModel, UserModelEventType>.Instance.AddKillEnemyLog(1);

            actor.LockActor();   //lock
            actor.PlayDeadThenRecover();    //dead then callback
        }

        // The id is removed from the saved lists even when no actor was found for it.
        if (m_Vo.EnemySpawned.Contains(id))
        {
            m_Vo.EnemySpawned.Remove(id);
        }

        if (m_Vo.Store.ContainsKey(id))
        {
            m_Vo.Store.Remove(id);
            // Store holds every enemy of the group, queued ones included, so the group completes
            // only when all of them are removed; Complete is the last step because its callback
            // may send this handler back to the pool.
            if (m_Vo.Store.Count <= 0)
            {
                Complete();
            }
        }
    }

    /// <summary>领取奖励。</summary>
    private void WriteRewards(List<jsonDataLo.RewardLo> rewards)
    {
        if (rewards != null)
        {
            // Rewards are built with factor 1 and written into the list from
            // RiskerModel.GetResidentList; a null reward list or a null result skips the write.
            RewardList list = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(rewards, 1f);
            if (list != null)
            {
                list.WriteIn(Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList(), 1f, false, true);
            }
        }
    }

    /// <summary>完成</summary>
    private void Complete()
    {
        Singleton<LogMgr>.Instance.Log("野怪被清除。");

        if (m_Handler != null)
        {
            // The callback is cleared before it runs, so it fires at most once even if another
            // kill reaches Complete during it.
            Action<WildEnemyGroupHandler> temp = m_Handler;
            m_Handler = null;

            temp(this);
        }
    }

    public long Id
    {
        get { return m_Vo.Id; }
    }

    public WildEnemyGroupVo Vo
    {
        get { return m_Vo; }
    }
    #endregion

    #region 回收相关

    public void Impl()
    {
    }

    public void Recover()
    {
        // Stops any pending timer, drops the group and rule data, then locks each actor on the map
        // and returns it to the pool; the group's saved lists are left as they are.
        ClearTimer();
        m_Vo = null;
        m_Lo = null;

        if (m_AppearEnemyStore.Count > 0)
        {
            Dictionary<long, WildEnemyActor>.Enumerator tor = m_AppearEnemyStore.GetEnumerator();

            while (tor.MoveNext())
            {
                WildEnemyActor actor = tor.Current.Value;
                actor.LockActor();
                Singleton<PoolManager>.Instance.Recover(actor);
            }

            tor.Dispose();
            m_AppearEnemyStore.Clear();
        }
        m_Handler = null;
    }

    #endregion
}
