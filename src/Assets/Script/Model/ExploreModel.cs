/*
 * Runs exploration of locked map parts as battles and keeps their state across sessions, keyed by
 * map-part index. Starting an exploration charges gold for the chosen fighters and builds or
 * reuses an ExploreVo holding randomly placed enemy and box events plus a final boss. It then
 * starts a battle through BattleManager and attaches a pooled ExploringDesc. BattleCompleteHandler
 * routes the result either to ExploreComplete, which pays the pass reward, enables the part and
 * deletes the entry, or to AbandonExplore, which keeps the entry's events but clears its fighters
 * and battle config. Init restarts battles for stored entries that still hold a config, so
 * InitModelCacheData must run before it.
 */
using System.Collections.Generic;
using System.Linq;
using Actor;
using Common;
using DG.Tweening;
using Map;
using UnityEngine;

public class ExploreModel : Model<ExploreModel, ExploreModelEventType>
{
    public override string ModelName => "ExploreModel";
    private ExploreModelVo m_ModelVo;
    /// <summary>
    /// Pooled descriptors for each part index currently in battle. Every path that ends a battle
    /// returns its entry to the pool.
    /// </summary>
    private Dictionary<int, ExploringDesc> m_ExploringTextStore = new Dictionary<int, ExploringDesc>();
    
    private string m_AdvertisingRewardCondition;
    private float m_AdvertisingRewardFactor;

    public override void InitModelCacheData()
    {
        m_ModelVo = Singleton<UserCacheMananger>.Instance.GetCacheStore<ExploreModelVo>(ModelName);
        if (m_ModelVo == null)
        {
            m_ModelVo = new ExploreModelVo();
        }
        
        var settingLO = GameSettingLO.Get("User_ExploreAdvertisingRewardUnlock");
        m_AdvertisingRewardCondition = settingLO.Content;
        var rewardFactorLO = GameSettingLO.Get("User_ExploreAdvertisingRewardFactor");
        // Invariant culture makes the decimal separator in the setting independent of the device
        // locale. A malformed value makes float.Parse throw during init.
        m_AdvertisingRewardFactor = float.Parse(rewardFactorLO.Content, System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only entries with a ConfigVo are restarted; abandoned ones have it cleared and wait for a
    /// new start. These restarts pass no isInit flag, so no start log is added.
    /// </summary>
    public void Init()
    {
        foreach (var pair in m_ModelVo.DataStore)
        {
            if (pair.Value.ConfigVo != null)
            {
                CreateExploreBattle(pair.Value);
            }
        }
    }

    public ExploreVo GetExploreVo(MapPartVo partVo)
    {
        if (m_ModelVo.DataStore.ContainsKey(partVo.Index))
        {
            return m_ModelVo.DataStore[partVo.Index];
        }

        return null;
    }

    public ExploreVo GetExploreVo(int index)
    {
        if (m_ModelVo.DataStore.ContainsKey(index))
        {
            return m_ModelVo.DataStore[index];
        }

        return null;
    }

    /// <summary>
    /// The rule is keyed by the count of enabled map parts. When Get finds no rule for that count,
    /// the rule with the highest id is used, e.g. rules 1 to 5 with 7 parts enabled gives rule 5.
    /// </summary>
    public ExploreRuleLO GetExploreRuleLo()
    {
        var ruleLo = ExploreRuleLO.Get(MapManager.Instance.MapPartEnableAmount);
        if (ruleLo == null)
        {
            int maxId = 0;
            foreach (var pair in ExploreRuleLO.Dictionary)
            {
                maxId = Mathf.Max(maxId, pair.Key);
            }

            ruleLo = ExploreRuleLO.Get(maxId);
        }

        return ruleLo;
    }

    /// <summary>
    /// Checks run in this order: the part is still Locked, there is at least one fighter, the part
    /// is not already exploring, and there is enough gold. Each failure shows a popup and changes
    /// nothing.
    /// </summary>
    public void CreateExploreBattle(MapPartVo partVo, List<long> fighters)
    {
        if (partVo.Type != MapPartType.Locked)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_StartFail"));
            return;
        }

        if (fighters == null || fighters.Count <= 0)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_NoUnit"));
            return;
        }

        if (partVo.IsExploring)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_IsExploring"));
            return;
        }

