/*
 * Runs cave features on locked map parts and holds the data types for builds and caves. A timer
 * places cave buildings on locked map parts. Paying gold starts an exploration battle inside a
 * cave. Pooled spawners release enemies out of caves onto the map. CaveModel keeps its saved state
 * in m_ModelVo and its live spawners in m_EnemySpawnerStore. InitModelCacheData must run before
 * Init, because Init reads the loaded state. ClearCacheData undoes what Init set up: the map
 * listener, the spawn timer and the pooled spawners.
 */
using System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Text;
using UnityEngine;
using global::Common;
using global::Map;
using ExModelBuildConfigLO = global::Map.BuildConfigLO;

/// <summary>
/// Holds two integer id lists; both start empty rather than null, so callers can enumerate them
/// without a null check.
/// </summary>
public class BuildModelVo
{
    public List<int> UnlockBuilds = new List<int>();
    public List<int> UnlockProduces = new List<int>();
}

/// <summary>
/// Data record for one building. Store has no initializer and can be null, while BindWorkers starts
/// as an empty list and IsExport starts true.
/// </summary>
public class BuildVo : BaseVo
{
    public long Id;
    public int BaseId;
    public int Level;
    public bool IsPreview;
    public Vector2Int IsoPosition;
    public DirectionType Direction;
    public Dictionary<int, ItemVo> Store;
    public List<long> BindWorkers = new List<long>();
    public int JobTask;
    public float CooldownTime;
    public float StartTime;
    public UnitProVo ProVo;
    public bool IsDead;
    public bool IsExport = true;
    public bool IsDismantling;  //是否是拆除中
}

/// <summary>
/// Owns cave spawning, cave exploration battles and cave enemy spawners, and persists their data
/// under ModelName through UserCacheMananger.
/// </summary>
public class CaveModel : Model<CaveModel, CaveModelEventType>
{
    /// <summary>
    /// Persisted state: loaded in InitModelCacheData and written back in SaveCacheData; DataStore
    /// and SpawnEnemiesStore are keyed by cave building id.
    /// </summary>
    private CaveModelVo m_ModelVo;
    /// <summary>
    /// Zero means no spawn timer is pending; every scheduling path checks this or clears it first,
    /// so at most one spawn timer is pending.
    /// </summary>
    private uint m_TimerId;
    /// <summary>
    /// Expression string checked in ClearCaveComplete to decide whether cave rewards go through the
    /// result panel.
    /// </summary>
    private string m_AdvertisingRewardCondition;
    /// <summary>
    /// Multiplier handed to BattleResultPanel together with the rewards when the advertising
    /// condition passes.
    /// </summary>
    private float m_AdvertisingRewardFactor;
    /// <summary>
    /// Live spawners keyed by cave building id; spawner.Id returns its vo Id, which is the proxy id
    /// it was created for.
    /// </summary>
    private Dictionary<long, CaveEnemySpawner> m_EnemySpawnerStore = new Dictionary<long, CaveEnemySpawner>();
    public override string ModelName { get { return "CaveModel"; } }

    public override void InitModelCacheData()
    {
        // With no cached store, a fresh CaveModelVo is used, so m_ModelVo is non-null after this
        // method.
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<CaveModelVo>(ModelName, null);
        if (m_ModelVo == null)
        {
            m_ModelVo = new CaveModelVo();
        }

        GameSettingLO GameSetting = GameSettingLO.Get("User_CaveAdvertisingRewardUnlock");
        m_AdvertisingRewardCondition = GameSetting.Content;

        GameSetting = GameSettingLO.Get("User_CaveAdvertisingRewardFactor");
        // InvariantCulture makes a setting such as "1.5" parse as 1.5 whatever the device locale's
        // decimal separator is.
        m_AdvertisingRewardFactor = float.Parse(GameSetting.Content, global::System.Globalization.CultureInfo.InvariantCulture);
    }
    
    /// <summary>
    /// Restores runtime state from m_ModelVo: resumes battles, restarts spawners, listens for map
    /// part changes, and arms the spawn timer.
    /// </summary>
    public void Init()
    {
        // Only caves with a non-null ConfigVo are resumed; AbandonExplore nulls ConfigVo, so
        // abandoned caves keep their record but get no battle.
        foreach (var item in m_ModelVo.DataStore)
        {
            if (item.Value.ConfigVo != null)
            {
                CreateBattle(item.Value);
            }
        }

        if (m_ModelVo.SpawnEnemiesStore != null && m_ModelVo.SpawnEnemiesStore.Count > 0)
        {
            foreach (var item in m_ModelVo.SpawnEnemiesStore)
            {
                // Each key is already in SpawnEnemiesStore, so SpawnCaveEnemies reuses the saved
                // record (remaining count and living enemies) instead of creating a new one.
                SpawnCaveEnemies(item.Value.Id);
            }
        }

        Model<MapModel, MapModelEventType>.Instance.AddEventListener(MapModelEventType.MapPartChange, MapPartStateUpdateHandler);

        CaveRuleLO initRuleLo = GetCaveLo();
        // The guard keeps Init from stacking a second timer when one is already pending.
        if (m_TimerId <= 0 && initRuleLo != null)
        {
            m_TimerId = Singleton<TimerHeap>.Instance.CallLater(initRuleLo.CaveSpawnCD, TimerDoneHandler);
        }
    }

