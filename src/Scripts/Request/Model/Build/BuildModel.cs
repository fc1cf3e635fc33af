/*
 * Keeps the runtime record of placed buildings and the rules around them: workers, homes,
 * maintenance, repair, research unlocks and per-type amount limits. The record is indexed four
 * ways (saved data by id, live proxy by id, proxy by anchor cell, proxy list by type). UpdateVo
 * and RemoveBuildProxy must keep all four in step, along with map tiles and MapManager units.
 * InitModelCacheData loads persisted unlock lists and builds lookups from config tables, so the
 * cost, type-config and limit lookups stay empty until it runs. Init then builds a proxy for every
 * saved build in the map data and makes the map share this model's data dictionary. Each later
 * build goes through CreateBuild, and each removal through RemoveBuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BuildModel : Model<BuildModel, BuildModelEventType>
{
    /// <summary>
    /// Prefab that GetNewBuildProxy instantiates for every building, whatever its type.
    /// </summary>
    public const string PrefabName = "Build_Proxy";

    public override string ModelName { get { return "BuildModel"; } }

    /// <summary>
    /// Saved data per build id. After Init it is the same dictionary instance as MapVo.Builds, so
    /// adds and removes here also change the map's saved data.
    /// </summary>
    private Dictionary<long, BuildVo> m_DataStore = new Dictionary<long, BuildVo>();

    /// <summary>
    /// Live proxies by id. HasBuild(id), counts, maintenance and removal all go through this store.
    /// </summary>
    private Dictionary<long, BuildProxy> m_BuildStore = new Dictionary<long, BuildProxy>();

    /// <summary>
    /// Keyed only by a proxy's anchor IsoPosition, not by every cell it occupies. If two builds
    /// share an anchor, UpdateVo keeps the first.
    /// </summary>
    private Dictionary<Vector2Int, BuildProxy> m_BuildPositionStore = new Dictionary<Vector2Int, BuildProxy>();

    /// <summary>
    /// One list per type, created on the first build of that type and never removed, so it can be
    /// empty. HasBuild(type) checks Count for that reason.
    /// </summary>
    private Dictionary<BuildType, List<BuildProxy>> m_BuildTypeStore = new Dictionary<BuildType, List<BuildProxy>>();

    /// <summary>
    /// Config rows grouped by build type, filled once by InitModelCacheData.
    /// </summary>
    private Dictionary<BuildType, List<Map.BuildConfigLO>> m_TypeConfigStore = new Dictionary<BuildType, List<Map.BuildConfigLO>>();

    /// <summary>
    /// Per config id, a map from required level to allowed amount. It holds the config Limit in
    /// reversed order, which is the order GetBuildAmountLimit scans.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> m_LimitStore = new Dictionary<int, Dictionary<int, int>>();
    /// <summary>
    /// Keyed by defense level and filled from the defense level table. A level with no entry costs
    /// 0 in GetMaintainCost and GetRepairCost.
    /// </summary>
    private Dictionary<int, int> m_MaintainCostStore = new Dictionary<int, int>();
    private Dictionary<int, int> m_RepairCostStore = new Dictionary<int, int>();


    /// <summary>
    /// Returns the live dictionary instance, not a copy, so callers see adds and removes at once.
    /// </summary>
    public Dictionary<long, BuildProxy> BuildStore { get { return m_BuildStore; } }
    /// <summary>
    /// Persisted unlock lists. InitModelCacheData loads them and SaveCacheData writes them back.
    /// </summary>
    private BuildModelVo m_ModelVo;

    /// <summary>
    /// Taken from the current game mode's WorkSize in InitModelCacheData.
    /// </summary>
    private int m_HomeAffectSize;
    public int GetHomeAffectSize()
    {
        return m_HomeAffectSize;
    }

    /// <summary>
    /// Parsed from the Map_RallyAffectArea setting. It stays 0 when the setting is missing.
    /// </summary>
    private int m_RallyAffectSize;
    public int GetRallyAffectSize()
    {
        return m_RallyAffectSize;
    }

    private BuildAreaRender m_BuildAreaRender;
    /// <summary>
    /// Instantiated lazily on first access. Unity's overloaded null check also recreates it if the
    /// object was destroyed.
    /// </summary>
    public BuildAreaRender BuildAreaRender
    {
        get
        {
            if (m_BuildAreaRender == null)
            {
                GameObject obj = GameObject.Instantiate(Singleton<GameResMgr>.Instance.GetPrefab("BuildAreaRender", PrefabSubFolderName.MapTiles)) as GameObject;
                m_BuildAreaRender = obj.GetComponent<BuildAreaRender>();
            }
            return m_BuildAreaRender;
        }
    }

    private RangePainter m_RangePainter;
    /// <summary>
    /// Created lazily on a new empty GameObject, under the same null check as BuildAreaRender.
    /// </summary>
    public RangePainter RangePainter
    {
        get
        {
            if (m_RangePainter == null)
            {
                GameObject obj = new GameObject("RangePainter");
                m_RangePainter = obj.AddComponent<RangePainter>();
            }
            return m_RangePainter;
        }
    }


    /// <summary>
    /// Pool of selection renderers. A pooled renderer is returned as RecoverSelectRender left it:
    /// inactive and parented under the cache transform, so the caller activates and reparents it.
    /// With an empty pool a new one is instantiated.
    /// </summary>
    private List<SpriteRenderer> m_SelectCaches = new List<SpriteRenderer>();
    public SpriteRenderer GetSelectRender()
    {
        if (m_SelectCaches.Count <= 0)
        {
            GameObject obj = GameObject.Instantiate(Singleton<GameResMgr>.Instance.GetPrefab("BuildSelectRender", PrefabSubFolderName.MapTiles)) as GameObject;
            return obj.GetComponent<SpriteRenderer>();
        }
        else
        {
            SpriteRenderer render = m_SelectCaches[0];
            m_SelectCaches.RemoveAt(0);
            return render;
        }
    }

    /// <summary>
    /// Null is ignored. The Contains check keeps a renderer from entering the pool twice, so
    /// GetSelectRender never hands the same one to two callers.
    /// </summary>
    public void RecoverSelectRender(SpriteRenderer render)
    {
        if (render == null)
        {
            return;
        }
        if (!m_SelectCaches.Contains(render))
        {
            render.gameObject.SetActive(false);
            m_SelectCaches.Add(render);
            render.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
        }
    }

    /// <summary>
    /// Loaded from Resources in InitModelCacheData. GetWallTileSprite dereferences it, so that call
    /// needs InitModelCacheData to have run.
    /// </summary>
    private BuildTileData m_WallTileData;

    public override void InitModelCacheData()
    {
        m_WallTileData = Resources.Load<BuildTileData>("_3Palette/CustomTiles/WallTile");  
        // With no cached store, unlocking starts from a fresh empty value object.
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<BuildModelVo>(ModelName, null);
        if (m_ModelVo == null)
        {
            m_ModelVo = new BuildModelVo();
        }
        // Also runs on a loaded cache, so any qualifying config entry missing from the saved list
        // is added. An entry qualifies only when Parents is null (an empty list does not count)
        // and ResearchCost is zero or less.
        var durg = Map.BuildConfigLO.Dictionary.GetEnumerator();
        while (durg.MoveNext())
        {
            if (!m_ModelVo.UnlockBuilds.Contains(durg.Current.Key))
            {
                if (durg.Current.Value.Parents == null)
                {
                    if (durg.Current.Value.ResearchCost <= 0)
                    {
                        m_ModelVo.UnlockBuilds.Add(durg.Current.Key);
                    }
                }
            }
        }
        durg.Dispose();

        // Same auto-unlock for produce entries, but the parent test here is Parent <= 0 rather
        // than a null check.
        var dpug = Actor.ProduceConfigLO.Dictionary.GetEnumerator();
        while (dpug.MoveNext())
        {
            if (!m_ModelVo.UnlockProduces.Contains(dpug.Current.Key))
            {
                if (dpug.Current.Value.Parent <= 0)
                {
                    if (dpug.Current.Value.ResearchCost <= 0)
                    {
                        m_ModelVo.UnlockProduces.Add(dpug.Current.Key);
                    }
                }
            }
        }
        dpug.Dispose();

        m_HomeAffectSize = Model<UserModel, UserModelEventType>.Instance.GameModeLo.WorkSize;
        var settingLo = Common.GameSettingLO.Get("Map_RallyAffectArea");
        if (settingLo != null)
        {
            m_RallyAffectSize = int.Parse(settingLo.Content);
        }
      
        // The refill runs only when both stores are empty. ClearCacheData never clears them, and a
        // second Add of the same key would throw.
        if (m_MaintainCostStore.Count <= 0 && m_RepairCostStore.Count <= 0)
        {
            var dfdg = Defense.DefenseLevelConfigLO.Dictionary.GetEnumerator();
            while (dfdg.MoveNext())
            {
                m_MaintainCostStore.Add(dfdg.Current.Key, dfdg.Current.Value.Maintain);
                m_RepairCostStore.Add(dfdg.Current.Key, dfdg.Current.Value.Repair);
            }
            dfdg.Dispose();
        }

        // Fills both the type grouping and m_LimitStore, guarded on the first so a repeated
        // InitModelCacheData call does not duplicate rows.
        if (m_TypeConfigStore.Count <= 0)
        {
            var dbdg = Map.BuildConfigLO.Dictionary.GetEnumerator();
            while (dbdg.MoveNext())
            {
                if (!m_TypeConfigStore.ContainsKey(dbdg.Current.Value.Type))
                {
                    m_TypeConfigStore.Add(dbdg.Current.Value.Type, new List<Map.BuildConfigLO>());
                }
                m_TypeConfigStore[dbdg.Current.Value.Type].Add(dbdg.Current.Value);

                if (!m_LimitStore.ContainsKey(dbdg.Current.Key))
                {
                    // Example: if Limit lists 1→2, 3→4, 5→6, the stored order is 5→6, 3→4, 1→2.
                    // GetBuildAmountLimit then takes the first key not above the level, which is
                    // the highest threshold reached.
                    m_LimitStore.Add(dbdg.Current.Key, dbdg.Current.Value.Limit.Reverse().ToDictionary(kv => kv.Key, kv => kv.Value));
                }
            }
            dbdg.Dispose();
        }
    }

    /// <summary>
    /// Needs MapVo to be loaded and InitModelCacheData to have run. Each saved build is registered
    /// with isInit true, which skips per-build jobs, tiles, events and AI updates.
    /// </summary>
    public void Init()
    {
        Dictionary<long, BuildVo> builds = Model<MapModel, MapModelEventType>.Instance.MapVo.Builds;
        if (builds != null)
        {
            var durg = builds.GetEnumerator();
            while (durg.MoveNext())
            {
                UpdateVo(durg.Current.Value, true);
            }
            durg.Dispose();
            // From here on, the map's Builds and m_DataStore are one dictionary.
            Model<MapModel, MapModelEventType>.Instance.MapVo.Builds = m_DataStore;
        }

        // Job parsers and rule tiles run in a second pass, after every proxy is registered in the
        // stores. Any lookup of a neighbour by position therefore finds it.
        var dg = m_BuildStore.GetEnumerator();
        while (dg.MoveNext())
        {
            dg.Current.Value.InitJobParser();
            dg.Current.Value.UpdateRuleTile();
        }
        dg.Dispose();

        // One AI refresh for Risker and Visitor units once all buildings exist, instead of one per
        // build.
        Singleton<MapManager>.Instance.UpdateActorAi(UnitType.Risker, UnitType.Visitor);

        // Charges daily maintenance. ClearCacheData removes this listener.
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateDayUpdate, DayUpdateHandler);

        // Centres the camera on the first Recruit build in its type list, if there is one.
        var firstBuild = GetSingleBuild(BuildType.Recruit);
        if (firstBuild != null)
        {
            Singleton<CameraManager>.Instance.SetPosition(firstBuild.Position.x, firstBuild.Position.y, true);
        }
    }

    /// <summary>
    /// Subtracts the whole maintenance total from gold without checking the balance, unlike
    /// RepairAllBuilds. It then shows the amount by replacing %cost% in the localised text.
    /// </summary>
    void DayUpdateHandler(IEventListener<UserModelEventType> target, object args = null)
    {
        int total = GetTotalMaintain();
        Model<WalletModel, WalletModelEvent>.Instance.Gold -= total;

        string msg = LaMgr.GetLa("BuildModel_Pop_DayMaintainCost");
        msg = msg.Replace("%cost%", total.ToString());
        Singleton<PopMgr>.Instance.Show(msg);
    }

    /// <summary>
    /// Counts every live build by level, including Decorate and Cave, which repair skips. Example:
    /// levels 1, 1 and 2 with maintenance 5 and 8 give 5 + 5 + 8 = 18.
    /// </summary>
    public int GetTotalMaintain()
    {
        int total = 0;
        var durg = m_BuildStore.GetEnumerator();
        while (durg.MoveNext())
        {
            total += GetMaintainCost(durg.Current.Value.Level);
        }
        durg.Dispose();
        return total;
    }

    public int GetMaintainCost(int level)
    {
        if (m_MaintainCostStore.ContainsKey(level))
        {
            return m_MaintainCostStore[level];
        }
        return 0;
    }

    public int GetRepairCost(int level)
    {
        if (m_RepairCostStore.ContainsKey(level))
        {
            return m_RepairCostStore[level];
        }
        return 0;
    }

    /// <summary>
    /// Returns null rather than an empty list when nothing is damaged. Decorate and Cave builds are
    /// never included, and damaged means Hp below HpMax.
    /// </summary>
    public List<BuildProxy> GetNeedRepairBuilds()
    {
        List<BuildProxy> builds = null;
        var durg = m_BuildTypeStore.GetEnumerator();
        while (durg.MoveNext())
        {
            if (durg.Current.Key == BuildType.Decorate)
            {
                continue;
            }
            if (durg.Current.Key == BuildType.Cave)
            {
                continue;
            }
            List<BuildProxy> temp = durg.Current.Value;
            for (int i = 0; i < temp.Count; i++)
            {
                BuildProxy proxy = temp[i];
                if (proxy.ProVo.Hp < proxy.ProVo.HpMax)
                {
                    if (builds == null)
                    {
                        builds = new List<BuildProxy>();
                    }
                    builds.Add(proxy);
                }
            }
        }
        durg.Dispose();
        return builds;
    }

    /// <summary>
    /// Sums repair cost by level over GetNeedRepairBuilds. The result is 0 both when nothing is
    /// damaged and when the damaged builds' levels have no repair entry.
    /// </summary>
    public int GetRepairAllCost()
    {
        int total = 0;
        List<BuildProxy> builds = GetNeedRepairBuilds();
        if (builds != null)
        {
            for (int i = 0; i < builds.Count; i++)
            {
                total += GetRepairCost(builds[i].Level);
            }
        }
        return total;
    }

    /// <summary>
    /// Order: price the repair, refuse on zero cost or too little gold, then charge and log the
    /// negative amount. Only after that does it restore every damaged build to full Hp.
    /// </summary>
    public void RepairAllBuilds()
    {
        int total = GetRepairAllCost();
        if (total <= 0)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("BuildModel_Pop_WithNoNeedForRepair"));
            return;
        }
        if (Model<WalletModel, WalletModelEvent>.Instance.Gold < total)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
            return;
        }
        Model<WalletModel, WalletModelEvent>.Instance.Gold -= total;
        Model<UserModel, UserModelEventType>.Instance.AddOtherCostLog(-total);

        string msg = LaMgr.GetLa("BuildModel_Pop_RepairAllCost");
        msg = msg.Replace("%cost%", total.ToString());
        Singleton<PopMgr>.Instance.Show(msg);

        // The list is fetched again, but nothing has changed since pricing, so these are the same
        // builds that were charged for.
        List<BuildProxy> builds = GetNeedRepairBuilds();
        if (builds != null)
        {
            for (int i = 0; i < builds.Count; i++)
            {
                BuildProxy build = builds[i];
                build.FixHp(build.ProVo.HpMax);
            }
        }
    }

    /// <summary>
    /// Resolves the wall sprite for a cell against the map model. It depends on m_WallTileData
    /// loaded in InitModelCacheData.
    /// </summary>
    public Sprite GetWallTileSprite(Vector2Int isoPosition)
    {
       return m_WallTileData.GetTile(Model<MapModel, MapModelEventType>.Instance, BuildType.Wall, isoPosition);
    }

    public BuildTileData GetWallTileData()
    {
        return m_WallTileData;
    }

    /// <summary>
    /// Builds data only and registers nothing; the result goes to CreateBuild. The id comes from
    /// SystemModel under the map model's name. The first Produces entry, if any, becomes the
    /// default job task, and ProVo comes from BattleModel for this type and level.
    /// </summary>
    public BuildVo GetBuildVoFromDefaultConfig(DefaultBuildConfig config, int level = 1)
    {
        BuildVo vo = new BuildVo();
        vo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
        vo.BaseId = config.BaseId;
        vo.IsoPosition = new Vector2Int(config.x, config.y);
        vo.Direction = config.Direction;
        vo.Level = level;

        Map.BuildConfigLO lo = Map.BuildConfigLO.Get(vo.BaseId);
        if (lo.Produces != null && lo.Produces.Count > 0)
        {
            vo.JobTask = lo.Produces[0];
        }
        vo.ProVo = Model<BattleModel, BaseModelEvent>.Instance.GetBuildProVo(lo.Type, level);
        return vo;
    }

    /// <summary>
    /// The direction is a 50/50 random pick. Level and JobTask are not assigned here, while ProVo
    /// is built for level 1.
    /// </summary>
    public BuildVo GetBuildVoFromLo(Map.BuildConfigLO lo, Vector2Int isoPosition)
    {
        BuildVo vo = new BuildVo();
        vo.Id = Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
        vo.BaseId = lo.id;
        vo.IsoPosition = isoPosition;
        vo.Direction = RandomUtils.GetRandomHit(0.5f)? DirectionType.Left: DirectionType.Right;
        vo.ProVo = Model<BattleModel, BaseModelEvent>.Instance.GetBuildProVo(lo.Type, 1);
        return vo;
    }

    /// <summary>
    /// Goes through the non-init path of UpdateVo, so the build gets its job, tiles, events and AI
    /// refresh. A preview skips only InitJobParser. An id that already has a proxy is not
    /// registered again.
    /// </summary>
    public void CreateBuild(BuildVo vo, bool isPreview = false)
    {
        UpdateVo(vo, false, isPreview);
    }

    /// <summary>
    /// Homes hold one resident in BindWorker. Re-assigning the current resident does nothing.
    /// Otherwise the current resident is evicted, then the new actor is freed from any old home
    /// before binding. An actorId of zero or less just empties the home, and the event fires either
    /// way.
    /// </summary>
    public void AssignHome(long buildId, long actorId)
    {
        BuildProxy proxy = GetBuild(buildId);
        if (proxy == null)
        {
            return;
        }
        if (proxy.BindWorker.Equals(actorId))
        {
            return;
        }
        if (proxy.BindWorker > 0)
        {
            RelieveHome(proxy.BindWorker);
        }
        if (actorId > 0)
        {
            RelieveHome(actorId);
            proxy.BindWorker = actorId;
            // The proxy stays bound even if the actor is not found on the map. Only the actor side
            // is skipped then.
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
            if (actor != null)
            {
                actor.Home = buildId;
            }
        }

        DispatchEvent(BuildModelEventType.AssignUpdate);
    }

    /// <summary>
    /// Does nothing, not even the event, when the actor is not on the map. It clears BindWorker on
    /// the actor's recorded home without checking that it points back to this actor.
    /// </summary>
    public void RelieveHome(long actorId)
    {
        ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
        if (actor != null)
        {
            if (actor.Home > 0)
            {
                BuildProxy proxy = GetBuild(actor.Home);
                if (proxy != null)
                {
                    proxy.BindWorker = 0;
                }
            }
            actor.Home = 0;
            DispatchEvent(BuildModelEventType.AssignUpdate);
        }
    }

    /// <summary>
    /// Same single-worker pattern as AssignHome. Freeing the new actor through RelieveProduceWork
    /// detaches it from every build in its AssignWorks, not just produce buildings.
    /// </summary>
    public void AssignProduceWork(long buildId, long actorId)
    {
        BuildProxy proxy = GetBuild(buildId);
        if (proxy == null)
        {
            return;
        }
        if (proxy.BindWorker.Equals(actorId))
        {
            return;
        }
        if (proxy.BindWorker > 0)
        {
            RelieveProduceWork(proxy.BindWorker);
        }
        if (actorId > 0)
        {
            RelieveProduceWork(actorId);
            proxy.BindWorker = actorId;
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
            if (actor != null)
            {
                actor.AddAssignWork(proxy);
            }
        }

        DispatchEvent(BuildModelEventType.AssignUpdate);
    }

    /// <summary>
    /// Detaches the actor from every build it is assigned to, then empties its list. Like
    /// RelieveHome, it dispatches the event only when the actor is found.
    /// </summary>
    public void RelieveProduceWork(long actorId)
    {
        ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
        if (actor != null)
        {
            if (actor.AssignWorks != null && actor.AssignWorks.Count > 0)
            {
                for(int i = 0; i < actor.AssignWorks.Count; i++)
                {
                    BuildProxy proxy = actor.AssignWorks[i];
                    if (proxy != null)
                    {
                        proxy.RemoveBindWorker(actorId);
                    }
                }
                actor.AssignWorks.Clear();
            }
            DispatchEvent(BuildModelEventType.AssignUpdate);
        }
    }

    /// <summary>
    /// Rally points take many workers through BindWorkers, so no one else is evicted. The actor
    /// first leaves all its current works, then joins this build and gets an immediate AI update.
    /// An actorId of zero or less only dispatches the event.
    /// </summary>
    public void AssignRallyWork(long buildId, long actorId)
    {
        BuildProxy proxy = GetBuild(buildId);
        if (proxy == null)
        {
            return;
        }
        if(proxy.BindWorkers != null && proxy.BindWorkers.Contains(actorId))
        {
            return;
        }
        if(actorId > 0)
        {
            RelieveProduceWork(actorId);

            proxy.AddBindWorker(actorId);
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
            if(actor != null)
            {
                actor.AddAssignWork(proxy);
                actor.UpdateAi();
            }
        }
        DispatchEvent(BuildModelEventType.AssignUpdate);
    }

    /// <summary>
    /// Same body as RelieveProduceWork: the actor leaves every assigned build, not only rally
    /// points.
    /// </summary>
    public void RelieveRallyWork(long actorId)
    {
        ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(actorId);
        if (actor != null)
        {
            if (actor.AssignWorks != null && actor.AssignWorks.Count > 0)
            {
                for(int i = 0; i < actor.AssignWorks.Count; i++)
                {
                    BuildProxy proxy = actor.AssignWorks[i];
                    if (proxy != null)
                    {
                        proxy.RemoveBindWorker(actorId);
                    }
                }
                actor.AssignWorks.Clear();
            }
            DispatchEvent(BuildModelEventType.AssignUpdate);
        }
    }

    /// <summary>
    /// Single registration path for new and loaded builds. If a proxy already exists for the id,
    /// nothing past the data-store add happens, so a changed vo is not re-applied.
    /// </summary>
    private void UpdateVo(BuildVo vo, bool isInit = false, bool isPreview = false)
    {
        if (!m_DataStore.ContainsKey(vo.Id))
        {
            m_DataStore.Add(vo.Id, vo);
        }
        if (!HasBuild(vo.Id))
        {
            BuildProxy proxy = GetNewBuildProxy();
            proxy.UpdateInfo(vo);

            // Only the anchor node is marked here, and only when MapManager does not report the
            // cell as unknown.
            var durg = Model<MapModel, MapModelEventType>.Instance.GetNode(vo.IsoPosition);
            if (durg != null)
            {
                if (!Singleton<MapManager>.Instance.IsUnknown(durg.IsoPosition))
                {
                    // Decorate and Cave leave the cell Buildable. Every other type makes it
                    // Carriable.
                    durg.Type = proxy.Lo.Type == BuildType.Decorate || proxy.Lo.Type == BuildType.Cave ? AStarNodeState.Buildable : AStarNodeState.Carriable;
                    Model<MapModel, MapModelEventType>.Instance.RefreshTiles(durg.x, durg.y);
                }                
            }

            if (!m_BuildStore.ContainsKey(proxy.Id))
            {
                m_BuildStore.Add(proxy.Id, proxy);
            }
            if (!m_BuildPositionStore.ContainsKey(proxy.IsoPosition))
            {
                m_BuildPositionStore.Add(proxy.IsoPosition, proxy);
            }
            if (!m_BuildTypeStore.ContainsKey(proxy.Lo.Type))
            {
                m_BuildTypeStore.Add(proxy.Lo.Type, new List<BuildProxy>());
            }
            List<BuildProxy>  builds = m_BuildTypeStore[proxy.Lo.Type];
            if (!builds.Contains(proxy))
            {
                builds.Add(proxy);
            }

            // The proxy becomes a MapManager unit before AllotHome, which looks up actors and
            // binds through GetBuild(id).
            Singleton<MapManager>.Instance.AddUnit(proxy);

            // Runs during init too. It returns at once for non-Home types or a home that already
            // has a worker.
            AllotHome(proxy);

            // Setup that Init does in bulk afterwards is done per build here. Neighbouring walls
            // are refreshed so they can re-pick their tiles around the new build.
            if (!isInit)
            {
                if (!isPreview)
                {
                    proxy.InitJobParser();
                }
                proxy.UpdateRuleTile();

                RefreshWallTiles(proxy.IsoPosition.x, proxy.IsoPosition.y);

                // A new hotel without a task is given any unlocked town. It stays taskless if no
                // town is unlocked.
                if (proxy.Lo.Type == BuildType.Hotel && proxy.Vo.JobTask <= 0)
                {
                    TownVo townVo = Model<VisitorModel, VisitorModelEventType>.Instance.GetAnyUnlockTownVo();
                    if (townVo != null)
                    {
                        proxy.SetJobTask(townVo.Id);
                    }
                }

                DispatchEvent(BuildModelEventType.AddBuild);

                DispatchEvent(BuildModelEventType.AmountUpdate);

                Singleton<MapManager>.Instance.UpdateActorAi();
            }
        }
    }

    /// <summary>
    /// Checks the 3×3 block around (x, y), skipping the centre, and finds neighbours by anchor
    /// only. Example: (5,7) checks x 4..6 and y 6..8 except (5,7). RectInt.xMax is exclusive, which
    /// gives 4..6.
    /// </summary>
    public void RefreshWallTiles(int x, int y)
    {
        RectInt rect = new RectInt(x - 1, y - 1, 3, 3);
        for (int i = rect.xMin; i < rect.xMax; i++)
        {
            for (int j = rect.yMin; j < rect.yMax; j++)
            {
                if(i.Equals(x) && j.Equals(y))
                {
                    continue;
                }
                BuildProxy proxy = GetBuild(i, j);
                if (proxy != null)
                {
                    if (proxy.Lo.Type.Equals(BuildType.Wall))
                    {
                        proxy.UpdateRuleTile();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keyed on the data store: a proxy with no saved entry is not removed by this call. Both
    /// events fire only after a removal.
    /// </summary>
    public void RemoveBuild(long id)
    {
        if (m_DataStore.ContainsKey(id))
        {
            m_DataStore.Remove(id);
            RemoveBuildProxy(id);

            DispatchEvent(BuildModelEventType.RemoveBuild, id);

            DispatchEvent(BuildModelEventType.AmountUpdate);
        }
    }

    /// <summary>
    /// Order matters: leave the job cache and parser, free the tiles, drop the proxy from the
    /// stores, release workers and visitors, then remove the unit and refresh AI so no actor keeps
    /// targeting it.
    /// </summary>
    private void RemoveBuildProxy(long id)
    {
        if (!m_BuildStore.ContainsKey(id))
        { 
            return;
        }

        BuildProxy proxy = m_BuildStore[id];
        if (proxy.JobType != JobType.None)
        {
            Model<JobModel, BaseModelEvent>.Instance.RemoveJobCache(proxy.JobType, proxy);
        }
        proxy.RemoveJobParser();

        RectInt rect = proxy.OccupationRect();
        int xMin = rect.xMin;
        // Same as rect.xMax, so the bounds are exclusive. Example: a rect at (3,4) sized 2×2
        // resets cells x 3..4 and y 4..5.
        int xMax = rect.xMin + rect.width;
        int yMin = rect.yMin;
        int yMax = rect.yMin + rect.height;
        for (int i = xMin; i < xMax; i++)
        {
            for (int j = yMin; j < yMax; j++)
            {
                if (Model<MapModel, MapModelEventType>.Instance.GetNode(i, j) != null)
                {
                    // Every occupied cell on the map goes back to Grass and Buildable, whatever
                    // tile it had before.
                    Singleton<MapManager>.Instance.FillMapTile(i, j, TileRuleType.Grass, AStarNodeState.Buildable);
                }
            }
        }

        m_BuildStore.Remove(proxy.Id);
        if (m_BuildPositionStore.ContainsKey(proxy.IsoPosition))
        {
            m_BuildPositionStore.Remove(proxy.IsoPosition);
        }
        // The type list stays in the store even when this empties it.
        if (m_BuildTypeStore.ContainsKey(proxy.Lo.Type))
        {
            List<BuildProxy> builds = m_BuildTypeStore[proxy.Lo.Type];
            if(builds != null && builds.Contains(proxy))
            {
                builds.Remove(proxy);
            }
        }

        // Bound workers lose this build from their assigned works. Any worker whose home is this
        // build, and every bound worker of a Home build, is left without a home.
        if (proxy.Vo.BindWorkers.Count > 0)
        {
            for (int i = 0, length = proxy.Vo.BindWorkers.Count; i < length; i++)
            {
                ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(proxy.Vo.BindWorkers[i]);
                if (actor != null)
                {
                    if (actor.Home == proxy.Vo.Id)
                    {
                        actor.Home = 0;
                    }
                    actor.RemoveAssignWork(proxy);

                    switch (proxy.Lo.Type)
                    {
                        case BuildType.Home:
                            actor.Home = 0;
                            break;
                    }
                }
            }
        }

        // Actors recorded in EntryList get their idea state reset, except for a Cave.
        if (proxy.Lo.Type != BuildType.Cave)
        {
            if (proxy.EntryList != null && proxy.EntryList.Count > 0)
            {
                for (int i = 0; i < proxy.EntryList.Count; i++)
                {
                    IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(proxy.EntryList[i]);
                    if (actor != null)
                    {
                        actor.IdeaStateType = IdeaStateType.Reset;
                    }
                }
            }
        }

        // The visitor group is removed using this build's id.
        if(proxy.Lo.Type == BuildType.Hotel)
        {
            Model<VisitorModel, VisitorModelEventType>.Instance.RemoveVisitorGroup(id);
        }

        Singleton<MapManager>.Instance.RemoveUnit(proxy, true);

        Singleton<MapManager>.Instance.UpdateActorAi();
    }

    /// <summary>
    /// Houses at most one resident. It picks the first one in RiskerModel's resident list that is
    /// on the map and has no home, and only for a Home build with no worker yet.
    /// </summary>
    public void AllotHome(BuildProxy proxy)
    {
        if (proxy != null)
        {
            if (proxy.Lo.Type != BuildType.Home)
            {
                return;
            }
            if (proxy.BindWorker <= 0)
            {
                List<long> riskers = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
                if (riskers != null && riskers.Count > 0)
                {
                    for (int i = riskers.Count, j = 0; j < i; j++)
                    {
                        RiskerActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(riskers[j]);
                        if (actor != null && actor.Home <= 0)
                        {
                            AssignHome(proxy.Id, actor.Id);
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The reverse case: gives a homeless resident the first Home in type-list order that has no
    /// worker. GetNearValidBuildProxy can re-sort that list.
    /// </summary>
    public void AllotHome(RiskerActor actor)
    {
        if (actor != null)
        {
            if (actor.Home <= 0)
            {
                List<BuildProxy> builds = GetBuild(BuildType.Home);
                if (builds != null && builds.Count > 0)
                {
                    for (int i = builds.Count, j = 0; j < i; j++)
                    {
                        BuildProxy proxy = builds[j];
                        if (proxy.BindWorker <= 0)
                        {
                            AssignHome(proxy.Id, actor.Id);
                            return;
                        }
                    }
                }
            }
        }
    }

    public BuildVo GetBuildVo(long id)
    {
        if (m_DataStore.ContainsKey(id))
        {
            return m_DataStore[id];
        }
        return null;
    }

    /// <summary>
    /// Returns the store's own list. Sorting or editing it changes what GetSingleBuild, AllotHome
    /// and later calls see.
    /// </summary>
    public List<BuildProxy> GetBuild(BuildType type)
    {
        if (m_BuildTypeStore.ContainsKey(type))
        {
            return m_BuildTypeStore[type];
        }
        return null;
    }

    /// <summary>
    /// Collects proxies of every type not in the list into a new list. It returns null when none
    /// match.
    /// </summary>
    public List<BuildProxy> GetBuildWithout(List<BuildType> list)
    {
        List<BuildProxy> builds = null;
        var durg = m_BuildTypeStore.GetEnumerator();
        while (durg.MoveNext())
        {
            if (!list.Contains(durg.Current.Key))
            {
                if (builds == null)
                {
                    builds = new List<BuildProxy>();
                }
                builds.AddRange(durg.Current.Value);
            }
        }
        durg.Dispose();
        return builds;
    }

    /// <summary>
    /// First entry of the live type list. Its order depends on insertion and on any in-place sort.
    /// </summary>
    public BuildProxy GetSingleBuild(BuildType type)
    {
        if (m_BuildTypeStore.ContainsKey(type))
        {
            List<BuildProxy> list = m_BuildTypeStore[type];
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
        }
        return null;
    }

    public bool HasBuild(long id)
    {
        return m_BuildStore.ContainsKey(id);
    }

    /// <summary>
    /// True only when a build's anchor is exactly this cell; other occupied cells do not count.
    /// </summary>
    public bool HasBuild(int x, int y)
    {
        return m_BuildPositionStore.ContainsKey(new Vector2Int(x, y));
    }

    public bool HasBuild(BuildType type)
    {
        return m_BuildTypeStore.ContainsKey(type) && m_BuildTypeStore[type].Count > 0;
    }

    /// <summary>
    /// Counts live builds by config id, scanning every proxy.
    /// </summary>
    public int GetBuildAmount(int baseId)
    {
        if (m_BuildStore.Count > 0)
        {
            int amount = 0;
            var durg = m_BuildStore.GetEnumerator();
            while (durg.MoveNext())
            {
                if (durg.Current.Value.Lo.id == baseId)
                {
                    amount += 1;
                }
            }
            durg.Dispose();
            return amount;
        }
        return 0;
    }

    /// <summary>
    /// Counts all live builds except Cave and Decorate.
    /// </summary>
    public int GetBuildAmount()
    {
        int amount = 0;
        var durg = m_BuildStore.GetEnumerator();
        while (durg.MoveNext())
        {
            if (durg.Current.Value.Lo.Type != BuildType.Cave)
            {
                if (durg.Current.Value.Lo.Type != BuildType.Decorate)
                {
                    amount += 1;
                }
            }
        }
        durg.Dispose();
        return amount;
    }

    public BuildProxy GetBuild(long id)
    {
        if (m_BuildStore.ContainsKey(id))
        {
            return m_BuildStore[id];
        }
        return null;
    }

    public BuildProxy GetBuild(int x, int y)
    {
        return GetBuild(new Vector2Int(x, y));
    }

    /// <summary>
    /// Anchor-cell lookup only, like HasBuild(x, y).
    /// </summary>
    public BuildProxy GetBuild(Vector2Int isoPosition)
    {
        if (m_BuildPositionStore.ContainsKey(isoPosition))
        {
            return m_BuildPositionStore[isoPosition];
        }
        return null;
    }

    /// <summary>
    /// Instantiates and initialises a new proxy on every call. It is not registered; UpdateVo does
    /// that.
    /// </summary>
    public BuildProxy GetNewBuildProxy()
    {
        BuildProxy proxy = (GameObject.Instantiate(Singleton<GameResMgr>.Instance.GetPrefab(PrefabName, PrefabSubFolderName.Builds)) as GameObject).GetComponent<BuildProxy>();
        proxy.Impl();
        return proxy;
    }

    /// <summary>
    /// Returns the shared grouped list, or null if InitModelCacheData found no row of this type.
    /// </summary>
    public List<Map.BuildConfigLO> GetConfigLo(BuildType type)
    {
        if (m_TypeConfigStore.ContainsKey(type))
        {
            return m_TypeConfigStore[type];
        }
        return null;
    }

    /// <summary>
    /// Persists only the unlock lists. Build data is saved with the map's vo.
    /// </summary>
    public override void SaveCacheData()
    {
        Singleton<UserCacheMananger>.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    /// <summary>
    /// Clears only the four build stores. Cost, config and limit lookups remain, which is why
    /// InitModelCacheData guards their refill.
    /// </summary>
    public override void ClearCacheData()
    {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, DayUpdateHandler);

        m_DataStore.Clear();
        m_BuildStore.Clear();
        m_BuildPositionStore.Clear();
        m_BuildTypeStore.Clear();
        base.ClearCacheData();
    }

    /// <summary>
    /// Delegates to the proxy. GetNearValidBuildProxy treats null as no reachable path.
    /// </summary>
    public List<Vector3> FindPathToBuild(Vector3 position, BuildProxy proxy)
    {
        return proxy.FindPath(position);
    }

    /// <summary>
    /// Writes straight-line grid distance into each proxy's PathDistance, then sorts with
    /// BuildProxy's own comparison. It returns the first build with a path. Example: cell (0,0) to
    /// anchor (3,4) gives 5.
    /// </summary>
    public BuildProxy GetNearValidBuildProxy(Vector3 position, BuildType type)
    {
        List<BuildProxy> builds = GetBuild(type);
        if(builds != null && builds.Count > 0)
        {
            Vector2Int pos = Singleton<MapManager>.Instance.GetIsoPosition(position);
            BuildProxy proxy = null;
            int length = builds.Count;
            for (int i = 0; i < length; i++)
            {
                proxy = builds[i];
                float dist = Vector2Int.Distance(pos, proxy.IsoPosition);
                proxy.PathDistance = dist;
            }
            // Sorts the store's live type list in place, not a copy.
            builds.Sort();
            for (int i =0; i < length; i++)
            {
                if (FindPathToBuild(position, builds[i]) != null)
                {
                    return builds[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// An id of zero or less means no requirement and counts as unlocked.
    /// </summary>
    public bool IsUnlockBuild(int id)
    {
        if (id <= 0)
        {
            return true;
        }
        return m_ModelVo.UnlockBuilds.Contains(id);
    }

    /// <summary>
    /// A null or empty list is unlocked. Otherwise every id must be unlocked.
    /// </summary>
    public bool IsUnlockBuilds(List<int> builds)
    {
        if(builds != null && builds.Count > 0)
        {
            for(int i = builds.Count, j = 0; j < i; j++)
            {
                if (!IsUnlockBuild(builds[j]))
                {
                    return false;
                }
            }
            return true;
        }
        return true;
    }

    /// <summary>
    /// No zero-id shortcut here, unlike IsUnlockBuild.
    /// </summary>
    public bool IsUnlockProduce(int id)
    {
        return m_ModelVo.UnlockProduces.Contains(id);
    }

    /// <summary>
    /// Research is checked before the already-unlocked test, so an unlocked id can still trigger
    /// the not-enough message. Points are spent and logged only when the id is newly added.
    /// </summary>
    public void UnlockBuild(int id)
    {
        var lo = Map.BuildConfigLO.Get(id);
        if (Model<WalletModel, WalletModelEvent>.Instance.Research < lo.ResearchCost)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughResearchPoint"));
            return;
        }
        if (!m_ModelVo.UnlockBuilds.Contains(id))
        {
            m_ModelVo.UnlockBuilds.Add(id);
            Model<WalletModel, WalletModelEvent>.Instance.Research -= lo.ResearchCost;
            Model<UserModel, UserModelEventType>.Instance.AddResearchCostLog(-lo.ResearchCost);

            DispatchEvent(BuildModelEventType.BuildUnlockUpdate, id);
        }
    }

    /// <summary>
    /// Same flow as UnlockBuild, using the produce table and unlock list.
    /// </summary>
    public void UnlockProduce(int id)
    {
        var lo = Actor.ProduceConfigLO.Get(id);
        if (Model<WalletModel, WalletModelEvent>.Instance.Research < lo.ResearchCost)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughResearchPoint"));
            return;
        }
        if (!m_ModelVo.UnlockProduces.Contains(id))
        {
            m_ModelVo.UnlockProduces.Add(id);
            Model<WalletModel, WalletModelEvent>.Instance.Research -= lo.ResearchCost;
            Model<UserModel, UserModelEventType>.Instance.AddResearchCostLog(-lo.ResearchCost);
            DispatchEvent(BuildModelEventType.ProduceUnlockUpdate, id);
        }
    }

    /// <summary>
    /// The level comes from the explore rule for the number of enabled map parts, or 0 if there is
    /// none. With stored order 5→6, 3→4, 1→2, level 2 yields 2, level 4 yields 4, and level 0
    /// matches nothing and yields 0. An unknown id also yields 0.
    /// </summary>
    public int GetBuildAmountLimit(int id)
    {
        int count = 0;
        if (m_LimitStore.ContainsKey(id))
        {
            int level = 0;
            var exploreLo = Map.ExploreRuleLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);
            if (exploreLo != null)
            {
                level = exploreLo.Level;
            }
            var durg = m_LimitStore[id].GetEnumerator();
            while (durg.MoveNext())
            {
                if (level >= durg.Current.Key)
                {
                    count = durg.Current.Value;
                    break;
                }
            }
            durg.Dispose();
        }
        return count;
    }
}