        int exploreCost = BattleManager.Instance.GetBattleCost(fighters);
        if (WalletModel.Instance.Gold < exploreCost)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
            return;
        }

        // Gold is spent before the vo is built and is logged as a negative cost.
        WalletModel.Instance.Gold -= exploreCost;
        UserModel.Instance.AddOtherCostLog(-exploreCost);

        var vo = GetNewExploreVo(partVo, fighters);
        // A reused vo is already in the store, so only new ones are added.
        if (!m_ModelVo.DataStore.ContainsKey(vo.Id))
        {
            m_ModelVo.DataStore.Add(vo.Id, vo);
        }

        CreateExploreBattle(vo, true);

        string toastLog = LaMgr.GetLa("Explore_Pop_StartExplore");
        string fighterNameStr = ColorUtils.SetTextColor("[" + ActorProUtils.GetActorsName(fighters) + "]",
            QualityUtils.GetColor(QualityType.Green));
        toastLog = StringUtils.ReplaceStr(toastLog, "%name%", fighterNameStr);
        PopMgr.Instance.Show(toastLog);
    }

    /// <summary>
    /// Marks the part as exploring, refreshes it with its current type, and stores on the config
    /// the battle index that BattleManager returns. Dictionary.Add throws if the part already has a
    /// descriptor, so the previous battle on that part must have released it.
    /// </summary>
    private void CreateExploreBattle(ExploreVo vo, bool isInit = false)
    {
        var mapPartVo = MapModel.Instance.GetMapPart(vo.Id);
        mapPartVo.IsExploring = true;
        MapModel.Instance.RefreshPart(mapPartVo, mapPartVo.Type);
        
        vo.ConfigVo.Index = BattleManager.Instance.CreateBattle(vo.ConfigVo, BattleCompleteHandler, vo.Id);
        
        var explorTextLo = Singleton<PoolManager>.Instance.Impl<ExploringDesc>();
        explorTextLo.Init(vo);
        m_ExploringTextStore.Add(vo.Id, explorTextLo);
        DispatchEvent(ExploreModelEventType.Start);
        if (isInit)
        {
            string initLog = LaMgr.GetLa("Explore_Pop_GetOrder");
            string fighterNameStr = ColorUtils.SetTextColor(ActorProUtils.GetActorsName(vo.Fighters), "#FF9900");
            initLog = StringUtils.ReplaceStr(initLog, "%name%", fighterNameStr);
            BattleManager.Instance.AddBattleLog(vo.ConfigVo.Index, initLog);
        }
    }

    /// <summary>
    /// An existing entry, left by an abandoned run, keeps its events, position and rule. Only
    /// Killed is recomputed, and the fighters and battle config are replaced. Example: MaxEnemy 10
    /// with 4 enemies left across the events gives Killed 6.
    /// </summary>
    private ExploreVo GetNewExploreVo(MapPartVo partVo, List<long> fighters)
    {
        var ruleLo = GetExploreRuleLo();
        ExploreVo vo;
        if (m_ModelVo.DataStore.ContainsKey(partVo.Index))
        {
            vo = m_ModelVo.DataStore[partVo.Index];
            int remainEnemy = 0;
            for (int i = 0; i < vo.Events.Count; i++)
            {
                var eventVo = vo.Events[i];
                remainEnemy += eventVo.Enemies.Count;
            }

            vo.Killed = vo.MaxEnemy - remainEnemy;
        }
        else
        {
            vo = new ExploreVo();
            vo.Id = partVo.Index;
            // The entry position is the centre of the rectangle, found with integer division: x 10
            // and width 5 give 12.
            int vectorX = partVo.PartRect.x + partVo.PartRect.width / 2;
            int vectorY = partVo.PartRect.y + partVo.PartRect.height / 2;
            vo.IsoPosition = new Vector2Int(vectorX, vectorY);
            vo.RuleId = ruleLo.id;
            vo.Fighters = fighters.ToList();
            vo.Distance = ruleLo.Distance;
            vo.MapTileName = ruleLo.Map;
            vo.Killed = 0;
            
            var distanceList = new List<float>();
            // Splits the distance into EventAmount*3+2 equal steps and lists the step marks 0 to
            // other-2. Example: EventAmount 2 gives 8 steps and marks 0..6. Removing the first two
            // leaves 2..6, the last mark (6) becomes the boss distance, and 2..5 are thinned at
            // random to two marks. Removal keeps ascending order, so events take increasing
            // distances.
            int other = ruleLo.EventAmount * 3 + 2;
            float stage = ruleLo.Distance / other;
            while (distanceList.Count < other - 1)
            {
                distanceList.Add(distanceList.Count * stage);
            }

            distanceList.RemoveAt(0);
            distanceList.RemoveAt(0);
            float bossDis = distanceList[distanceList.Count - 1];
            distanceList.RemoveAt(distanceList.Count - 1);
            
            while (distanceList.Count > ruleLo.EventAmount)
            {
                int rIndex = RandomUtils.GetRandom(0, distanceList.Count - 1);
                distanceList.RemoveAt(rIndex);
            }
            
            vo.Events = new List<BattleEventVo>();
            // The fill list has EventAmount non-boss slots, which matches the number of marks
            // left. Each Box or Enemy event takes the next mark, and the Boss takes bossDis.
            var fillList = GetEventFillList(ruleLo);
            int fillListCount = fillList.Count;
            for (int i = 0; i < fillListCount; i++)
            {
                var type = fillList[i];
                var eventVo = new BattleEventVo();
                var enemyVoList = new List<EnemyVo>();
                float eventDis = 0;
                // A value of -1 marks an event without a box reward.
                int reward = -1;
                
                // Templates are drawn again for each event, so events in one run can look
                // different.
                int pId = RandomUtils.GetRandomElm(ruleLo.BoxTemplates);
                int mId = RandomUtils.GetRandomElm(ruleLo.EnemyTemplates);
                int bId = RandomUtils.GetRandomElm(ruleLo.BossTemplates);
                var mConfigLo = MonsterTemplateConfigLO.Get(pId);
                var mConfigLo2 = MonsterTemplateConfigLO.Get(mId);
                var mConfigLo3 = MonsterTemplateConfigLO.Get(bId);
                switch (type)
                {
                    case ExplorePointEventType.Box:
                        reward = ruleLo.BoxReward;
                        enemyVoList.AddRange(BattleManager.Instance.GetBoxList(1, mConfigLo.SkinPath,
                            mConfigLo.Name, mConfigLo.Natures));
                        eventDis = distanceList[0];
                        distanceList.RemoveAt(0);
                        break;
                    case ExplorePointEventType.Enemy:
                        enemyVoList.AddRange(BattleManager.Instance.GetEnemyList(ruleLo.EnemyAmount,
                            ruleLo.EnemyLevel, mConfigLo2.AtkRange,
                            mConfigLo2.SkinPath, mConfigLo2.Name, mConfigLo2.IsReverse, mConfigLo2.Natures));
                        eventDis = distanceList[0];
                        distanceList.RemoveAt(0);
                        break;
                    // A boss event holds a normal enemy group plus the boss group. The boss group
                    // uses the normal template's attack range with the boss template's skin, name,
                    // facing and natures.
                    case ExplorePointEventType.Boss:
                        enemyVoList.AddRange(BattleManager.Instance.GetEnemyList(ruleLo.EnemyAmount,
                            ruleLo.EnemyLevel, mConfigLo2.AtkRange,
                            mConfigLo2.SkinPath, mConfigLo2.Name, mConfigLo2.IsReverse, mConfigLo2.Natures));
                        enemyVoList.AddRange(BattleManager.Instance.GetBossList(ruleLo.BossAmount,
                            ruleLo.EnemyLevel, mConfigLo2.AtkRange,
                            mConfigLo3.SkinPath, mConfigLo3.Name, mConfigLo3.IsReverse, mConfigLo3.Natures));
                        eventDis = bossDis;
                        break;
                }

                eventVo.Distance = eventDis;
                eventVo.Enemies = enemyVoList;
                eventVo.BoxReward = reward;
                // MaxEnemy sums every enemy placed, boxes included, and is the base for Killed
                // when the run is restarted later.
                vo.MaxEnemy += enemyVoList.Count;
                vo.Events.Add(eventVo);
            }
        }

        // Fighter lists are copied with ToList, but Events is passed by reference, so the battle
        // config and the stored vo share one event list.
        vo.Fighters = fighters.ToList();
        var configVo = new BattleConfigVo();
        configVo.Distance = vo.Distance;
        configVo.Type = BattleType.Explore;
        configVo.Fighters = vo.Fighters.ToList();
        configVo.InBattleFighters = new Dictionary<long, float>();
        configVo.RallyFighters = new List<long>();
        configVo.Events = vo.Events;
        configVo.MaxEvent = vo.Events.Count;
        configVo.MaxEnemy = vo.MaxEnemy;
        configVo.Killed = vo.Killed;
        configVo.MapTileName = vo.MapTileName;
        configVo.EntryIsoPosition = vo.IsoPosition;
        configVo.Logs = new List<string>();
        vo.ConfigVo = configVo;
        return vo;
    }

    /// <summary>
    /// Builds EventAmount+1 slots, all Enemy with the last one Boss. Up to BoxAmount distinct
    /// random slots among the first EventAmount then become Box. Example: EventAmount 3 and
    /// BoxAmount 5 give three Box slots and one Boss, because the loop stops when the indices run
    /// out.
    /// </summary>
    private List<ExplorePointEventType> GetEventFillList(ExploreRuleLO ruleLo)
    {
        var fillList = new List<ExplorePointEventType>();
        int count = ruleLo.EventAmount + 1;
        for (int i = 0; i < count; i++)
        {
            fillList.Add(ExplorePointEventType.Enemy);
        }

        fillList[fillList.Count - 1] = ExplorePointEventType.Boss;

        if (ruleLo.BoxAmount > 0)
        {
            int boxCount = ruleLo.BoxAmount;
            var indexList = new List<int>();
            for (int i = 0; i < ruleLo.EventAmount; i++)
            {
                indexList.Add(i);
            }

            while (boxCount > 0 && indexList.Count > 0)
            {
                int rIndex = RandomUtils.GetRandom(0, indexList.Count - 1);
                fillList[indexList[rIndex]] = ExplorePointEventType.Box;
                indexList.RemoveAt(rIndex);
                boxCount--;
            }
        }

        return fillList;
    }

    /// <summary>
    /// Parses the first argument as the part id. Victory completes the exploration, army wiped out
    /// or battle finish abandons it, and any other result is ignored.
    /// </summary>
    private void BattleCompleteHandler(BattleResultType resultType, object[] args)
    {
        int partId = int.Parse(args[0].ToString());
        switch (resultType)
        {
            case BattleResultType.Victory:
                ExploreComplete(partId);
                break;
            case BattleResultType.ArmyDieOut:
            case BattleResultType.BattleFinish:
                AbandonExplore(partId);
                break;
        }
    }

    public void ExploreComplete(int id)
    {
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            var vo = m_ModelVo.DataStore[id];
            var ruleLo = ExploreRuleLO.Get(vo.RuleId);
            if (ruleLo != null && ruleLo.PassReward != null && ruleLo.PassReward.Count > 0)
            {
                var rewardList = RewardModel.Instance.GetRewardList(ruleLo.PassReward);
                // When the ad condition holds, the rewards, fighters and factor go to
                // BattleResultPanel instead of being written in here.
                bool canAddReward = ExpressionManager.Instance.CheckCondition(m_AdvertisingRewardCondition);
                if (canAddReward)
                {
                    UIManager.Instance.Open(typeof(BattleResultPanel),
                        new object[] { vo.Fighters, rewardList, m_AdvertisingRewardFactor, AdStageType.ExploreReward });
                }
                else
                {
                    rewardList.WriteIn(vo.Fighters);
                }
            }

            // The part is found through the tile at the stored centre position and is set to
            // Enabled.
            var tile = MapModel.Instance.GetTile(vo.IsoPosition.x, vo.IsoPosition.y);
            if (tile != null)
            {
                var partVo = tile.PartVo;
                partVo.IsExploring = false;
                MapModel.Instance.RefreshPart(partVo, MapPartType.Enabled);
                MapModel.Instance.DispatchEvent(MapModelEventType.MapPartChange);
            }

            // The entry is deleted, so a finished part cannot restart from saved events.
            m_ModelVo.DataStore.Remove(id);
            if (m_ExploringTextStore.ContainsKey(id))
            {
                Singleton<PoolManager>.Instance.Recover(m_ExploringTextStore[id]);
                m_ExploringTextStore.Remove(id);
            }

            DispatchEvent(ExploreModelEventType.Complete);

            NetRecordModel.Instance.RecordLevel();
        }
    }

    public float GetCurExploreDistance()
    {
        return GetExploreRuleLo().Distance;
    }

    /// <summary>
    /// Counts every stored entry, including abandoned ones whose ConfigVo is null.
    /// </summary>
    public bool HasAnyExploringTask()
    {
        return m_ModelVo.DataStore.Count > 0;
    }

    /// <summary>
    /// Keeps the entry so a new start reuses its events, and clearing ConfigVo keeps Init from
    /// restarting it. The part is refreshed with its current type rather than Enabled.
    /// </summary>
    public void AbandonExplore(int id)
    {
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            var vo = m_ModelVo.DataStore[id];
            vo.Fighters.Clear();
            vo.ConfigVo = null;
        }

        var partVo = MapModel.Instance.GetMapPart(id);
        if (partVo != null)
        {
            partVo.IsExploring = false;
            MapModel.Instance.RefreshPart(partVo, partVo.Type);
        }

        if (m_ExploringTextStore.ContainsKey(id))
        {
            Singleton<PoolManager>.Instance.Recover(m_ExploringTextStore[id]);
            m_ExploringTextStore.Remove(id);
        }
    }

    /// <summary>
    /// Unlike AbandonExplore, this drops the saved entry entirely, so a later start generates fresh
    /// events.
    /// </summary>
    public void RemoveExploreVo(int id)
    {
        if (m_ModelVo.DataStore.ContainsKey(id))
        {
            m_ModelVo.DataStore.Remove(id);
        }

        var partVo = MapModel.Instance.GetMapPart(id);
        if (partVo != null)
        {
            partVo.IsExploring = false;
            MapModel.Instance.RefreshPart(partVo, partVo.Type);
        }

        if (m_ExploringTextStore.ContainsKey(id))
        {
            Singleton<PoolManager>.Instance.Recover(m_ExploringTextStore[id]);
            m_ExploringTextStore.Remove(id);
        }
    }

    public override void SaveCacheData()
    {
        UserCacheMananger.Instance.SaveCache(ModelName, null, m_ModelVo);
    }

    /// <summary>
    /// Returns every pooled descriptor to the pool; the saved vo is left as it is.
    /// </summary>
    public override void ClearCacheData()
    {
        if (m_ExploringTextStore.Count > 0)
        {
            foreach (var pair in m_ExploringTextStore)
            {
                Singleton<PoolManager>.Instance.Recover(pair.Value);
            }

            m_ExploringTextStore.Clear();
        }

        base.ClearCacheData();
    }
}

public class ExploreModelVo
{
    /// <summary>
    /// Keyed by map-part index, which is also ExploreVo.Id.
    /// </summary>
    public Dictionary<int, ExploreVo> DataStore = new Dictionary<int, ExploreVo>();
}

public class ExploreVo : BaseVo
{
    public int Id;
    public Vector2Int IsoPosition;
    public int RuleId;
    public List<long> Fighters;
    public List<BattleEventVo> Events;
    /// <summary>
    /// Enemies defeated so far, derived as MaxEnemy minus the enemies left when a run is restarted.
    /// </summary>
    public int Killed;
    public int MaxEnemy;
    public float Distance;
    public string MapTileName;
    public BattleConfigVo ConfigVo;
}