    /// <summary>
    /// When a map part changes, each cave building whose iso position lies inside that part's rect
    /// runs job task 0.
    /// </summary>
    private void MapPartStateUpdateHandler(IEventListener<MapModelEventType> target, object args)
    {
        MapPartVo vo = (MapPartVo)args;
        if (vo != null)
        {
            List<BuildProxy> builds = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.Cave);
            if (builds != null)
            {
                for (int i = 0; i < builds.Count; i++)
                {
                    BuildProxy proxy = builds[i];
                    if (vo.PartRect.Contains(proxy.IsoPosition))
                    {
                        proxy.ExecuteJobTask(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counts caves standing on locked tiles and spawns one more if below the current rule's limit.
    /// Example: limit 3, one cave, so one is spawned, count becomes 2, and the timer is rearmed.
    /// With limit 2 and one cave, the spawn brings count to 2 and no timer is set;
    /// ClearCaveComplete rearms it later.
    /// </summary>
    private void SpawnUpdateHandler()
    {
        int count = 0;
        List<BuildProxy> builds = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(BuildType.Cave);
        if (builds != null)
        {
            for (int i = 0; i < builds.Count; i++)
            {
                MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(builds[i].IsoPosition);
                if (tile.PartType == MapPartType.Locked)
                {
                    count++;
                }
            }
        }
        
        CaveRuleLO ruleLo = GetCaveLo();
        if (ruleLo != null)
        {
            if (count < ruleLo.CaveSpawnLimit)
            {
                SpawnCave();
                // The count rises even if SpawnCave found no free tile, so the rearm decision
                // treats this tick as a spawn.
                count++;
            }

            if (count < ruleLo.CaveSpawnLimit)
            {
                ClearCaveTimer();
                m_TimerId = Singleton<TimerHeap>.Instance.CallLater(ruleLo.CaveSpawnCD, TimerDoneHandler);
            }
        }
    }
    
    private void TimerDoneHandler()
    {
        // The timer has already fired, so its id is reset first; ClearCaveTimer then does not
        // remove a spent id, and the guards see no pending timer.
        m_TimerId = 0;
        SpawnUpdateHandler();
    }

    public CaveRuleLO GetCaveLo()
    {
        // The rule is looked up by the number of enabled map parts, so cave settings change as
        // more of the map opens.
        return CaveRuleLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);
    }

    /// <summary>
    /// Places one cave on a random locked map part in two passes and stops after the first
    /// placement. The first pass only accepts parts that have no cave yet. The second pass accepts
    /// any part with at least one empty tile, even one that already has a cave.
    /// </summary>
    private void SpawnCave()
    {
        List<MapPartVo> lockedList = Model<MapModel, MapModelEventType>.Instance.GetMapParts(MapPartType.Locked);
        if (lockedList != null)
        {
            // Shuffling the list in place randomizes which locked part is tried first in both
            // passes.
            RandomUtils.Shuffle(lockedList);
            List<Vector2Int> lockedPosList = new List<Vector2Int>();
            for (int i = 0; i < lockedList.Count; i++)
            {
                MapPartVo vo = lockedList[i];
                lockedPosList.Clear();
                bool findNewPos = false;
                for (int x = vo.PartRect.xMin; x < vo.PartRect.xMax; x++)
                {
                    for (int y = vo.PartRect.yMin; y < vo.PartRect.yMax; y++)
                    {
                        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(x, y);
                        if (proxy != null)
                        {
                            if (proxy.Lo.Type == BuildType.Cave)
                            {
                                // One cave already on this part disqualifies it for the first
                                // pass; the partial tile list is ignored because findNewPos is
                                // set.
                                findNewPos = true;
                                break;
                            }
                        }
                        else
                        {
                            lockedPosList.Add(new Vector2Int(x, y));
                        }
                    }

                    if (findNewPos)
                    {
                        break;
                    }
                }

                if (lockedPosList.Count > 0 && !findNewPos)
                {
                    List<ExModelBuildConfigLO> builds = Model<BuildModel, BuildModelEventType>.Instance.GetConfigLo(BuildType.Cave);
                    // The first cave config is always used; the tile is picked at random from the
                    // part's empty tiles.
                    BuildVo buildVo = Model<BuildModel, BuildModelEventType>.Instance.GetBuildVoFromLo(builds[0],
                        RandomUtils.GetRandomElm(lockedPosList));
                    Model<BuildModel, BuildModelEventType>.Instance.CreateBuild(buildVo);
                    
                    Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Cave_Pop_Refresh"));
                    // Records when the latest cave appeared in the saved state.
                    m_ModelVo.LastSpawnTime = Singleton<TimerHeap>.Instance.Timestamp;
                    return;
                }
            }

            for (int i = 0; i < lockedList.Count; i++)
            {
                MapPartVo vo = lockedList[i];
                lockedPosList.Clear();
                for (int x = vo.PartRect.xMin; x < vo.PartRect.xMax; x++)
                {
                    for (int y = vo.PartRect.yMin; y < vo.PartRect.yMax; y++)
                    {
                        // The fallback pass only needs to know whether a tile is occupied, not
                        // what stands on it.
                        bool result = Model<BuildModel, BuildModelEventType>.Instance.HasBuild(x, y);
                        if (!result)
                        {
                            lockedPosList.Add(new Vector2Int(x, y));
                        }
                    }
                }

                if (lockedPosList.Count > 0)
                {
                    List<ExModelBuildConfigLO> builds = Model<BuildModel, BuildModelEventType>.Instance.GetConfigLo(BuildType.Cave);
                    BuildVo buildVo = Model<BuildModel, BuildModelEventType>.Instance.GetBuildVoFromLo(builds[0],
                        RandomUtils.GetRandomElm(lockedPosList));
                    Model<BuildModel, BuildModelEventType>.Instance.CreateBuild(buildVo);
                    
                    Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Cave_Pop_Refresh"));
                    m_ModelVo.LastSpawnTime = Singleton<TimerHeap>.Instance.Timestamp;
                    return;
                }
            }
        }
    }

    private void ShowSpawnCavePopInfo(Vector3 isoPosition)
    {
        BuildProxy recruit = Model<BuildModel, BuildModelEventType>.Instance.GetSingleBuild(BuildType.Recruit);
        if (recruit != null)
        {
            Vector3 diff = isoPosition - recruit.Position;
            Vector3 dirType = diff.normalized;
        }
    }

    private void ClearCaveTimer()
    {
        // Zero means nothing to cancel, so calling this twice is harmless.
        if (m_TimerId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimerId);
            m_TimerId = 0;
        }
    }

    /// <summary>
    /// Starts or extends enemy spawning for one cave. An existing spawner gets another wave.
    /// Otherwise a saved record is reused or created with the rule's EnemySpawnAmount, and a pooled
    /// spawner is initialized from it and registered.
    /// </summary>
    public void SpawnCaveEnemies(BuildProxy proxy)
    {
        if (proxy == null)
        {
            return;
        }

        if (m_EnemySpawnerStore.ContainsKey(proxy.Id))
        {
            m_EnemySpawnerStore[proxy.Id].AddEnemyWave();
            return;
        }
        if (!m_ModelVo.SpawnEnemiesStore.ContainsKey(proxy.Id))
        {
            var spawnVo = new CaveEnemySpawnVo();
            spawnVo.Id = proxy.Id;
            spawnVo.IsoPosition = proxy.IsoPosition;
            spawnVo.LeftSpawnEnemies = GetCaveLo().EnemySpawnAmount;
            m_ModelVo.SpawnEnemiesStore.Add(spawnVo.Id, spawnVo);
        }

        var vo = m_ModelVo.SpawnEnemiesStore[proxy.Id];
        var spawner = Singleton<PoolManager>.Instance.Impl<CaveEnemySpawner>();
        spawner.Init(vo);
        // The Remove event lets the model drop both stores and return the spawner to the pool once
        // it is finished.
        spawner.AddEventListener(CaveEnemySpawnEventType.Remove, CaveSpawnerRemoveHandler);
        m_EnemySpawnerStore.Add(spawner.Id, spawner);
    }

    private void CaveSpawnerRemoveHandler(IEventListener<CaveEnemySpawnEventType> target, object args)
    {
        // The id is read before Recover runs, because Recover nulls m_Vo and Id reads through it.
        var spawner = (CaveEnemySpawner)target;
        if (m_ModelVo.SpawnEnemiesStore.ContainsKey(spawner.Id))
        {
            m_ModelVo.SpawnEnemiesStore.Remove(spawner.Id);
        }

        if (m_EnemySpawnerStore.ContainsKey(spawner.Id))
        {
            m_EnemySpawnerStore.Remove(spawner.Id);
            Singleton<PoolManager>.Instance.Recover(spawner);
        }
    }

    public void SpawnCaveEnemies(long id)
    {
        // A null proxy for an unknown id makes the overload return without doing anything.
        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(id);
        SpawnCaveEnemies(proxy);
    }

    public CaveVo GetVo(long id)
    {
        // Returns null for ids with no cave record.
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            return m_ModelVo.DataStore[id];
        }

        return null;
    }
    public void SetCaveSpawnEnemyDead(long enemyId, long caveId)
    {
        // Deaths reported for a cave without a live spawner are ignored.
        if (m_EnemySpawnerStore.ContainsKey(caveId))
        {
            m_EnemySpawnerStore[caveId].SetEnemyDie(enemyId);
        }
    }

    /// <summary>
    /// Player entry point for exploring a cave. It requires a non-empty team, no battle already
    /// running for this cave, and enough gold. It then charges gold, builds or reuses the cave
    /// record, and starts the battle.
    /// </summary>
    public void CreateBattle(long caveId, List<long> fighters)
    {
        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(caveId);

        if (fighters == null || fighters.Count <= 0)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Cave_Pop_NoUnit"));
            return;
        }
        // A record whose ConfigVo is null is an abandoned exploration; it may be restarted, and
        // GetNewCaveVo keeps its remaining events.
        if (m_ModelVo.DataStore.ContainsKey(proxy.Id))
        {
            if (m_ModelVo.DataStore[proxy.Id].ConfigVo != null)
            {
                Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Cave_Pop_IsExploring"));
                return;
            }
        }

        int cost = Singleton<BattleManager>.Instance.GetBattleCost(fighters);
        if (Model<WalletModel, WalletModelEvent>.Instance.Gold < cost)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
            return;
        }
        
        Model<WalletModel, WalletModelEvent>.Instance.Gold -= cost;
        // The cost is logged as a negative amount.
        Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-cost);

