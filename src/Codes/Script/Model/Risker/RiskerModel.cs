/*
 * Keeps the state of every villager and the immigrants offered to join, and builds each new
 * villager's data: name, stats, traits, skin parts and skin colour. InitModelCacheData must run
 * first. It loads the saved RiskerModelVo and fills the lookup pools for names, skins, traits,
 * time decay and stat factors, and all of them must exist before the first batch of immigrants can
 * be made. A new batch of immigrants is made when the day counter reaches the configured interval,
 * on a manual refresh, or after an accept while the no-cooldown quota lasts. An accepted immigrant
 * moves into the stored villagers, the resident list and the map. Skin-part prefabs load
 * asynchronously and are cached per part id. Waiting callbacks are kept until the load completes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Actor;

public class RiskerModel : Model<RiskerModel, RiskerModelEvent> {
    #region Fields
    /// <summary>
    /// Saved state: every known villager keyed by id, the resident id list, the current immigrants,
    /// the day of the last refresh and the accept count. It is null until InitModelCacheData loads
    /// it or creates it.
    /// </summary>
    private RiskerModelVo m_ModelVo = null;
    /// <summary>
    /// Names not yet in use, per sex. GetRandomName takes a name out of the pool and
    /// RecoverRandomName puts it back, so two live villagers never draw the same name from here.
    /// </summary>
    private Dictionary<SexType, List<string>> m_RandomNameStore = new Dictionary<SexType, List<string>>();
    /// <summary>
    /// Base decay per time step for Energy, Health, Satiation and Recreation only.
    /// GetTimePassAffectPro scales these by the game mode.
    /// </summary>
    private Dictionary<ActorProType, float> m_BaseProTimePassStore = null;
    private ActorProFactor m_ProFactor = null;
    /// <summary>
    /// Trait configs that can be drawn at random, grouped by their Tag string.
    /// </summary>
    private Dictionary<string, List<NatureConfigLO>> m_NatureStore = null;
    // Skin维度
    private List<SkinType> m_SkinEnums;
    // SkinPart类型
    private List<SkinPartType> m_SkinPartEnums;
    // Skin随机池
    private Dictionary<SexType, Dictionary<SkinType, List<int>>> m_SkinRandomStore;
    // 图像载入ing状态存储
    private Dictionary<int, List<Action<SkinPartConfigLO, SkinCacheVo>>> m_SkinPartLoadingStore = new Dictionary<int, List<Action<SkinPartConfigLO, SkinCacheVo>>>();
    // 图像加载缓存
    private Dictionary<int, SkinCacheVo> m_SkinPartSpriteCacheStore = new Dictionary<int, SkinCacheVo>();
    // 气泡图像缓存
    private Dictionary<string, SpriteRenderer> m_PopSpriteStore = new Dictionary<string, SpriteRenderer>();
    #endregion

    #region Methods
    /// <summary>
    /// Order matters here. The saved data is loaded before the name pool is built, so names held by
    /// saved villagers are left out of it. All the pools must exist before the first-save branch,
    /// because GetFirstImmigrants goes through GetNewActorVo, and that method reads m_ProFactor,
    /// the name, skin and trait pools, and m_SkinEnums.
    /// </summary>
    public override void InitModelCacheData() {
        if (m_SkinPartEnums == null) {
            m_SkinPartEnums = new List<SkinPartType>();
            var strs = Enum.GetNames(typeof(SkinPartType));
            for (int i = 0; i < strs.Length; i++) {
                // Each declared name is parsed back into its value, so the list follows the order
                // of the declarations. Two names that share one value would give that value twice.
                m_SkinPartEnums.Add((SkinPartType)Enum.Parse(typeof(SkinPartType), strs[i]));
            }
        }

        if (m_SkinEnums == null) {
            m_SkinEnums = new List<SkinType>();
            var strs = Enum.GetNames(typeof(SkinType));
            for (int i = 0; i < strs.Length; i++) {
                m_SkinEnums.Add((SkinType)Enum.Parse(typeof(SkinType), strs[i]));
            }
        }

        // On a new save this returns null, which sends control into the first-save branch below.
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<RiskerModelVo>(this.ModelName);

        InitTimePassAffectPro();
        InitDefaultActorProSetting();
        InitRandomNameStore();
        InitSkinRandomStore();
        InitNatureStore();
        InitEventListeners();

        #region 第一次开档才会调用
        // Only a fresh save reaches this branch. It starts with no villagers and a first batch of
        // immigrants whose count comes from settings.
        if (m_ModelVo == null) {
            m_ModelVo = new RiskerModelVo();
            m_ModelVo.Store = new Dictionary<long, RiskerVo>();
            m_ModelVo.ResidentList = new List<long>();
            m_ModelVo.ImmigrantList = GetFirstImmigrants();
        }
        #endregion

        // This is done last. It only loads UI sprites and does not depend on the save data.
        InitPopSpriteStore();
    }
    private void InitEventListeners() {
        // The listener is added on every init. RemoveEventListeners, called from ClearCacheData,
        // is its pair, so a clear and re-init leaves one listener.
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.DateDayUpdate, DayUpdateHandler);
    }
    private void RemoveEventListeners() {
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.DateDayUpdate, DayUpdateHandler);
    }
    // 跨天处理
    private void DayUpdateHandler(IEventListener<UserModelEventType> target, object args = null) {
        // The interval is in days. With the interval at 3 and the last refresh on day 10: day 12
        // gives 2 and nothing happens, while day 13 gives 3 and the list refreshes.
        // RefreshImmigrant then sets the refresh day to 13.
        var amount = int.Parse(Common.GameSettingLO.Get("Immigrant_ImmigrantRefreshDay").Content);
        if (Model<UserModel, UserModelEventType>.Instance.GetTotalDay() - m_ModelVo.ImmigrantRefreshDay >= amount) {
            RefreshImmigrant();

            #region 触发提示信息
            string showStr = LaMgr.GetLa("Resident_Pop_Refresh");
            Singleton<PopMgr>.Instance.Show(showStr);
            #endregion
        }
    }

    /// <summary>
    /// 更新居民数据
    /// </summary>
    /// <returns>新的实体</returns>
    /// <param name="vo">Vo.</param>
    public RiskerActor UpdateActorVo(RiskerVo vo) {
        // Registers a villager and gives back its map actor. The vo is added to Store and to
        // ResidentList only if its id is missing from them, so calling this twice is harmless. If
        // the map already has a unit with this id, that unit is returned and no new actor or event
        // is made.
        bool isNewResident = false;

        if (!m_ModelVo.Store.ContainsKey(vo.Id)) {
            m_ModelVo.Store.Add(vo.Id, vo);
        }

        // 判定是否在居民列表
        if (!m_ModelVo.ResidentList.Contains(vo.Id)) {
            m_ModelVo.ResidentList.Add(vo.Id);
            isNewResident = true;
        }

        var actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(vo.Id);
        // This early return also skips the ResidentAmountUpdate event, even when the id was only
        // just added to the resident list.
        if (actor != null) return actor;

        actor = Singleton<PoolManager>.Instance.Impl<RiskerActor>();
        // The pooled actor is initialised from the vo first. It is then added to the map and
        // placed at the saved position.
        actor.Init(vo);

        Singleton<MapManager>.Instance.AddUnit(actor, true);
        actor.Position = vo.Position;

        if (isNewResident) {
            // Listeners hear about the change only when the resident count actually rose.
            DispatchEvent(RiskerModelEvent.ResidentAmountUpdate);
        }

        return actor;
    }

    /// <summary>
    /// 获取新的Actor
    /// </summary>
    public RiskerVo GetNewActorVo() {
        // Builds an unsaved villager. It has a new id, a random sex, a level-1 state, a name taken
        // from the name pool and a random skin. Nothing here adds it to Store, so it stays only in
        // whatever list the caller puts it in.
        RiskerVo actorVo = GetDefaultRiskerVo();

        actorVo.Id = GetNewActorId();
        // The sex is Male when the random draw between 0 and 1 is greater than 0, and Female
        // otherwise.
        actorVo.Sex = (RandomUtils.GetRandom(0, 1) > 0) ? SexType.Male : SexType.Female;
        actorVo.IdeaType = IdeaStateType.Idle;

        actorVo.Level = 1;
        actorVo.Exp = 0;

        actorVo.Name = GetRandomName(actorVo.Sex);

        actorVo.SkinVo = GetDefaultSkinVo(actorVo.Sex);
        // The skin keeps its own copy of the villager's id and name.
        actorVo.SkinVo.Id = actorVo.Id;
        actorVo.SkinVo.Name = actorVo.Name;

        actorVo.Logs = new List<string>();

        return actorVo;
    }

    public long GetNewActorId() {
        // Ids come from SystemModel's counter, using MapModel's name as the key. Villager ids
        // therefore share that sequence with whatever else draws ids under that key.
        return Model<SystemModel, BaseModelEvent>.Instance.GetId(Model<MapModel, MapModelEventType>.Instance.ModelName);
    }

    public RiskerVo GetRiskerVo(long id) {
        if (m_ModelVo.Store.ContainsKey(id)) {
            return m_ModelVo.Store[id];
        }
        return null;
    }

    public bool HasResident(long id) {
        return m_ModelVo.ResidentList.Contains(id);
    }

    /// <summary>
    /// 外部调用触发手动刷新
    /// </summary>
    public void OnceRefreshImmigrant() {
        // The cooldown end is stored as the current timer timestamp plus the configured value,
        // parsed with the invariant culture. This method does not check OnceRefreshTime before it
        // refreshes.
        var cdConfig = Common.GameSettingLO.Get("Immigrant_ImmigrantRefreshTime");
        m_ModelVo.OnceRefreshTime = Singleton<TimerHeap>.Instance.Timestamp + float.Parse(cdConfig.Content, System.Globalization.CultureInfo.InvariantCulture);

        RefreshImmigrant();

        #region 玩家手动操作触发警告信息
        string showStr = LaMgr.GetLa("Resident_Pop_Refresh");
        Singleton<PopMgr>.Instance.Show(showStr);
        #endregion
    }

    /// <summary>
    /// Replaces the whole immigrant list with a new batch.
    /// </summary>
    public void RefreshImmigrant() {
        if (m_ModelVo.ImmigrantList.Count > 0) {
            // 回收名字
            for (int i = 0; i < m_ModelVo.ImmigrantList.Count; i++) {
                RiskerVo item = m_ModelVo.ImmigrantList[i];
                // Names of the immigrants being thrown away go back to the pool before the list is
                // cleared, so later villagers can use them.
                RecoverRandomName(item.Name, item.Sex);
            }
        }

        m_ModelVo.ImmigrantList.Clear();

        // Each new immigrant takes a name out of the pool. If the pool runs dry, later ones get
        // the fallback name.
        var amount = int.Parse(Common.GameSettingLO.Get("Immigrant_RefreshAmount").Content);
        for (int i = 0; i < amount; i++) {
            var riskerVo = GetNewActorVo();

            m_ModelVo.ImmigrantList.Add(riskerVo);
        }

        // The day counter is reset on every refresh, including manual ones and the ones after an
        // accept, so the daily countdown starts over each time.
        m_ModelVo.ImmigrantRefreshDay = Model<UserModel, UserModelEventType>.Instance.GetTotalDay();

        DispatchEvent(RiskerModelEvent.ImmigrantsUpdate);
    }

    /// <summary>
    /// 接受新移民
    /// </summary>
    /// <param name="id">移民Id</param>
    public void AcceptImmigrant(long id) {
        #region 检查是否已经超上限
        // The resident cap depends on how many map parts are enabled. If no config row matches,
        // the cap is 0 and every accept is refused with the limit message.
        var lo = Actor.ResidentLimitConfigLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);
        int limit = lo != null ? lo.Limit : 0;
        if (Model<RiskerModel, RiskerModelEvent>.Instance.ResidentAmount >= limit) {
            #region 玩家手动操作触发警告信息
            string showStr = LaMgr.GetLa("Resident_Pop_AmountLimit");
            Singleton<PopMgr>.Instance.Show(showStr);
            #endregion
            return;
        }
        #endregion

        if (m_ModelVo.ImmigrantList.Count > 0) {
            RiskerVo immigrantVo = null;

            // Linear search for the immigrant with this id. An id that is not in the list does
            // nothing.
            for (int i = m_ModelVo.ImmigrantList.Count, j = 0; j < i; j++) {
                RiskerVo item = m_ModelVo.ImmigrantList[j];
                if (item.Id == id) {
                    immigrantVo = item;
                    break;
                }
            }

            if (immigrantVo != null) {
                // TotalAccept counts every accept over the life of the save and decides below
                // whether a new batch comes at once.
                m_ModelVo.TotalAccept ++;

                // The chosen immigrant is taken out before the names are recovered, so its own
                // name stays in use. The others go back to the pool and are dropped from the list.
                m_ModelVo.ImmigrantList.Remove(immigrantVo);

                for (int i = 0; i < m_ModelVo.ImmigrantList.Count; i++) {
                    RiskerVo item = m_ModelVo.ImmigrantList[i];
                    RecoverRandomName(item.Name, item.Sex);
                }
                m_ModelVo.ImmigrantList.Clear();

                var recruitBuild = Model<BuildModel, BuildModelEventType>.Instance.GetSingleBuild(BuildType.Recruit);
                // The newcomer appears at the world position of the recruit building, with its
                // idle time cleared and its idea state set to Reset.
                immigrantVo.Position = Singleton<MapManager>.Instance.GetWorldPosition(recruitBuild.IsoPosition);
                immigrantVo.IdleTime = 0;
                immigrantVo.IdeaType = IdeaStateType.Reset;

                // This adds the newcomer to Store and ResidentList and makes its map actor, which
                // the steps below then use.
                var actor = UpdateActorVo(immigrantVo);

                #region 分配房间
                Model<BuildModel, BuildModelEventType>.Instance.AllotHome(actor);
                #endregion

                #region 清理预搜族人的状态
                // FreeActor is called on the new actor here, after the home has been assigned.
                actor.FreeActor();
                #endregion

                #region 玩家手动操作触发警告信息
                var msg = LaMgr.GetLa("Resident_Pop_Accept");
                msg = StringUtils.ReplaceStr(msg, "%name%", actor.Name);
                Singleton<PopMgr>.Instance.Show(msg);
                #endregion

                var limitAmount = Common.GameSettingLO.Get("Immigrant_NoCoolDownAcceptAmount");
                // While fewer accepts have happened than the setting allows, a new batch arrives
                // at once. With the setting at 3, the first and second accepts refresh the list.
                // On the third, TotalAccept is 3, which is not less than 3, so the list stays
                // empty until the next daily or manual refresh and only the update event fires.
                if (m_ModelVo.TotalAccept < int.Parse(limitAmount.Content)) {
                    RefreshImmigrant();
                }
                else {
                    DispatchEvent(RiskerModelEvent.ImmigrantsUpdate);
                }
            }
        }
    }

    /// <summary>
    /// The villager's id leaves the resident list whenever it is there. Cleanup of the actor only
    /// runs when the id is also in Store.
    /// </summary>
    public void ExpelResident(long id) {
        if (m_ModelVo.ResidentList.Contains(id)) {
            m_ModelVo.ResidentList.Remove(id);
        }
        if (m_ModelVo.Store.ContainsKey(id)) {
            // The actor is looked up before RemoveUnit and kept in this local, because the home
            // and job cleanup further down still read its fields.
            var actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(id);
            actor.LockActor ();

            #region 从居民列表中注销
            m_ModelVo.Store.Remove(id);
            #endregion

            #region 清理和当前建筑的关联数据
            // An EntryBuildId greater than 0 means the actor is inside a building, so it is told
            // to leave that building.
            if (actor.EntryBuildId > 0) {
                Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.EntryBuildId).Exit(actor.Id);
            }
            #endregion

            #region 清理和当前劳动分配的关联数据
            if (actor.AssignWorks.Count > 0) {
                for (int i = 0; i < actor.AssignWorks.Count; i++) {
                    // The villager is unbound from each work assignment it holds.
                    actor.AssignWorks[i].RemoveBindWorker(actor.Id);
                }
            }
            #endregion

            #region 清理和当前战斗编队的关联数据
            if (actor.BattleIndex > 0) {
                Singleton<BattleManager>.Instance.RemoveActor(id);
            }
            #endregion

            #region 从地图中注销
            Singleton<MapManager>.Instance.RemoveUnit(id, true);
            #endregion

            #region 清理分配住所
            // A Home greater than 0 means a home was assigned. The building's BindWorker is reset
            // to 0 and the building is then passed to the BuildModel AllotHome overload that takes
            // a building.
            if (actor.Home > 0) {
                var lastHome = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.Home);
                lastHome.BindWorker = 0;

                Model<BuildModel, BuildModelEventType>.Instance.AllotHome(lastHome);
            }
            #endregion

            #region 清理驿站队列
            Model<JobModel, BaseModelEvent>.Instance.RemoveFallDown (id);
            #endregion

            DispatchEvent(RiskerModelEvent.ResidentAmountUpdate);
        }
    }

    /// <summary>
    /// Linear search through the current immigrants. It returns null when the id is not found or
    /// the list is empty.
    /// </summary>
    public RiskerVo GetImmigrantVo(long id) {
        if (m_ModelVo.ImmigrantList.Count > 0) {
            for (int i = m_ModelVo.ImmigrantList.Count, j = 0; j < i; j++) {
                RiskerVo item = m_ModelVo.ImmigrantList[j];
                if (item.Id == id) {
                    return item;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// 获取默认RiskerVo
    /// </summary>
    /// <returns>The default risker vo.</returns>
    private RiskerVo GetDefaultRiskerVo(int level = 1) {
        // Home is -1, which means no home has been assigned yet. BaseProVo gets random abilities
        // at the given level. ProVo is built without random abilities, at level 1. There are seven
        // empty equipment slots and as many traits as m_ProFactor.NatureCount asks for.
        var vo = new RiskerVo() {
            Home = -1,

            Type = UnitType.Risker,
            ForceType = ForceType.Friend,

            Gold = 100,

            BaseProVo = GetDefaultProVo(true, level),
            ProVo = GetDefaultProVo(false, 1),

            Equips = new ItemVo[7],
            Packages = new Dictionary<int, ItemVo>(),

            Natures = GetDefaultNatures(m_ProFactor.NatureCount)
        };

        return vo;
    }

    /// <summary>
    /// Fills the needs stats with 100, happiness with the game mode's base value, and HP with 1.
    /// Speed and ranges come from the stat factors. Abilities stay at their defaults unless
    /// isRandomAbility is true.
    /// </summary>
    public UnitProVo GetDefaultProVo(bool isRandomAbility = true, int level = 1) {
        var vo = new UnitProVo();

        #region BasePro
        vo.Energy = 100;
        vo.Health = 100;
        vo.Satiation = 100;
        vo.Recreation = 100;
        vo.Happiness = Model<UserModel, UserModelEventType>.Instance.GameModeLo.BaseHappiness;
        vo.MoveSpeed = m_ProFactor.MoveSpeed;
        #endregion

        #region BattlePro
        vo.HpMax = 1;
        vo.Hp = 1;

        vo.ViewRange = m_ProFactor.ViewRange;
        vo.AtkRange = m_ProFactor.AtkRange;
        vo.AtkSpeed = m_ProFactor.AtkSpeed;
        #endregion

        #region AbilityPro
        if (isRandomAbility) {
            // Each base ability is drawn between the min and max found in ActorProFactor.
            vo.BaseBattleAbility = RandomUtils.GetRandom(ProFactor.BattleAbilityMin, ProFactor.BattleAbilityMax);
            vo.BaseWorkAbility = RandomUtils.GetRandom(ProFactor.WorkAbilityMin, ProFactor.WorkAbilityMax);
            vo.BaseExploreAbility = RandomUtils.GetRandom(ProFactor.ExploreAbilityMin, ProFactor.ExploreAbilityMax);
            vo.BaseResearchAbility = RandomUtils.GetRandom(ProFactor.ResearchAbilityMin, ProFactor.ResearchAbilityMax);

            // The loop runs level - 1 times. Level 1 adds nothing. Level 3 adds two rolls to each
            // ability, and each roll is looked up by the unchanged base value.
            for (int i = level - 1; i > 0; i--) {
                vo.BattleAbility += GetLevelUpAbility(vo.BaseBattleAbility);
                vo.WorkAbility += GetLevelUpAbility(vo.BaseWorkAbility);
                vo.ExploreAbility += GetLevelUpAbility(vo.BaseExploreAbility);
                vo.ResearchAbility += GetLevelUpAbility(vo.BaseResearchAbility);
            }
        }
        #endregion

        return vo;
    }

    #region Level&ActorAbility
    /// <summary>
    /// The row is looked up by the base ability value, and one entry of its Ranges array is picked
    /// at random. If the value has no row, the result is 0, so nothing is gained.
    /// </summary>
    public int GetLevelUpAbility(int baseAbility) {
        var lo = ActorPropertyConfigLO.Get(baseAbility);
        if (lo != null) {
            return RandomUtils.GetRandomElm<int> (lo.Ranges);
        }
        return 0;
    }

    /// <summary>
    /// Same lookup as GetLevelUpAbility, but it uses ProduceRanges and falls back to a rate of 1.
    /// </summary>
    public int GetProduceRate(int baseWorkAbility) {
        var lo = ActorPropertyConfigLO.Get(baseWorkAbility);
        if (lo != null) {
            return RandomUtils.GetRandomElm<int> (lo.ProduceRanges);
        }
        return 1;
    }

    /// <summary>
    /// Same lookup, using ResearchRanges, and it also falls back to 1.
    /// </summary>
    public int GetResearchRate(int baseResearchAbility) {
        var lo = ActorPropertyConfigLO.Get(baseResearchAbility);
        if (lo != null) {
            return RandomUtils.GetRandomElm<int> (lo.ResearchRanges);
        }
        return 1;
    }
    #endregion

    #region Natures
    /// <summary>
    /// 初始化特性数据
    /// </summary>
    /// <returns>The natures.</returns>
    /// <param name="len">Length.</param>
    private List<int> GetDefaultNatures(int len) {
        // Tags are drawn without replacement, so a villager gets at most one trait per tag. With
        // len 2 and tags A, B and C, two different tags are picked. With len 5 and only three
        // tags, the list ends at 3.
        var list = new List<int>();

        if (len > 0) {
            #region 获取系统性格列表
            var tags = m_NatureStore.Keys.ToList();
            while (list.Count < len && tags.Count > 0) {
                // The draw takes an index from 0 to Count - 1, and the chosen tag is then removed
                // so it cannot come up again.
                var index = RandomUtils.GetRandom(0, tags.Count - 1);
                var tag = tags[index];
                tags.RemoveAt(index);

                if (m_NatureStore.ContainsKey(tag) && m_NatureStore[tag].Count > 0) {
                    var pools = m_NatureStore[tag];
                    var poolsIndex = RandomUtils.GetRandom(0, pools.Count - 1);
                    var lo = pools[poolsIndex];

                    list.Add(lo.id);
                }
            }
            #endregion
        }

        return list;
    }
    #endregion

    #region Immigrant
    private List<RiskerVo> GetFirstImmigrants() {
        var list = new List<RiskerVo>();

        // The size of the first batch comes from settings. Names and skins are drawn from the
        // pools that were built before this call.
        var amount = int.Parse(Common.GameSettingLO.Get("Immigrant_FirstAmount").Content);
        for (int i = 0; i < amount; i++) {
            var riskerVo = GetNewActorVo();
            list.Add (riskerVo);
        }

        return list;
    }
    #endregion

    #region Time Pass
    /// <summary>
    /// This only runs when the store is null, so a re-init keeps the values that were parsed the
    /// first time. The values are parsed with the invariant culture, so a decimal point reads the
    /// same on any system locale.
    /// </summary>
    private void InitTimePassAffectPro() {
        if (m_BaseProTimePassStore == null) {
            m_BaseProTimePassStore = new Dictionary<ActorProType, float>();

            var ene = Common.GameSettingLO.Get("Risker_EnergyTimeFix");
            m_BaseProTimePassStore.Add(ActorProType.Energy, float.Parse(ene.Content, System.Globalization.CultureInfo.InvariantCulture));

            var hp = Common.GameSettingLO.Get("Risker_HealthTimeFix");
            m_BaseProTimePassStore.Add(ActorProType.Health, float.Parse(hp.Content, System.Globalization.CultureInfo.InvariantCulture));

            var sat = Common.GameSettingLO.Get("Risker_SatiationTimeFix");
            m_BaseProTimePassStore.Add(ActorProType.Satiation, float.Parse(sat.Content, System.Globalization.CultureInfo.InvariantCulture));

            var rec = Common.GameSettingLO.Get("Risker_RecreationTimeFix");
            m_BaseProTimePassStore.Add(ActorProType.Recreation, float.Parse(rec.Content, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
    #endregion

    #region Default ActorProSetting
    private void InitDefaultActorProSetting() {
        if (m_ProFactor == null) {
            m_ProFactor = new ActorProFactor();
            m_ProFactor.Init();
        }
    }
    #endregion

    #region Natures
    /// <summary>
    /// 初始化Nature系统随机池
    /// </summary>
    private void InitNatureStore() {
        // Only configs marked IsPools are taken, grouped by Tag. Every list made here gets at
        // least one entry.
        if (m_NatureStore == null) {
            m_NatureStore = new Dictionary<string, List<NatureConfigLO>> ();

            var enu = NatureConfigLO.Dictionary.GetEnumerator();
            while (enu.MoveNext()) {
                if (enu.Current.Value.IsPools) {
                    if (!m_NatureStore.ContainsKey (enu.Current.Value.Tag)) {
                        m_NatureStore.Add (enu.Current.Value.Tag, new List<NatureConfigLO>());
                    }
                    m_NatureStore[enu.Current.Value.Tag].Add(enu.Current.Value);
                }
            }
            enu.Dispose();
        }
    }
    #endregion

    #region Sex&Random Name Store
    /// <summary>
    /// Unlike the other pools, this one is rebuilt on every call. Each configured name is left out
    /// if a villager in the loaded Store already uses it.
    /// </summary>
    private void InitRandomNameStore() {
        var exitNames = new List<string>();
        if (m_ModelVo != null && m_ModelVo.Store.Count > 0) {
            var enu = m_ModelVo.Store.GetEnumerator();
            while (enu.MoveNext()) {
                exitNames.Add(enu.Current.Value.Name);
            }
            enu.Dispose();
        }

        m_RandomNameStore = new Dictionary<SexType, List<string>>();
        var names = RandomNameLO.Dictionary.GetEnumerator();
        while (names.MoveNext()) {
            if (!exitNames.Contains(names.Current.Value.Name)) {
                if (!m_RandomNameStore.ContainsKey(names.Current.Value.Sex)) {
                    m_RandomNameStore.Add(names.Current.Value.Sex, new List<string>());
                }
                m_RandomNameStore[names.Current.Value.Sex].Add(names.Current.Value.Name);
            }
        }
        names.Dispose();
    }

    /// <summary>
    /// The drawn name leaves the pool. When the sex has no pool, or its pool is empty, the result
    /// is the literal "NoOne", and that value may repeat.
    /// </summary>
    private string GetRandomName(SexType type) {
        if (m_RandomNameStore.ContainsKey(type)) {
            var names = m_RandomNameStore[type];
            if (names != null && names.Count > 0) {
                var index = RandomUtils.GetRandom(0, names.Count - 1);
                var name = names[index];
                names.RemoveAt(index);
                return name;
            }
        }

        return "NoOne";
    }

    /// <summary>
    /// A name is added back only if it is not already in the pool, so recovering twice leaves no
    /// duplicate. For a sex with no pool, nothing happens.
    /// </summary>
    private void RecoverRandomName(string name, SexType type) {
        if (m_RandomNameStore.ContainsKey(type)) {
            var names = m_RandomNameStore[type];
            if (names != null && !names.Contains(name)) {
                names.Add(name);
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads a min and max pair of integer settings into x and y. The one-key overload below puts
    /// the same value in both.
    /// </summary>
    private Vector2Int GetProRange(string minKey, string maxKey) {
        var lowCo = Common.GameSettingLO.Get(minKey);
        var highCo = Common.GameSettingLO.Get(maxKey);

        return new Vector2Int(int.Parse(lowCo.Content), int.Parse(highCo.Content));
    }

    private Vector2Int GetProRange(string key) {
        var value = int.Parse(Common.GameSettingLO.Get(key).Content);
        return new Vector2Int(value, value);
    }

    #region [Time Pass Affect Pro]
    /// <summary>
    /// The stored base rate times the game mode's use rate. For example, a base of 0.5 with a rate
    /// of 2 gives 1. Types other than the four stored ones give 0.
    /// </summary>
    public float GetTimePassAffectPro(ActorProType type) {
        if (m_BaseProTimePassStore.ContainsKey(type)) {
            return m_BaseProTimePassStore[type] * Model<UserModel, UserModelEventType>.Instance.GetGameModeProConsumeRate(type);
        }
        return 0;
    }
    #endregion

    #region [Skin Parts]
    /// <summary>
    /// 外部通过callback传入回调来载入skinpart图形数据
    /// </summary>
    /// <param name="lo"></param>
    /// <param name="isMesh"></param>
    /// <param name="callback"></param>
    public void LoadSkinPart (SkinPartConfigLO lo, bool isMesh, Action<SkinPartConfigLO, SkinCacheVo> callback) {
        // 防止重复调用
        if (!m_SkinPartLoadingStore.ContainsKey (lo.id)) {
            // One waiting list per part id, made on the first request.
            m_SkinPartLoadingStore.Add (lo.id, new List<Action<SkinPartConfigLO, SkinCacheVo>> ());
        }
        var pendList = m_SkinPartLoadingStore[lo.id];
        // A callback is queued only once per part. Every newly queued callback also starts its own
        // async load, and the handler builds the cache entry only on the first of those
        // completions.
        if (!pendList.Contains (callback)) {
            pendList.Add (callback);

            Singleton<GameResMgr>.Instance.GetPrefabAsync (
                lo.Prefab,
                PrefabSubFolderName.ActorSkinParts,
                SkinPartLoadCompleteHandler,
                lo, isMesh
            );
        }
    }

    /// <summary>
    /// Removing the callback stops it from being invoked. The load that was already started still
    /// runs and still fills the cache.
    /// </summary>
    public void StopLoadSkinPart (int id, Action<SkinPartConfigLO, SkinCacheVo> callback) {
        if (m_SkinPartLoadingStore.ContainsKey (id)) {
            var list = m_SkinPartLoadingStore[id];
            if (list.Count > 0 && list.Contains (callback)) {
                list.Remove (callback);
            }
        }
    }

    private void SkinPartLoadCompleteHandler (object data, object[] args) {
        // The args arrive in the order they were passed to GetPrefabAsync: the config, then
        // isMesh.
        var lo = (SkinPartConfigLO) args[0];
        var isMesh = (bool) args[1];

        // The prefab is instantiated only once per part id. The copy is deactivated and parented
        // under the shared cache transform, and the cache keeps its sprite or its sprite mesh and
        // bounds.
        if (!m_SkinPartSpriteCacheStore.ContainsKey (lo.id)) {
            var parent = UnityEngine.Object.Instantiate ((UnityEngine.Object) data) as GameObject;
            parent.SetActive (false);
            parent.transform.SetParent (Singleton<GameResMgr>.Instance.CacheTransform);

            var cacheVo = new SkinCacheVo ();
            if (isMesh) {
                var smi = parent.GetComponent<Anima2D.SpriteMeshInstance> ();
                var skinedComp = parent.GetComponent<SkinnedMeshRenderer> ();

                // Mesh parts need both a SpriteMeshInstance and a SkinnedMeshRenderer on the root
                // object. Plain parts need a SpriteRenderer.
                cacheVo.SpriteMesh = smi.spriteMesh;
                cacheVo.Bounds = skinedComp.bounds;
            } else {
                var spr = parent.GetComponent<SpriteRenderer> ();
                cacheVo.Sprite = spr.sprite;
            }
            m_SkinPartSpriteCacheStore.Add (lo.id, cacheVo);
        }

        // Each callback waiting at this moment gets the config and the cached data. The list is
        // then emptied, so later requests start a new load that finds the data already cached.
        if (m_SkinPartLoadingStore.ContainsKey (lo.id)) {
            var vo = m_SkinPartSpriteCacheStore[lo.id];

            var list = m_SkinPartLoadingStore[lo.id];
            var len = list.Count;
            for (int i = 0; i < len; i++) {
                list[i] (lo, vo);
            }
            list.Clear ();
        }
    }

    /// <summary>
    /// Gives back the cached data for a part id, or null if it has not loaded yet.
    /// </summary>
    public SkinCacheVo GetCacheSkinPart (int id) {
        if (m_SkinPartSpriteCacheStore.ContainsKey (id)) {
            return m_SkinPartSpriteCacheStore[id];
        }
        return null;
    }
    #endregion

    #region Default ResidentSkinVo for Var
    /// <summary>
    /// Precondition: the random skin store holds only Male and Female, so any other sex throws
    /// here. Every SkinType gets one entry: a random id from its pool, or 0 when that type has no
    /// pool or an empty one.
    /// </summary>
    public ResidentSkinVo GetDefaultSkinVo(SexType sex) {
        var skinVo = new ResidentSkinVo ();
        skinVo.PrefabName = "RiskerSkin";

        var strore = m_SkinRandomStore[sex];
        var skinLen = m_SkinEnums.Count;
        for (int i = 0; i < skinLen; i++) {
            var skinType = m_SkinEnums[i];
            if (strore.ContainsKey (skinType)) {
                var pools = strore[skinType];
                if (pools.Count > 0) {
                    var poolIndex = RandomUtils.GetRandom (0, pools.Count - 1);
                    skinVo.Skins.Add (skinType, pools[poolIndex]);
                } else {
                    skinVo.Skins.Add (skinType, 0);
                }
            } else {
                skinVo.Skins.Add (skinType, 0);
            }
        }

        // The special colour is picked with a chance of SkinColorSpecialRate, 0.1. Otherwise the
        // common colour is used.
        if (RandomUtils.GetRandomHit(SkinColorSpecialRate)) {
            skinVo.SkinColor = GetSpecialSkinColor ();
        }
        else {
            skinVo.SkinColor = GetCommonSkinColor ();
        }

        return skinVo;
    }

    /// <summary>
    /// 未来版本谨慎使用这个方法，游客很大概率在未来会有自己的外观迭代
    /// 查找Visitor好用的方法是通过VisitorHouse的配置来反向查找
    /// </summary>
    public ResidentSkinVo GetVisitorSkinVo(SexType sex) {
        // Works like GetDefaultSkinVo, except that Coat and Headwear get fixed ids. These apply
        // only when the sex's store has a pool for that type; without one, the type gets 0.
        var skinVo = new ResidentSkinVo();
        skinVo.PrefabName = "RiskerSkin";

        var strore = m_SkinRandomStore[sex];
        var skinLen = m_SkinEnums.Count;
        for (int i = 0; i < skinLen; i++) {
            var skinType = m_SkinEnums[i];
            if (strore.ContainsKey(skinType)) {
                var pools = strore[skinType];
                if (skinType == SkinType.Coat) {
                    skinVo.Skins.Add(skinType, 1081);
                }
                else if (skinType == SkinType.Headwear) {
                    skinVo.Skins.Add(skinType, 6131);
                }
                else if (pools.Count > 0) {
                    skinVo.Skins.Add(skinType, RandomUtils.GetRandomElm<int>(pools));
                }
                else {
                    skinVo.Skins.Add(skinType, 0);
                }
            }
            else {
                skinVo.Skins.Add(skinType, 0);
            }
        }

        if (RandomUtils.GetRandomHit(SkinColorSpecialRate)) {
            skinVo.SkinColor = GetSpecialSkinColor();
        }
        else {
            skinVo.SkinColor = GetCommonSkinColor();
        }

        return skinVo;
    }
    #endregion

    #region [Skin Color Affect]
    // 随机色定义
    const float SkinColorMinValue = 0.275f;
    // 命中随机色的概率
    const float SkinColorSpecialRate = 0.1f;

    /// <summary>
    /// The chance that GetCommonSkinColor takes its darker branch.
    /// </summary>
    const float SkinDarkColorRate = 0.4f;

    /// <summary>
    /// 获得特殊人种颜色
    /// </summary>
    /// <returns>The special skin color.</returns>
    private Color GetSpecialSkinColor() {
        // Each channel is drawn from 0 to 1. If even the brightest channel is below
        // SkinColorMinValue, one random channel is raised to it. For example, 0.1, 0.2 and 0.05
        // have a max of 0.2, so one of them becomes 0.275.
        var args = new List<float>();
        args.Add(RandomUtils.GetRandom(0f, 1f));
        args.Add(RandomUtils.GetRandom(0f, 1f));
        args.Add(RandomUtils.GetRandom(0f, 1f));

        if (GetMaxFromValues(args) < SkinColorMinValue) {
            var index = RandomUtils.GetRandom(0, args.Count - 1);
            args[index] = SkinColorMinValue;
        }

        return new Color(args[0], args[1], args[2]);
    }

    /// <summary>
    /// 获取亚洲人种颜色
    /// </summary>
    /// <returns>The color of the common skin.</returns>
    private Color GetCommonSkinColor() {
        // The darker branch scales one random value, with green at 0.9 of red and blue at 0.75.
        // For example, r = 0.8 gives 0.8, 0.72 and 0.6.
        if (RandomUtils.GetRandomHit (SkinDarkColorRate)) {
            var r = RandomUtils.GetRandom (SkinColorMinValue, 1f);
            var g = r * 0.9f;
            var b = r * 0.75f;
            return new Color (r, g, b);
        }

        // The lighter branch keeps red at 1 and draws green and blue from their own fixed ranges.
        var rr = 1f;
        var gg = RandomUtils.GetRandom(0.9f, 0.957f);
        var bb = RandomUtils.GetRandom(0.627f, 0.862f);
        return new Color(rr, gg, bb);
    }

    /// <summary>
    /// Returns the largest value in the list, or 0 when the list is empty.
    /// </summary>
    private float GetMaxFromValues(List<float> args) {
        var len = args.Count;
        if (len > 0) {
            var max = args[0];
            for (int i = len, j = 1; j < i; j++) {
                max = Mathf.Max(max, args[j]);
            }

            return max;
        }

        return 0f;
    }
    #endregion

    #region [Skin Random Store]
    /// <summary>
    /// Entries with Sex Norm go into both the Male and the Female pools. Other entries go into the
    /// pool for their sex, and that pool must be Male or Female or the indexer throws.
    /// </summary>
    private void InitSkinRandomStore() {
        if (m_SkinRandomStore == null) {
            m_SkinRandomStore = new Dictionary<SexType, Dictionary<SkinType, List<int>>>();
            m_SkinRandomStore.Add(SexType.Male, new Dictionary<SkinType, List<int>>());
            m_SkinRandomStore.Add(SexType.Female, new Dictionary<SkinType, List<int>>());

            var male = m_SkinRandomStore[SexType.Male];
            var female = m_SkinRandomStore[SexType.Female];

            var enu = SkinConfigLO.Dictionary.GetEnumerator();
            while (enu.MoveNext()) {
                if (enu.Current.Value.Sex == SexType.Norm) {
                    AddSkinToRandomStore(male, enu.Current.Value);
                    AddSkinToRandomStore(female, enu.Current.Value);
                }
                else {
                    AddSkinToRandomStore(m_SkinRandomStore[enu.Current.Value.Sex], enu.Current.Value);
                }
            }
            enu.Dispose();
        }
    }

    private void AddSkinToRandomStore (Dictionary<SkinType, List<int>> store, SkinConfigLO skinLo) {
        // Configs without IsExistInStore are never drawn at random. They can still be set
        // directly, as GetVisitorSkinVo does.
        if (!skinLo.IsExistInStore) return;
        if (!store.ContainsKey(skinLo.Type)) {
            store.Add(skinLo.Type, new List<int>());
        }
        store[skinLo.Type].Add(skinLo.id);
    }
    #endregion

    #region [CacheOp]
    public override void SaveCacheData() {
        // Saves only m_ModelVo. All the pools are rebuilt from config on load.
        Singleton<UserCacheMananger>.Instance.SaveCache(this.ModelName, null, m_ModelVo);
    }

    public override void ClearCacheData() {
        // Only the listener, the save data and the name pool are reset. The enum lists, stat
        // factors, time rates, skin, trait, part and bubble caches stay, and their null or count
        // guards let the next InitModelCacheData reuse them.
        this.RemoveEventListeners();
        m_ModelVo = null;
        m_RandomNameStore.Clear();
        base.ClearCacheData();
    }
    #endregion
    #endregion

    #region Getter
    public override string ModelName { get { return "RiskerModel"; } }

    /// <summary>
    /// 族人总数
    /// </summary>
    /// <value>The amount.</value>
    public int Amount {
        // Counts every villager in Store. ResidentAmount counts the resident id list, and the two
        // counts can differ.
        get {
            if (m_ModelVo != null) {
                return m_ModelVo.Store.Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// 在室族人总数
    /// </summary>
    /// <value>The resident amount.</value>
    public int ResidentAmount {
        get {
            if (m_ModelVo != null) {
                return m_ModelVo.ResidentList.Count;
            }
            return 0;
        }
    }

    /// <summary>
    /// Uses the same lookup as the cap check in AcceptImmigrant, and gives 0 when no config row
    /// matches.
    /// </summary>
    public int ResidentMax {
        get {
            var lo = Actor.ResidentLimitConfigLO.Get(Singleton<MapManager>.Instance.MapPartEnableAmount);
            if (lo == null) {
                return 0;
            }
            return lo.Limit;
        }
    }

    /// <summary>
    /// These getters return the live collections, so any change a caller makes changes the model's
    /// saved state.
    /// </summary>
    public Dictionary<long, RiskerVo> GetRiskerStore() {
        return m_ModelVo.Store;
    }

    public List<long> GetResidentList() {
        return m_ModelVo.ResidentList;
    }

    public List<RiskerVo> GetImmigrantList() {
        return m_ModelVo.ImmigrantList;
    }

    public RiskerModelVo Vo {
        get { return m_ModelVo; }
    }

    // 族人最大等级数
    public int ActorMaxLevel { get { return ActorLevelConfigLO.Dictionary.Count; } }

    public ActorProFactor ProFactor { get { return m_ProFactor; } }

    public List<SkinPartType> SkinPartEnums { get { return m_SkinPartEnums; } }

    public int RiskerBaseHappiness { get { return m_ProFactor.BaseHappiness; } }
    #endregion

    #region [UI.Res]
    /// <summary>
    /// The bubble prefab is instantiated only while the store is empty, so a re-init does not make
    /// a second copy.
    /// </summary>
    private void InitPopSpriteStore() {
        if (m_PopSpriteStore.Count <= 0) {
            var parent = Singleton<GameResMgr>.Instance.GetPrefab("ActorPopStore", PrefabSubFolderName.Actors);
            var go = UnityEngine.Object.Instantiate(parent) as GameObject;
            AddPopStore(go);
        }
    }

    private void AddPopStore (GameObject goStore) {
        if (goStore != null) {
            goStore.transform.SetParent (Singleton<GameResMgr>.Instance.CacheTransform);
            goStore.SetActive (false);

            var goSprits = goStore.transform.GetComponentsInChildren<SpriteRenderer> (true);
            if (goSprits != null && goSprits.Length > 0) {
                for (int i = 0; i < goSprits.Length; i++) {
                    var sp = goSprits[i];
                    // Dictionary.Add throws on a duplicate key, so each SpriteRenderer under the
                    // bubble prefab, inactive ones included, must have a unique name.
                    m_PopSpriteStore.Add (sp.name, sp);
                }
            }
        }
    }

    /// <summary>
    /// When the name is unknown, an error is logged and the result is null.
    /// </summary>
    public Sprite GetPopSprite (string str) {
        if (m_PopSpriteStore.ContainsKey (str)) {
            return m_PopSpriteStore[str].sprite;
        } else {
            Singleton<LogMgr>.Instance.LogError ("找不到指定资源:", str);
        }
        return null;
    }

    public Sprite GetFeelingPopSprite(string str) {
        // Feeling bubbles are looked up by the "Feeling_" prefix followed by the given name.
        return GetPopSprite ("Feeling_" + str);
    }
    #endregion
}
