/*
 * A friendly resident actor that adds several behaviours on top of ResidentActor. It shows mood
 * bubbles driven by buffs, and lets energy, health, satiation and recreation drift over time. It
 * keeps a list of assigned buildings and shares view ranges with rally points, and it works out
 * which weapon types it dislikes from its natures. It also handles its own fall-down and revival.
 * Init resolves the stored building ids into proxies before base.Init, sets up the chat and
 * thought pops, and subscribes to player buff changes. Recover undoes that subscription and
 * empties the per-instance state before base.Recover. m_AssignWorks holds proxies while
 * m_RiskerVo.AssignWorks holds their ids, and UpdateAssignWorkCache keeps the two in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class RiskerActor : ResidentActor
{
    /// <summary>
    /// The vo passed to Init, cast with "as", so it is null when Init receives some other ActorVo
    /// type.
    /// </summary>
    protected RiskerVo m_RiskerVo;
    /// <summary>
    /// Holds, for each need, the timestamp of the last time-pass change that was actually applied.
    /// GetLastTime creates entries lazily.
    /// </summary>
    protected Dictionary<ActorProType, float> m_LastTimeStore = new Dictionary<ActorProType, float>();
    /// <summary>
    /// Set to the current timestamp plus ThinkMinTime after each thought bubble or UpdateThinkCd
    /// call. Exposed read-only through ThinkTimeCd and reset to 0 by Recover.
    /// </summary>
    protected float m_ThinkTimeCd;
    /// <summary>
    /// Proxies for the buildings this actor is assigned to. AddAssignWork prevents duplicates.
    /// </summary>
    protected List<BuildProxy> m_AssignWorks = new List<BuildProxy>();
    /// <summary>
    /// Item minor types this actor dislikes, rebuilt from its natures by InitHateEquip.
    /// </summary>
    protected List<ItemMinorType> m_HateWeapons = new List<ItemMinorType>();
    /// <summary>
    /// Measured in TimerHeap timestamp units. It is added to Timestamp to form the thought
    /// cooldown.
    /// </summary>
    private const float ThinkMinTime = 5;

    public override void Init(ActorVo vo)
    {
        m_RiskerVo = vo as RiskerVo;
        // Assigned buildings are resolved before base.Init, so anything base.Init triggers already
        // sees the populated list.
        InitAssignWorkInfo();
        base.Init(vo);
        // Each pop is created from the pool only if none exists yet. The offset is applied on
        // every Init either way.
        if (m_ChatPop == null)
        {
            m_ChatPop = Singleton<PoolManager>.Instance.Impl<ActorChatPop>();
            m_ChatPop.Init(m_Root);
        }
        if (m_ChatPop != null)
        {
            m_ChatPop.Offset = new Vector3(-0.1f, 0.42f, -0.06f);
        }
        if (m_ThinkPop == null)
        {
            m_ThinkPop = Singleton<PoolManager>.Instance.Impl<ActorThinkingPop>();
            m_ThinkPop.Init(m_Root);
        }
        if (m_ThinkPop != null)
        {
            m_ThinkPop.Offset = new Vector3(0, 0.45f, -0.06f);
        }
        // Clearing the store makes the first time-pass tick after Init seed each need's start time
        // with that tick, so no elapsed time carries over.
        m_LastTimeStore.Clear();
        InitHateEquip();
        // Paired with the RemoveEventListener call in Recover.
        Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.AddEventListener(PlayerBuffModelEventType.ResidentSpeedAffect, PlayerBuffUpdateHandler);
    }

    /// <summary>
    /// Any change to resident speed buffs recomputes the final properties.
    /// </summary>
    private void PlayerBuffUpdateHandler(IEventListener<PlayerBuffModelEventType> target, object args)
    {
        RefreshFinalPro();
    }

    /// <summary>
    /// No bubble is shown while the actor is in battle or being rescued. After a bubble is shown,
    /// the thought cooldown restarts.
    /// </summary>
    public override void ThinkPop(ActorFeelingType type, float duration, float cd)
    {
        if (Singleton<BattleManager>.Instance.IsInBattle(Id))
        {
            return;
        }
        //救援状态不弹
        if (IsRescued)
        {
            return;
        }
        base.ThinkPop(type, duration, cd);
        // Example: at Timestamp 100 the cooldown becomes 105.
        m_ThinkTimeCd = Singleton<TimerHeap>.Instance.Timestamp + ThinkMinTime;
    }

    /// <summary>
    /// Collects the feeling of every buff whose config has a non-Null FeelingType, in dictionary
    /// order. Two buffs with the same feeling both add an entry. Returns null, not an empty list,
    /// when nothing qualifies.
    /// </summary>
    public List<ActorFeelingType> GetFeelings()
    {
        List<ActorFeelingType> feelings = null;
        if (m_BuffStore.Count > 0)
        {
            var enumerator = m_BuffStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.Lo.FeelingType != ActorFeelingType.Null)
                {
                    if (feelings == null)
                    {
                        feelings = new List<ActorFeelingType>();
                    }
                    feelings.Add(enumerator.Current.Value.Lo.FeelingType);
                }
            }
            enumerator.Dispose();
        }
        return feelings;
    }

    /// <summary>
    /// Returns the first feeling in list order that has no ThinkLogs entry or whose logged time is
    /// at or before now. Returns Null when the list is null or empty, when there is no thought pop,
    /// or when every feeling is still cooling down. Example: for [A, B] with logs A=110 and B=90 at
    /// now=100, the result is B.
    /// </summary>
    public ActorFeelingType GetValidFeeling(List<ActorFeelingType> feelings)
    {
        if (feelings == null || feelings.Count <= 0)
        {
            return ActorFeelingType.Null;
        }
        if (m_ThinkPop != null && feelings.Count > 0)
        {
            float now = Singleton<TimerHeap>.Instance.Timestamp;
            int i = 0;
            for (int size = feelings.Count; i < size; ++i)
            {
                ActorFeelingType type = feelings[i];
                if (!m_ThinkPop.ThinkLogs.ContainsKey(type) || m_ThinkPop.ThinkLogs[type] <= now)
                {
                    return type;
                }
            }
        }
        return ActorFeelingType.Null;
    }

    public ActorFeelingType GetValidFeeling()
    {
        return GetValidFeeling(GetFeelings());
    }

    /// <summary>
    /// Only the setter is overridden. Setting the value either way hides both the chat bubble and
    /// the thought bubble.
    /// </summary>
    public override bool IsRescued
    {
        set
        {
            base.IsRescued = value;
            if (m_ChatPop != null)
            {
                m_ChatPop.Hide();
            }
            if (m_ThinkPop != null)
            {
                m_ThinkPop.Hide();
            }
        }
    }

    public float ThinkTimeCd
    {
        get { return m_ThinkTimeCd; }
    }

    /// <summary>
    /// Restarts the cooldown without showing a bubble.
    /// </summary>
    public void UpdateThinkCd()
    {
        //心情思考CD也结算
        m_ThinkTimeCd = Singleton<TimerHeap>.Instance.Timestamp + ThinkMinTime;
    }

    /// <summary>
    /// In Idle, both ranges are spheres raised 0.2 at 0.4 times the configured range, and rally
    /// sharing is relinked. Example: AtkRange 2 gives a radius of 0.8. In BattleActor, the view
    /// range is dropped and the attack range becomes a box 1.5×AtkRange wide and 5 by 5 in its
    /// other dimensions (3 wide for AtkRange 2). FallDown and every other state clear both ranges.
    /// </summary>
    public override void UpdateRange()
    {
        switch (IdeaStateType)
        {
            case IdeaStateType.Idle:
                m_ViewRangeHandler.InitSphereCollider(this, RangeType.View, new Vector2(0, 0.2f), ProVo.ViewRange * 0.4f, MapType.RangeCareTags, ForceType.Enemy);
                m_ViewRangeHandler.AddEventListener(RangeEventType.Update, ViewRangeUpdateHandler);
                m_AttackRangeHandler.InitSphereCollider(this, RangeType.Attack, new Vector2(0, 0.2f), ProVo.AtkRange * 0.4f, MapType.RangeCareTags, ForceType.Enemy);
                m_AttackRangeHandler.AddEventListener(RangeEventType.Update, AttackRangeUpdateHandler);
                ResetRallyShareViewRangeHandler();
                break;
            case IdeaStateType.BattleActor:
                m_ViewRangeHandler.Clear(true);
                m_AttackRangeHandler.InitBoxCollider(this, RangeType.Attack, new Vector3(0, 0.2f, 0), new Vector3(ProVo.AtkRange * 1.5f, 5f, 5f), MapType.RangeCareTags, ForceType.Enemy);
                m_AttackRangeHandler.AddEventListener(RangeEventType.Update, AttackRangeUpdateHandler);
                break;
            case IdeaStateType.FallDown:
                m_ViewRangeHandler.Clear(true);
                m_AttackRangeHandler.Clear(true);
                break;
            default:
                m_ViewRangeHandler.Clear(true);
                m_AttackRangeHandler.Clear(true);
                break;
        }
    }

    public override bool isCareUnitRemove
    {
        get { return true; }
    }

    /// <summary>
    /// For each assigned Rally building, links the two view ranges in both directions: the
    /// building's range shares this actor and this actor's range shares the building. UpdateRange
    /// (Idle) and AddAssignWork call this again for the whole list.
    /// </summary>
    private void ResetRallyShareViewRangeHandler()
    {
        if (m_AssignWorks != null && m_AssignWorks.Count > 0)
        {
            for (int i = 0; i < m_AssignWorks.Count; ++i)
            {
                BuildProxy proxy = m_AssignWorks[i];
                if (proxy.Lo.Type.Equals(BuildType.Rally))
                {
                    proxy.ViewRangeHandler.AddShareRangeActor(this);
                    ViewRangeHandler.AddShareRangeActor(proxy);
                }
            }
        }
    }

    protected override void TimePassHandler()
    {
        base.TimePassHandler();
        // One timestamp is shared by all four needs, so they are measured against the same moment.
        float now = Singleton<TimerHeap>.Instance.Timestamp;
        CheckTimePassPro(ActorProType.Energy, now);
        CheckTimePassPro(ActorProType.Health, now);
        CheckTimePassPro(ActorProType.Satiation, now);
        CheckTimePassPro(ActorProType.Recreation, now);
    }

    /// <summary>
    /// The change is elapsed time since the last applied change multiplied by the per-need rate
    /// from RiskerModel. It is applied only once its magnitude reaches 1, and only then does the
    /// start time move, so small ticks accumulate. Example: a rate of 0.3 over 4 units gives 1.2,
    /// CeilToInt makes that +2, and the start time jumps to now. A rate of -0.5 over 3 gives -1.5,
    /// which becomes -1.
    /// </summary>
    private void CheckTimePassPro(ActorProType type, float now)
    {
        float add = (now - GetLastTime(type)) * Model<RiskerModel, RiskerModelEvent>.Instance.GetTimePassAffectPro(type);
        if (Mathf.Abs(add) >= 1)
        {
            FixLastTime(type, now);
            switch (type)
            {
                case ActorProType.Energy:
                    Energy += Mathf.CeilToInt(add);
                    break;
                case ActorProType.Health:
                    Health += Mathf.CeilToInt(add);
                    break;
                case ActorProType.Satiation:
                    Satiation += Mathf.CeilToInt(add);
                    break;
                case ActorProType.Recreation:
                    Recreation += Mathf.CeilToInt(add);
                    break;
            }
        }
    }

    /// <summary>
    /// The first lookup for a need stores the current timestamp, so that call reports zero elapsed
    /// time.
    /// </summary>
    private float GetLastTime(ActorProType type)
    {
        if (!m_LastTimeStore.ContainsKey(type))
        {
            m_LastTimeStore.Add(type, Singleton<TimerHeap>.Instance.Timestamp);
        }
        return m_LastTimeStore[type];
    }

    /// <summary>
    /// Records the time at which a change was applied.
    /// </summary>
    private void FixLastTime(ActorProType type, float value)
    {
        if (!m_LastTimeStore.ContainsKey(type))
        {
            m_LastTimeStore.Add(type, 0);
        }
        m_LastTimeStore[type] = value;
    }

    /// <summary>
    /// Handles two transitions. The first time Hp drops to 0 or below, the actor falls down. While
    /// it is down and Hp climbs back to HpMax, it revives. A partial heal leaves it down.
    /// </summary>
    protected override void UpdateDeadState()
    {
        if (m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
        {
            // A battle log line is written only when the actor belongs to a battle (BattleIndex >
            // 0).
            if (BattleIndex > 0)
            {
                string name = ColorUtils.SetTextColor(Name, "#FF9900");
                string log = LaMgr.GetLa("Behaviour_DieAndReturn");
                log = StringUtils.ReplaceStr(log, "%name%", name);
                Singleton<BattleManager>.Instance.AddBattleLog(BattleIndex, log);
            }
            m_Vo.IsDead = true;
            // Removes the actor from other units' ranges and disables its collider.
            Singleton<MapManager>.Instance.RemoveUnitFromOtherRange(this);
            m_ColliderHandler.Enabled = false;
            // If the actor died inside a building, it leaves the building, is made visible, and is
            // moved to the world position of the nearest valid road tile.
            if (m_Vo.EntryBuildId > 0)
            {
                BuildProxy buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Vo.EntryBuildId);
                if (buildProxy != null)
                {
                    buildProxy.Exit(Id);
                }
                EntryBuildId = 0;
                Visible = true;
                Vector2Int isoPosition = Singleton<MapManager>.Instance.GetNearValidRoadIsoPosition(Position, true);
                Vector3 position = Singleton<MapManager>.Instance.GetWorldPosition(isoPosition);
                Position = position;
            }
            IdeaStateType = IdeaStateType.FallDown;
            PlayAction(ActionType.ToFallDown, DeadActionCompleteHandler);
            // Asks for help with no duration limit and a cooldown of 10. ThinkPop still skips this
            // while the actor is in battle or being rescued.
            ThinkPop(ActorFeelingType.Help, -1, 10);
            Model<RiskerModel, RiskerModelEvent>.Instance.DispatchEvent(RiskerModelEvent.AnyFirendDie);
            Singleton<LogMgr>.Instance.Log("【" + m_Vo.Name + "】已经死亡。");
        }
        else if (m_Vo.IsDead && m_Vo.ProVo.Hp >= m_Vo.ProVo.HpMax)
        {
            m_Vo.IsDead = false;
            m_ColliderHandler.Enabled = true;
            Model<JobModel, BaseModelEvent>.Instance.RemoveFallDown(Id);
            if (EntryBuildId > 0)
            {
                BuildProxy buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(EntryBuildId);
                if (buildProxy != null)
                {
                    buildProxy.Exit(Id);
                }
                EntryBuildId = 0;
                IdeaStateType = IdeaStateType.Reset;
            }
            else
            {
                PlayAction(ActionType.Idle);
                IdeaStateType = IdeaStateType.Idle;
            }
        }
    }

    /// <summary>
    /// Runs when the fall animation finishes and acts only if the actor is still dead. It first
    /// leaves any battle. Then, if the actor has a Home and is no longer in battle, it registers as
    /// fallen with JobModel.
    /// </summary>
    protected override void DeadActionCompleteHandler(object[] args)
    {
        if (IsDead)
        {
            if (Singleton<BattleManager>.Instance.IsInBattle(Id))
            {
                Singleton<BattleManager>.Instance.ActorExitBattle(Id, true);
            }
            if (Home > 0 && !Singleton<BattleManager>.Instance.IsInBattle(Id))
            {
                Model<JobModel, BaseModelEvent>.Instance.AddFallDown(Id);
            }
        }
    }

    /// <summary>
    /// Nothing pops in battle. Inside a building the reward is only logged; elsewhere it pops at
    /// Position plus the reward offset.
    /// </summary>
    public override void PopReward(RewardPopArgs popArgs)
    {
        //战斗中不弹
        if (Singleton<BattleManager>.Instance.IsInBattle(Id))
        {
            return;
        }
        //工作中的居民不弹
        if (EntryBuildId > 0)
        {
            AddRewardLog(popArgs);
        }
        else
        {
            Singleton<RewardPopManager>.Instance.PlayPop(popArgs, Position + GetRewardPopOffset());
        }
    }

    public override ForceType ForceType
    {
        get { return ForceType.Friend; }
    }

    /// <summary>
    /// Ids whose building is not found are left out of the list, but stay in the vo until
    /// UpdateAssignWorkCache rewrites it. When the vo has no ids, the list is not touched here;
    /// Recover empties it.
    /// </summary>
    protected void InitAssignWorkInfo()
    {
        if (m_RiskerVo.AssignWorks.Count > 0)
        {
            m_AssignWorks.Clear();
            int i = 0;
            for (int size = m_RiskerVo.AssignWorks.Count; i < size; ++i)
            {
                BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_RiskerVo.AssignWorks[i]);
                if (proxy != null)
                {
                    m_AssignWorks.Add(proxy);
                }
            }
        }
    }

    /// <summary>
    /// Adding a building already in the list does nothing. Otherwise rally sharing is relinked for
    /// the whole list and the vo ids are rewritten.
    /// </summary>
    public override void AddAssignWork(BuildProxy proxy)
    {
        if (!m_AssignWorks.Contains(proxy))
        {
            m_AssignWorks.Add(proxy);
            ResetRallyShareViewRangeHandler();
            UpdateAssignWorkCache();
        }
    }

    /// <summary>
    /// The building-side link is undone only for Rally buildings. The actor-side share is removed
    /// for any building before the vo ids are rewritten.
    /// </summary>
    public override void RemoveAssignWork(BuildProxy proxy)
    {
        if (m_AssignWorks.Contains(proxy))
        {
            m_AssignWorks.Remove(proxy);
            if (proxy.Lo.Type == BuildType.Rally)
            {
                proxy.ViewRangeHandler.RemoveShareRangeActor(this);
            }
            m_ViewRangeHandler.RemoveShareRangeActor(proxy);
            UpdateAssignWorkCache();
        }
    }

    public override List<BuildProxy> AssignWorks
    {
        get { return m_AssignWorks; }
    }

    /// <summary>
    /// Rebuilds the vo's id list from the proxies in the same order. An empty proxy list leaves it
    /// empty.
    /// </summary>
    private void UpdateAssignWorkCache()
    {
        m_RiskerVo.AssignWorks.Clear();
        if (m_AssignWorks.Count > 0)
        {
            int i = 0;
            for (int size = m_AssignWorks.Count; i < size; ++i)
            {
                BuildProxy proxy = m_AssignWorks[i];
                m_RiskerVo.AssignWorks.Add(proxy.Id);
            }
        }
    }

    #region Pro

    /// <summary>
    /// Flat buff added to the base, times (1 + buff rate + player resident rate) × SpeedRate, with
    /// that ratio clamped to at least 0.1. Example: base 2 with a total rate of -0.5 and SpeedRate
    /// 1 gives 1. A total rate of -1.2 clamps to 0.1 and gives 0.2.
    /// </summary>
    public override float MoveSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.MoveSpeed);
            var ratio = Mathf.Clamp((1f + GetBuffFixRatePro(ActorProType.MoveSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentMoveSpeed)) * SpeedRate, 0.1f, int.MaxValue);
            return baseSpeed * ratio;
        }
    }

    /// <summary>
    /// The base is ProVo.MoveSpeed plus the flat WorkSpeed buff. Unlike MoveSpeed, the ratio here
    /// has no lower bound.
    /// </summary>
    public override float WorkSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.WorkSpeed);
            var ratio = 1f + GetBuffFixRatePro(ActorProType.WorkSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentWorkSpeed);
            return baseSpeed * ratio;
        }
    }

    /// <summary>
    /// Same shape as WorkSpeed, with ResearchSpeed buffs and the ResidentWorkSpeed player buff.
    /// </summary>
    public override float ResearchSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.ResearchSpeed);
            var ratio = 1f + GetBuffFixRatePro(ActorProType.ResearchSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentWorkSpeed);
            return baseSpeed * ratio;
        }
    }

    public override float ShoppingSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.ShoppingSpeed);
            var ratio = 1f + GetBuffFixRatePro(ActorProType.ShoppingSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentShoppingSpeed);
            return baseSpeed * ratio;
        }
    }

    /// <summary>
    /// Floors (base + flat buff) × ratio, with the ratio clamped to at least 0.1. Example: base 10
    /// with a rate of +0.25 gives 12.5, which floors to 12.
    /// </summary>
    public override int Atk
    {
        get
        {
            var baseAtk = ProVo.Atk + GetBuffFixPro(ActorProType.Atk);
            var ratio = Mathf.Clamp(1f + GetBuffFixRatePro(ActorProType.Atk) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentAtk), 0.1f, int.MaxValue);
            return Mathf.FloorToInt(baseAtk * ratio);
        }
    }

    /// <summary>
    /// Same as Atk, using Def buffs and the ResidentDef player buff.
    /// </summary>
    public override int Def
    {
        get
        {
            var baseDef = ProVo.Def + GetBuffFixPro(ActorProType.Def);
            var ratio = Mathf.Clamp(1f + GetBuffFixRatePro(ActorProType.Def) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.ResidentDef), 0.1f, int.MaxValue);
            return Mathf.FloorToInt(baseDef * ratio);
        }
    }

    #endregion

    #region NatureFlag

    /// <summary>
    /// Only the HateMelee, HateGun and HateBomb flags add a weapon type; other flags and null
    /// natures are skipped. Two natures with the same flag add the type twice.
    /// </summary>
    private void InitHateEquip()
    {
        m_HateWeapons.Clear();
        if (Natures != null && Natures.Count > 0)
        {
            int i = 0;
            for (int size = Natures.Count; i < size; ++i)
            {
                Actor.NatureConfigLO natureConfigLO = Natures[i];
                if (natureConfigLO != null && natureConfigLO.Flag != NatureFlagType.Null)
                {
                    switch (natureConfigLO.Flag)
                    {
                        case NatureFlagType.HateMelee:
                            m_HateWeapons.Add(ItemMinorType.MeleeWeapon);
                            break;
                        case NatureFlagType.HateGun:
                            m_HateWeapons.Add(ItemMinorType.GunWeapon);
                            break;
                        case NatureFlagType.HateBomb:
                            m_HateWeapons.Add(ItemMinorType.BombWeapon);
                            break;
                    }
                }
            }
        }
    }

    public bool IsHateEquip(Items.ItemConfigLO lo)
    {
        return m_HateWeapons.Contains(lo.MinorType);
    }

    #endregion

    /// <summary>
    /// The target id travels through PlayAction and reaches ThrowBottleTriggerHandler as args[0].
    /// </summary>
    public void ThrowBottle(long target)
    {
        PlayAction(ActionType.ThrowBottle, ThrowBottleTriggerHandler, target);
    }

    /// <summary>
    /// Nothing is fired if the target unit is gone or dead. The hand bomb is parented under the
    /// map's effect transform and starts at the skin's shoot point, or at Position if there is
    /// none. It is fired along the vector from Position to that start point, then activated.
    /// </summary>
    protected void ThrowBottleTriggerHandler(object[] args)
    {
        if (args != null)
        {
            long id = (long)args[0];
            IUnit to = Singleton<MapManager>.Instance.GetUnit(id);
            if (to != null && !to.IsDead)
            {
                BulletMono bullet = Singleton<BattleManager>.Instance.GetBulletMono(BulletType.HandBomb);
                bullet.transform.SetParent(Model<MapModel, MapModelEventType>.Instance.EffectTransform);
                bullet.transform.position = (m_Skin.ShootPointGo != null) ? m_Skin.ShootPointGo.transform.position : Position;
                bullet.Fire(this, to, bullet.transform.position - Position, false, 0, SkillEffectType.OnShootKill);
                bullet.gameObject.SetActive(true);
            }
        }
    }

    protected override bool BuffEnabled()
    {
        return true;
    }

    public RiskerVo RiskerVo
    {
        get { return m_RiskerVo; }
    }

    /// <summary>
    /// Unsubscribes from buff changes and resets all RiskerActor state before base.Recover.
    /// </summary>
    public override void Recover()
    {
        Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.RemoveEventListener(PlayerBuffModelEventType.ResidentSpeedAffect, PlayerBuffUpdateHandler);
        m_ThinkTimeCd = 0;
        m_LastTimeStore.Clear();
        m_AssignWorks.Clear();
        m_HateWeapons.Clear();
        base.Recover();
    }
}