        CaveVo caveVo = GetNewCaveVo(proxy, fighters);
        // For an existing cave GetNewCaveVo returns the stored instance itself, so the record is
        // only added for a new cave.
        if (!m_ModelVo.DataStore.ContainsKey(caveVo.Id))
        {
            m_ModelVo.DataStore.Add(caveVo.Id, caveVo);
        }

        CreateBattle(caveVo, true);

        string tip = LaMgr.GetLa("Cave_Pop_StartExplore");
        // Fighter names are joined with commas, wrapped in brackets, colored green, and
        // substituted for %name% in the tip.
        string fightersName = ColorUtils.SetTextColor("[" + ActorProUtils.GetActorsName(fighters, ",") + "]", QualityUtils.GetColor(QualityType.Green));
        tip = StringUtils.ReplaceStr(tip, "%name%", fightersName);
        Singleton<PopMgr>.Instance.Show(tip);
    }

    /// <summary>
    /// Registers the battle and keeps its returned index in ConfigVo.Index so logs can target it.
    /// The cave id travels in the callback args. The order log is added only when isInit is true,
    /// so battles resumed by Init do not repeat it.
    /// </summary>
    private void CreateBattle(CaveVo vo, bool isInit = false)
    {
        vo.ConfigVo.Index = Singleton<BattleManager>.Instance.CreateBattle(vo.ConfigVo, BattleCompleteHandler, new object[] {vo.Id});
        DispatchEvent(CaveModelEventType.Start);
        if (isInit)
        {
            string log = LaMgr.GetLa("Explore_Pop_GetOrder");
            string unitName = ColorUtils.SetTextColor(ActorProUtils.GetActorsName(vo.Fighters, ","), "#FF9900");
            log = StringUtils.ReplaceStr(log, "%name%", unitName);
            Singleton<BattleManager>.Instance.AddBattleLog(vo.ConfigVo.Index, log);
        }
    }

    /// <summary>
    /// Builds the cave record and a fresh battle config. An existing record keeps its events and
    /// recomputes Killed. For example, MaxEnemy 12 with 4 and 3 enemies left across events gives
    /// Killed 5. A new record gets events laid out along the rule's distance.
    /// </summary>
    private CaveVo GetNewCaveVo(BuildProxy proxy, List<long> fighters)
    {
        CaveRuleLO ruleLo = CaveRuleLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);

        CaveVo vo;
        if (m_ModelVo.DataStore.ContainsKey(proxy.Id))
        {
            vo = m_ModelVo.DataStore[proxy.Id];
            int num = 0;
            for (int i = 0; i < vo.Events.Count; i++)
            {
                BattleEventVo eventVo = vo.Events[i];
                num += eventVo.Enemies.Count;
            }

            vo.Killed = vo.MaxEnemy - num;
        }
        else
        {
            vo = new CaveVo();
            vo.Id = proxy.Id;
            vo.IsoPosition = new Vector2Int(proxy.IsoPosition.x, proxy.IsoPosition.y);
            vo.RuleId = ruleLo.id;
            vo.Fighters = fighters.ToList();
            vo.Distance = ruleLo.Distance;
            vo.MapTileName = ruleLo.Map;
            vo.Killed = 0;

            List<float> posList = new List<float>();

            // Example: EventAmount 2 and Distance 80 give num 8 and interval 10. The loop fills 0,
            // 10 … 60 (seven values). Dropping the first two leaves 20 … 60, the boss takes 60,
            // and 20 … 50 remain.
            int num = ruleLo.EventAmount * 3 + 2;

            float interval = ruleLo.Distance / num;
            while (posList.Count < num - 1)
            {
                posList.Add(posList.Count * interval);
            }
            posList.RemoveAt(0);
            posList.RemoveAt(0);
            float bossPosX = posList[posList.Count - 1];
            posList.RemoveAt(posList.Count - 1);

            // Random removal keeps the order of the survivors, so the distances consumed from the
            // front below increase with event index.
            while (posList.Count > ruleLo.EventAmount)
            {
                int index = RandomUtils.GetRandom(0, posList.Count - 1);
                posList.RemoveAt(index);
            }
            
            vo.Events = new List<BattleEventVo>();

            List<ExplorePointEventType> eventList = GetEventFillList(ruleLo);
            for (int i = 0, imax = eventList.Count; i < imax; i++)
            {
                ExplorePointEventType eventType = eventList[i];
                var eventVo = new BattleEventVo();
                var enemyList = new List<EnemyVo>();
                float distance = 0;
                // Events other than Box keep -1 as their box reward.
                int boxReward = -1;

                // Templates are drawn anew for each event, so events in one cave can use different
                // monsters.
                int boxTemplateId = RandomUtils.GetRandomElm(ruleLo.BoxTemplates);
                int enemyTemplateId = RandomUtils.GetRandomElm(ruleLo.EnemyTemplates);
                int bossTemplateId = RandomUtils.GetRandomElm(ruleLo.BossTemplates);
                var boxTemplate = Actor.MonsterTemplateConfigLO.Get(boxTemplateId);
                var enemyTemplate = Actor.MonsterTemplateConfigLO.Get(enemyTemplateId);
                var bossTemplate = Actor.MonsterTemplateConfigLO.Get(bossTemplateId);
                switch (eventType)
                {
                    case ExplorePointEventType.Box:
                        boxReward = ruleLo.BoxReward;
                        enemyList.AddRange(Singleton<BattleManager>.Instance.GetBoxList(1, boxTemplate.SkinPath, boxTemplate.Name, boxTemplate.Natures));
                        distance = posList[0];
                        posList.RemoveAt(0);
                        break;
                    case ExplorePointEventType.Enemy:
                        enemyList.AddRange(Singleton<BattleManager>.Instance.GetEnemyList(ruleLo.EnemyAmount, ruleLo.EnemyLevel,
                            enemyTemplate.AtkRange, enemyTemplate.SkinPath, enemyTemplate.Name, enemyTemplate.IsReverse, enemyTemplate.Natures));
                        distance = posList[0];
                        posList.RemoveAt(0);
                        break;
                    // The boss event holds a regular enemy group plus the bosses and sits at the
                    // reserved last position.
                    case ExplorePointEventType.Boss:
                        enemyList.AddRange(Singleton<BattleManager>.Instance.GetEnemyList(ruleLo.EnemyAmount, ruleLo.EnemyLevel,
                            enemyTemplate.AtkRange, enemyTemplate.SkinPath, enemyTemplate.Name, enemyTemplate.IsReverse, enemyTemplate.Natures));
                        enemyList.AddRange(Singleton<BattleManager>.Instance.GetBossList(ruleLo.BossAmount, ruleLo.EnemyLevel,
                            enemyTemplate.AtkRange, bossTemplate.SkinPath, bossTemplate.Name, bossTemplate.IsReverse, bossTemplate.Natures));
                        distance = bossPosX;
                        break;
                }
                
                eventVo.Distance = distance;
                eventVo.Enemies = enemyList;
                eventVo.BoxReward = boxReward;

                // MaxEnemy sums every enemy across events; later Killed is derived from it and the
                // enemies still left.
                vo.MaxEnemy += enemyList.Count;

                vo.Events.Add(eventVo);
            }
        }

        // Fighters are replaced on both paths, so a restarted exploration uses the newly chosen
        // team.
        vo.Fighters = fighters.ToList();
        var battleConfig = new BattleConfigVo();
        battleConfig.Distance = vo.Distance;
        battleConfig.Type = BattleType.Cave;
        battleConfig.Fighters = vo.Fighters.ToList();
        battleConfig.InBattleFighters = new Dictionary<long, float>();
        battleConfig.RallyFighters = new List<long>();
        // The events list is assigned by reference, so changes the battle makes to it are seen in
        // vo.Events and saved with the cave.
        battleConfig.Events = vo.Events;
        battleConfig.MaxEvent = vo.Events.Count;
        battleConfig.Killed = vo.Killed;
        battleConfig.MaxEnemy = vo.MaxEnemy;
        battleConfig.MapTileName = vo.MapTileName;
        battleConfig.EntryIsoPosition = vo.IsoPosition;
        battleConfig.Logs = new List<string>();
        vo.ConfigVo = battleConfig;
        
        return vo;
    }

    /// <summary>
    /// 获取事件填充列表
    /// </summary>
    private List<ExplorePointEventType> GetEventFillList(CaveRuleLO ruleLo)
    {
        // Returns EventAmount + 1 entries with the boss last; up to BoxAmount of the first
        // EventAmount entries are turned into Box at random. Example: EventAmount 3 and BoxAmount
        // 1 give [Enemy, Enemy, Enemy, Boss] with one of the first three replaced. The boss index
        // is never in freeList, and a BoxAmount above EventAmount stops when freeList runs out.
        var list = new List<ExplorePointEventType>();
        for (int i = 0, imax = ruleLo.EventAmount + 1; i < imax; i++)
        {
            list.Add(ExplorePointEventType.Enemy);
        }
        list[list.Count - 1] = ExplorePointEventType.Boss;

        if (ruleLo.BoxAmount > 0)
        {
            int boxAmount = ruleLo.BoxAmount;
            var freeList = new List<int>();
            for (int i = 0; i < ruleLo.EventAmount; i++)
            {
                freeList.Add(i);
            }

            while (boxAmount > 0 && freeList.Count > 0)
            {
                int selectPos = RandomUtils.GetRandom(0, freeList.Count - 1);
                list[freeList[selectPos]] = ExplorePointEventType.Box;
                freeList.RemoveAt(selectPos);
                boxAmount--;
            }
        }

        return list;
    }

    private void BattleCompleteHandler(BattleResultType resultType, object[] args)
    {
        // args[0] is the cave id passed in CreateBattle and is read back through its string form.
        // Result types not listed leave the cave unchanged.
        long uniqueId = long.Parse(args[0].ToString());
        switch (resultType)
        {
            case BattleResultType.Victory:
                ClearCaveComplete(uniqueId);
                break;
            case BattleResultType.TemporaryEscape:
            case BattleResultType.Escape:
                AbandonExplore(uniqueId);
                break;
        }
    }

    /// <summary>
    /// Finishes a won exploration. Rewards come from the rule stored at creation, not the current
    /// one. If the advertising condition holds, the rewards go to the result panel; otherwise they
    /// are written to the fighters here. The building and record are then removed, and the spawn
    /// timer is rearmed if none is pending.
    /// </summary>
    public void ClearCaveComplete(long id)
    {
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            CaveVo caveVo = m_ModelVo.DataStore[id];
            CaveRuleLO ruleLo = CaveRuleLO.Get(caveVo.RuleId);
            if (ruleLo != null)
            {
                if (ruleLo.PassReward != null && ruleLo.PassReward.Count > 0)
                {
                    RewardList rewards = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(ruleLo.PassReward, 1);
                    if (Singleton<ExpressionManager>.Instance.CheckCondition(m_AdvertisingRewardCondition))
                    {
                        Singleton<UIManager>.Instance.Open(typeof(BattleResultPanel), new object[] {caveVo.Fighters, rewards, m_AdvertisingRewardFactor, AdStageType.CaveReward});
                    }
                    else
                    {
                        rewards.WriteIn(caveVo.Fighters, 1, false, true);
                    }
                }
            }
            
            m_ModelVo.ExploreCount++;
            
            Model<BuildModel, BuildModelEventType>.Instance.RemoveBuild(caveVo.Id);
            m_ModelVo.DataStore.Remove(id);

            // SpawnUpdateHandler stops rearming at the cave limit, so clearing a cave is what
            // restarts spawning.
            if (m_TimerId <= 0)
            {
                m_TimerId = Singleton<TimerHeap>.Instance.CallLater(GetCaveLo().CaveSpawnCD, TimerDoneHandler);
            }
            DispatchEvent(CaveModelEventType.Complete);
        }
    }

    public float GetCurCaveDistance()
    {
        return CaveRuleLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount).Distance;
    }

    public bool HasCaveTask(long id)
    {
        return m_ModelVo.DataStore.ContainsKey(id);
    }

    public bool HasAnyCaveTask()
    {
        return m_ModelVo.DataStore.Count > 0;
    }
    /// <summary>
    /// Keeps the record and its events but clears the team and config. Init then skips it, and
    /// CreateBattle may restart it with progress kept.
    /// </summary>
    public void AbandonExplore(long id)
    {
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            CaveVo caveVo = m_ModelVo.DataStore[id];
            caveVo.Fighters.Clear();
            caveVo.ConfigVo = null;
        }
    }

    public void RemoveCaveVo(long id)
    {
        // Unknown ids are ignored.
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            m_ModelVo.DataStore.Remove(id);
        }
    }

    public int ExploreCount
    {
        get
        {
            return m_ModelVo.ExploreCount;
        }
    }

    /// <summary>
    /// Spawners first store the positions of their living units, then the model state is written.
    /// </summary>
    public override void SaveCacheData()
    {
        if (m_EnemySpawnerStore.Count > 0)
        {
            foreach (var item in m_EnemySpawnerStore)
            {
                item.Value.SaveCache();
            }
        }
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }
    
    /// <summary>
    /// Removes the map listener, cancels the spawn timer and returns every live spawner to the
    /// pool. The saved records in m_ModelVo are not touched here.
    /// </summary>
    public override void ClearCacheData()
    {
        Model<MapModel, MapModelEventType>.Instance.RemoveEventListener(MapModelEventType.MapPartChange, MapPartStateUpdateHandler);
        base.ClearCacheData();
        ClearCaveTimer();

        if (m_EnemySpawnerStore.Count > 0)
        {
            foreach (var item in m_EnemySpawnerStore)
            {
                Singleton<PoolManager>.Instance.Recover(item.Value);
            }
            m_EnemySpawnerStore.Clear();
        }
    }
}

/// <summary>
/// Pooled object that releases enemies from one cave. A timer calls SpawnEnemy every
/// EnemySpawnInterval seconds until LeftSpawnEnemies reaches zero. It raises Remove once nothing is
/// left to spawn and every enemy has died.
/// </summary>
public class CaveEnemySpawner : EventListener<CaveEnemySpawnEventType>, IPoolInstance
{
    private CaveEnemySpawnVo m_Vo;
    /// <summary>
    /// Ids of enemy units this spawner has put on the map; the persisted counterpart is
    /// m_Vo.EnemyStore.
    /// </summary>
    private List<long> m_Store = new List<long>();
    private Map.CaveRuleLO m_RuleLo;
    private Actor.MonsterTemplateConfigLO m_EnemyTemplateLo;
    private uint m_TimerId;
    private const float EnemySpawnInterval = 0.6f;
    
    public void Init(CaveEnemySpawnVo vo)
    {
        m_Vo = vo;
        UpdateState();
    }

    /// <summary>
    /// Refreshes the rule and picks a random template for future spawns. It puts saved enemies back
    /// on the map, skipping ids already placed, and arms the spawn timer if enemies remain to spawn
    /// and none is pending.
    /// </summary>
    private void UpdateState()
    {
        m_RuleLo = Model<CaveModel, CaveModelEventType>.Instance.GetCaveLo();
        
        int enemyTemplateId = RandomUtils.GetRandomElm(m_RuleLo.EnemyTemplates);
        m_EnemyTemplateLo = Actor.MonsterTemplateConfigLO.Get(enemyTemplateId);
        if (m_Vo.EnemyStore.Count > 0)
        {
            foreach (var item in m_Vo.EnemyStore)
            {
                // This check keeps AddEnemyWave, which calls UpdateState again, from placing an
                // enemy a second time.
                if (!m_Store.Contains(item.Value.Id))
                {
                    var actor = Singleton<PoolManager>.Instance.Impl<CaveSpawnEnemyActor>();
                    var vo = item.Value;
                    actor.Init(vo);

                    m_Store.Add(vo.Id);
                    Singleton<MapManager>.Instance.AddUnit(actor, true);
                    actor.FreeActor();
                }
            }
        }

        
        if (m_TimerId <= 0 && m_Vo.LeftSpawnEnemies > 0)
        {
            m_TimerId = Singleton<TimerHeap>.Instance.AddTimer(EnemySpawnInterval, SpawnEnemy);
        }
    }
    
    /// <summary>
    /// Creates one enemy at the cave's world position and tags it with the cave id through
    /// EntryBuildId. It stores the enemy in the saved record and on the map, then decrements the
    /// remaining count.
    /// </summary>
    private void SpawnEnemy()
    {
        EnemyVo v = Model<BattleModel, BaseModelEvent>.Instance.GetEnemyVo(m_RuleLo.EnemyLevel,
            m_EnemyTemplateLo.SkinPath, "CaveSpawnEnemy", m_EnemyTemplateLo.IsReverse, m_EnemyTemplateLo.AtkRange);
        v.Name = "CaveSpawnEnemy";
        v.Type = UnitType.CaveSpawnEnemy;
        v.ForceType = ForceType.Enemy;
        v.IdeaType = IdeaStateType.CaveSpawnEnemy;
        v.SkinVo.Name = v.Name;
        v.Natures = m_EnemyTemplateLo.Natures;
        v.Position = Singleton<MapManager>.Instance.GetWorldPosition(m_Vo.IsoPosition);
        v.EntryBuildId = m_Vo.Id;
        
        // Adding to the saved store means a save taken now restores this enemy through
        // UpdateState.
        m_Vo.EnemyStore.Add(v.Id, v);

        var actor = Singleton<PoolManager>.Instance.Impl<CaveSpawnEnemyActor>();
        actor.Init(v);

        Singleton<MapManager>.Instance.AddUnit(actor, true);
        m_Store.Add(v.Id);
        actor.FreeActor();

        m_Vo.LeftSpawnEnemies--;
        if (m_Vo.LeftSpawnEnemies <= 0)
        {
            ClearTimer();
            // Spawning is done, but completion still requires EnemyStore to be empty, so this
            // usually waits for kills.
            CheckComplete();
        }
    }

    /// <summary>
    /// For an id this spawner placed: removes the unit, grants spawn-enemy rewards to the resident
    /// list, plays the death then recovery, and logs a kill. The saved entry is dropped whether or
    /// not it was placed. Example: 0 left to spawn and one enemy stored, so this death empties the
    /// store and raises Remove.
    /// </summary>
    public void SetEnemyDie(long id)
    {
        int index = m_Store.IndexOf(id);
        if (index >= 0)
        {
            CaveSpawnEnemyActor actor = Singleton<MapManager>.Instance.GetUnit<CaveSpawnEnemyActor>(m_Store[index]);
            Singleton<MapManager>.Instance.RemoveUnit(actor, false);
            m_Store.Remove(id);

            RewardList rewards = Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(m_RuleLo.SpawnEnemyRewards, 1);
            if (rewards != null)
            {
                rewards.WriteIn(Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList(), 1, false, true);
            }
            
            actor.LockActor();
            actor.PlayDeadThenRecover();

            Model<UserModel, UserModelEventType>.Instance.AddKillEnemyLog(1);
        }

        if (m_Vo.EnemyStore.ContainsKey(id))
        {
            m_Vo.EnemyStore.Remove(id);
        }

        CheckComplete();
    }

    private void CheckComplete()
    {
        // Both counts must be zero; the Remove handler in CaveModel then discards the records and
        // recovers this spawner.
        if (m_Vo.LeftSpawnEnemies <= 0 && m_Vo.EnemyStore.Count <= 0)
        {
            ClearTimer();
            DispatchEvent(CaveEnemySpawnEventType.Remove);
        }
    }

    private void ClearTimer()
    {
        if (m_TimerId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimerId);
            m_TimerId = 0;
        }
    }

    /// <summary>
    /// Adds the current rule's EnemySpawnAmount, e.g. 2 left plus 5 gives 7. UpdateState then
    /// rearms the timer if it had stopped, and picks a new template.
    /// </summary>
    public void AddEnemyWave()
    {
        m_RuleLo = Model<CaveModel, CaveModelEventType>.Instance.GetCaveLo();
        m_Vo.LeftSpawnEnemies += m_RuleLo.EnemySpawnAmount;
        
        UpdateState();
    }

    public CaveEnemySpawnVo Vo
    {
        get
        {
            return m_Vo;
        }
    }
    public long Id
    {
        get
        {
            return m_Vo.Id;
        }
    }
    
    /// <summary>
    /// Asks each placed unit still found on the map to store its own position before the model is
    /// saved.
    /// </summary>
    public void SaveCache()
    {
        if (m_Store.Count > 0)
        {
            for (int i = 0; i < m_Store.Count; i++)
            {
                IUnit unit = Singleton<MapManager>.Instance.GetUnit(m_Store[i]);
                if (unit != null)
                {
                    unit.SavePosition();
                }
            }
        }
    }

    #region 对象池
    public void Impl()
    {
    }

    /// <summary>
    /// Removes all placed units and clears references, timer and listeners, so a reused instance
    /// starts from Init with no leftover state.
    /// </summary>
    public void Recover()
    {
        if (m_Store != null)
        {
            for (int i = 0; i < m_Store.Count; i++)
            {
                Singleton<MapManager>.Instance.RemoveUnit(m_Store[i], true);
            }
            m_Store.Clear();
        }

        m_Vo = null;
        m_RuleLo = null;
        m_EnemyTemplateLo = null;
        ClearTimer();
        ClearEventListener();
    }
    #endregion
}

/// <summary>
/// Saved spawner state: the cave id and tile, how many enemies remain to spawn, and the enemies
/// alive now by id.
/// </summary>
public class CaveEnemySpawnVo : BaseVo
{
    public long Id;
    public Vector2Int IsoPosition;
    public int LeftSpawnEnemies;

    public Dictionary<long, EnemyVo> EnemyStore = new Dictionary<long, EnemyVo>();
}

/// <summary>
/// Root of the saved cave state; both dictionaries are keyed by cave building id.
/// </summary>
public class CaveModelVo
{
    public int ExploreCount;
    public float LastSpawnTime;

    public Dictionary<long, CaveVo> DataStore = new Dictionary<long, CaveVo>();
    public Dictionary<long, CaveEnemySpawnVo> SpawnEnemiesStore = new Dictionary<long, CaveEnemySpawnVo>();
}

public class CaveVo : BaseVo
{
    public long Id;
    public Vector2Int IsoPosition;
    public int RuleId;
    /// <summary>
    /// Enemies defeated so far; GetNewCaveVo derives it as MaxEnemy minus the enemies still listed
    /// in Events.
    /// </summary>
    public int Killed;
    public int MaxEnemy;
    public float Distance;
    public string MapTileName;
    public List<BattleEventVo> Events;
    public List<long> Fighters;

    /// <summary>
    /// Non-null while an exploration is running; AbandonExplore sets it to null, and Init and
    /// CreateBattle read that as not exploring.
    /// </summary>
    public BattleConfigVo ConfigVo;
}
