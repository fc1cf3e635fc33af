/*
 * Base class for a pooled map actor. It wraps an ActorVo record with a Unity root transform, a
 * skin, an hp display, a unit collider and two range triggers, and keeps caches built from that
 * record: package items, equipment slots, nature modifiers and active buffs. Init creates or
 * reuses those parts, then fills the caches from the VO. The mutators below write their changes
 * back into the VO's Packages, Equips and Buffs, then dispatch ActorProType events to listeners.
 * Subclasses supply the skin, equipment visuals, the final-property computation and death handling
 * through the abstract members; RefreshFinalPro is called after equipment, buff and level changes.
 * Recover returns the pooled parts and empties the caches so a later Init can reuse the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Listeners subscribe per ActorProType. Most setters and mutators here change the VO first and
/// then dispatch the matching ActorProType, sometimes followed by a broader UpdateBaseProEvent or
/// UpdateBattleProEvent.
/// </summary>
public abstract class BaseActor : EventListener<ActorProType>, IActor, IEventListener<ActorProType>, IUnit, IPoolInstance
{
    #region 表现
    /// <summary>
    /// 标识
    /// </summary>
    protected Transform m_Root;

    /// <summary>
    /// Holds reward pops collected while the actor is inside a building (EntryBuildId &gt; 0), with
    /// one merged entry per RewardPopType. AddRewardLog fills it; PopRewardLogs plays the entries
    /// and empties it.
    /// </summary>
    protected Dictionary<RewardPopType, RewardPopArgs> m_RewardLogs = new Dictionary<RewardPopType, RewardPopArgs>();

    /// <summary>
    /// 层
    /// </summary>
    protected int m_Layer = 10;

    #endregion

    #region 逻辑

    /// <summary>
    /// 数据
    /// </summary>
    protected ActorVo m_Vo;

    /// <summary>
    /// 是否可见
    /// </summary>
    protected bool m_Visible = true;
    
    /// <summary>
    /// 速度减弱系数
    /// </summary>
    protected float m_SpeedRate = 1f;

    /// <summary>
    /// 外观
    /// </summary>
    protected IActorSkin m_Skin;

    /// <summary>
    /// 血条
    /// </summary>
    protected ActorHpParser m_HpParser;

    /// <summary>
    /// 碰撞器
    /// </summary>
    protected UnitColliderHandler m_ColliderHandler;
    
    /// <summary>
    /// 视野
    /// </summary>
    protected RangeHandler m_ViewRangeHandler;
    /// <summary>
    /// 攻击范围
    /// </summary>
    protected RangeHandler m_AttackRangeHandler;

    /// <summary>
    /// 想法
    /// </summary>
    protected IdeaHandler m_IdeaHandler;

    #region Battle

    /// <summary>
    /// 对战单位集
    /// </summary>
    protected List<long> m_BattleRelations = new List<long>();

    /// <summary>
    /// 敌人对象
    /// </summary>
    protected List<long> m_BattleEnemyRelations = new List<long>();

    /// <summary>
    /// 好友
    /// </summary>
    protected List<long> m_BattleFriendRelations = new List<long>();

    /// <summary>
    /// 解救状态
    /// </summary>
    protected bool m_IsRescued = false;

    #endregion

    #region Task

    /// <summary>
    /// 工作等级
    /// </summary>
    float m_WorkProgress = 0;

    #endregion


    
    #endregion
    
    #region Parabola
    /// <summary>
    /// 抛物线动画
    /// </summary>
    protected ParabolaAnimation m_ParabolaAmt;

         
    #endregion

    #region Item

    /// <summary>
    /// 背包
    /// </summary>
    protected Dictionary<int, ItemVoData> m_Packages = new Dictionary<int, ItemVoData>();

    /// <summary>
    /// 装备
    /// </summary>
    protected ItemVoData[] m_Equips;


    /// <summary>
    /// 使用装备的固定属性集
    /// </summary>
    protected Dictionary<ActorProType, int> m_EquipFixProStore = new Dictionary<ActorProType, int>();


    #endregion

    #region 疾病

    /// <summary>
    /// 状态
    /// </summary>
    protected BuffHandler m_BuffHandler;

    #endregion

    #region Nature

    /// <summary>
    /// 个性固定属性
    /// </summary>
    protected Dictionary<ActorProType, float> m_NatureFixProStore = new Dictionary<ActorProType, float>();

    /// <summary>
    /// 个性固定奖励
    /// </summary>
    protected Dictionary<RewardType, float> m_NatureFixRewardStore = new Dictionary<RewardType, float>();

    /// <summary>
    /// Nature configs resolved from m_Vo.Natures by InitNatureFixProStore. Every resolved nature is
    /// appended, whatever its type, so HasNatureFlag can scan flags even for natures that add no
    /// modifiers. Recover clears it.
    /// </summary>
    protected List<Actor.NatureConfigLO> m_Natures = new List<Actor.NatureConfigLO>();

    #endregion

    #region Buff


    /// <summary>
    /// Buff存储
    /// </summary>
    protected Dictionary<long, BuffParser> m_BuffStore = new Dictionary<long, BuffParser>();

    /// <summary>
    /// Buff存储，关联BuffBaseLO的唯一id存储
    /// </summary>
    protected Dictionary<int, List<long>> m_BuffBaseIdStore = new Dictionary<int, List<long>>();

    /// <summary>
    /// Buff存储，关联BuffBaseLO的Tag存储
    /// </summary>
    protected Dictionary<string, List<long>> m_BuffTagStore = new Dictionary<string, List<long>>();

    /// <summary>
    /// Buff修正固定属性
    /// </summary>
    protected Dictionary<ActorProType, int> m_BuffFixProStore = new Dictionary<ActorProType, int>();

    /// <summary>
    /// Buff修正比率
    /// </summary>
    protected Dictionary<ActorProType, float> m_BuffFixProRateStore = new Dictionary<ActorProType, float>();


    #endregion
    
    /// <summary>
    /// Empty. All setup happens in Init, which reuses parts left over from a previous use of this
    /// pooled instance when they still exist.
    /// </summary>
    protected BaseActor() { }

    #region 抽象接口

    /// <summary>
    /// 更新装备外观
    /// </summary>
    protected abstract void UpdateEquipSkin();

    /// <summary>
    /// 获取外观
    /// </summary>
    protected abstract IActorSkin GetActorSkin();

    /// <summary>
    /// 刷新最终属性
    /// </summary>
    protected abstract void RefreshFinalPro();

    /// <summary>
    /// 更新死亡状态
    /// </summary>
    protected abstract void UpdateDeadState();

    public abstract bool isCareUnitRemove { get; }

    #endregion

    #region 生命流程

    /// <summary>
    /// Reads through m_Vo. Recover sets m_Vo to null, so this and the other VO-backed members work
    /// only between Init and the next Recover.
    /// </summary>
    public long Id
    {
        get { return m_Vo.Id; }
    }

    /// <summary>
    /// The root GameObject that Init creates once; it is reparented and deactivated by Recover
    /// rather than destroyed.
    /// </summary>
    public GameObject DisplayObject
    {
        get { return m_Root.gameObject; }
    }
        
    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init(ActorVo vo)
    {
        // m_Vo is nulled in Recover, so it is a reference. Later writes (packages, equips, buffs,
        // SavePosition, levels) therefore change the record passed in here.
        m_Vo = vo;

        // The root is created only on first use. Recover keeps it, so a reused actor keeps the
        // same GameObject and its child range objects.
        if (m_Root == null)
        {
            m_Root = new GameObject().transform;
        }
        // Places the bare root before any collider exists. The later Position assignment repeats
        // this through the collider once it has been added.
        m_Root.transform.position = vo.Position;
        m_Root.transform.localEulerAngles = Vector3.zero;
        
        
        // The skin must exist before the three self-assignments below, because the Direction and
        // Scale getters and setters dereference m_Skin.
        m_Skin = GetActorSkin();
        // These self-assignments push current values back through the setters. Visible re-applies
        // m_Visible to the new skin, the hp parser and the collider; Scale re-applies the skin's
        // scale and then its direction.
        Visible = Visible;
        Scale = Scale;
        Direction = Direction;

        
        // Adds a unit collider on the root every Init, tagged MapActor, keyed by the actor id,
        // with both size arguments 0.2. From here on, Position reads and writes go through this
        // handler.
        m_ColliderHandler = MapUtils.AddUnitCollider(m_Root.gameObject, m_Vo.Id, TagType.MapActor, 0.2f, 0.2f);
        

        // Goes through the Position setter, which now routes to the collider and logs a warning
        // when vo.Position is the zero vector.
        Position = vo.Position;
        // Both range triggers are child objects of the root, created once and left disabled here.
        // UpdateRange, called from FreeActor and after weapon changes, gives them their sphere
        // colliders.
        if (m_ViewRangeHandler == null)
        {
            var rangeRoot = new GameObject();
            rangeRoot.name = "ViewRange";
            m_ViewRangeHandler = rangeRoot.AddComponent<RangeHandler>();
            rangeRoot.transform.SetParent(m_Root);
            rangeRoot.transform.localPosition = Vector3.zero;
            m_ViewRangeHandler.Enabled = false;
        }
        if (m_AttackRangeHandler == null)
        {
            var rangeRoot = new GameObject();
            rangeRoot.name = "AttackRange";
            m_AttackRangeHandler = rangeRoot.AddComponent<RangeHandler>();
            rangeRoot.transform.SetParent(m_Root);
            rangeRoot.transform.localPosition = Vector3.zero;
            m_AttackRangeHandler.Enabled = false;
        }
        // The hp parser comes from the pool. Recover returns it and nulls the field, so each Init
        // after a Recover takes a new one.
        if (m_HpParser == null)
        {
            m_HpParser = Singleton<PoolManager>.Instance.Impl<ActorHpParser>();
        }

        // BuffEnabled returns false in this class, so a BuffHandler exists only for subclasses
        // that override it. The buff store and its modifiers below work whether or not a
        // BuffHandler exists.
        if (BuffEnabled())
        {
            if(m_BuffHandler == null)
            {
                m_BuffHandler = Singleton<PoolManager>.Instance.Impl<BuffHandler>();
            }
            m_BuffHandler.Init(this);
        }

        // Natures first, then packages and equipment; InitEquips also rebuilds the equipment store
        // and the skin. Buffs come last. InitBuffs passes false to AddBuff, so no RefreshFinalPro
        // or BuffUpdate event fires per buff during Init.
        InitNatureFixProStore();
        InitPackages();
        InitEquips();
        UpdateEquipFixProStore();
        InitBuffs();

        // The idea handler is created once, then cleared and bound to this actor again on every
        // Init.
        if (m_IdeaHandler == null)
        {
            m_IdeaHandler = new IdeaHandler();
        }
        m_IdeaHandler.Clear();
        m_IdeaHandler.Init(this);
        
    }

    #region 生命流程-功能块初始化

    /// <summary>
    /// 初始化背包
    /// </summary>
    protected virtual void InitPackages()
    {
        // Rebuilds the package cache from m_Vo.Packages, wrapping each ItemVo in a new ItemVoData
        // under the same int key. The early return below leaves the cache empty for an empty VO
        // package.
        m_Packages.Clear();
        if (m_Vo.Packages.Count <= 0)
        {
            return;
        }
        m_Packages.Clear();
        Dictionary<int, ItemVo>.Enumerator enumerator = m_Vo.Packages.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var data = new ItemVoData();
            data.Vo = enumerator.Current.Value;
            m_Packages.Add(enumerator.Current.Key, data);
        }
        enumerator.Dispose();
    }

    /// <summary>
    /// 从包里获取物品
    /// </summary>
    public ItemVoData GetItemFromPackage(int id)
    {
        // Returns null when the id has no stack in the package.
        if(m_Packages.ContainsKey(id))
        {
            return m_Packages[id];
        }
        return null;
    }

    /// <summary>
    /// 获取包里物品总数
    /// </summary>
    public int PackageItemAmount
    {
        get { return m_Packages.Count; }
    }

    /// <summary>
    /// True only when a stack exists and holds at least the requested amount. With a stack of 5,
    /// asking 5 gives true and asking 6 gives false. An absent id gives false even for amount 0.
    /// </summary>
    public bool HasItem(int id,int amount)
    {
        if(m_Packages.ContainsKey(id) && m_Packages[id].Vo.Amount >= amount)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// 添加物件到包裹
    /// </summary>
    public void AddItemToPackage(ItemVoData voData)
    {
        // If the id already has a stack, the incoming amount is added to the stored ItemVo and the
        // incoming object is not kept. A new id stores a Clone of the incoming ItemVo under
        // uvo.Id, not the caller's object.
        if(m_Packages.ContainsKey(voData.Id))
        {
            m_Packages[voData.Id].Vo.Amount += voData.Vo.Amount;
        }else
        {
            ItemVo vo = voData.Vo.Clone<ItemVo>();
            ItemVoData uvo = new ItemVoData();
            uvo.Vo = vo;
            m_Packages.Add(uvo.Id, uvo);
        }

        // Always true right after an add, so any non-empty package sets the move multiplier to
        // 0.6. With ProVo.MoveSpeed 5, MoveSpeed becomes 3.
        if(m_Packages.Count > 0)
        {
            SpeedRate = 0.6f;
        }
        // The VO is synced before the event, so PackageAmount listeners reading m_Vo.Packages see
        // the new contents.
        UpdatePackagesCache();
        DispatchEvent(ActorProType.PackageAmount);
    }

    /// <summary>
    /// 从包裹中移除物品
    /// </summary>
    public void RemoveItemFromPackage(int id, int amount)
    {
        // An absent id is a no-op with no event. A stack is dropped once its amount reaches zero
        // or below: 3 minus 5 gives -2, and the key is removed. Removing the last stack restores
        // SpeedRate to 1.
        if (m_Packages.ContainsKey(id))
        {
            ItemVoData item = m_Packages[id];
            item.Vo.Amount -= amount;
            if (item.Vo.Amount <= 0)
            {
                m_Packages.Remove(id);
            }

            if (m_Packages.Count <= 0)
            {
                SpeedRate = 1f;
            }
            UpdatePackagesCache();
            DispatchEvent(ActorProType.PackageAmount);
        }
    }

    /// <summary>
    /// 获取包裹中的物品集合
    /// </summary>
    public Dictionary<int, ItemVoData> GetPackages()
    {
        // Returns the live dictionary. Changes made through it skip UpdatePackagesCache, the
        // SpeedRate rules and the PackageAmount event.
        return m_Packages;
    }

    /// <summary>
    /// 清空包裹
    /// </summary>
    public void ClearPackage()
    {
        // Syncs and dispatches only when something was removed. SpeedRate is reset to 1 in every
        // case, including an already empty package.
        if(m_Packages.Count > 0)
        {
            m_Packages.Clear();
            UpdatePackagesCache();
            DispatchEvent(ActorProType.PackageAmount);
        }
        if(m_Packages.Count <= 0)
        {
            SpeedRate = 1f;
        }
    }

    /// <summary>
    /// 更新包裹缓存
    /// </summary>
    protected void UpdatePackagesCache()
    {
        // Replaces m_Vo.Packages entirely: it clears the VO dictionary, then re-adds every cached
        // key with its ItemVo, so the VO keys always match the cache keys after a call.
        m_Vo.Packages.Clear();
        if (m_Packages.Count > 0)
        {
            Dictionary<int, ItemVoData>.Enumerator enumerator = m_Packages.GetEnumerator();
            while (enumerator.MoveNext())
            {
                m_Vo.Packages.Add(enumerator.Current.Key, enumerator.Current.Value.Vo);
            }
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// 初始化装备
    /// </summary>
    protected void InitEquips()
    {
        // A null VO equipment array returns early and leaves m_Equips, its fix store and the skin
        // as they were.
        if (m_Vo.Equips == null)
        {
            return;
        }

        // Slots are indexed by (int)ItemType, and a null slot means nothing is equipped. The array
        // is reused when the length matches. Array.Clear wipes entries left from a previous use
        // before the VO entries are wrapped again.
        if (m_Equips == null || m_Equips.Length != m_Vo.Equips.Length)
        {
            m_Equips = new ItemVoData[m_Vo.Equips.Length];
        }
        Array.Clear(m_Equips, 0, m_Equips.Length);
        int len = m_Vo.Equips.Length;
        for (int i = 0; i < len; i++)
        {
            if (m_Vo.Equips[i] != null)
            {
                ItemVo vo = m_Vo.Equips[i];
                ItemVoData data = new ItemVoData();
                data.Vo = vo;
                m_Equips[i] = data;
            }
        }

        // Rebuilds the summed equipment properties and the equipment visuals from the slots just
        // filled.
        UpdateEquipFixProStore();
        UpdateEquipSkin();
    }

    /// <summary>
    /// 更新装备固定属性集
    /// </summary>
    protected virtual void UpdateEquipFixProStore()
    {
        // A null slot array returns before clearing. Otherwise the store is rebuilt by summing
        // every equipped item's Lo.Pro per type. A weapon {Atk:5} plus armour {Atk:2, Def:3} gives
        // {Atk:7, Def:3}.
        if (m_Equips == null)
        {
            return;
        }
        m_EquipFixProStore.Clear();
        int len = m_Equips.Length;
        if (len > 0)
        {
            for (int i = 0; i < len; i++)
            {
                ItemVoData item = m_Equips[i];
                if (item != null && item.Lo.Pro != null && item.Lo.Pro.Count > 0)
                {
                    //把所有的装备固定属性缓存起来
                    Dictionary<ActorProType, int>.Enumerator enumerator = item.Lo.Pro.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (!m_EquipFixProStore.ContainsKey(enumerator.Current.Key))
                        {
                            m_EquipFixProStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                        }
                        else
                        {
                            m_EquipFixProStore[enumerator.Current.Key] += enumerator.Current.Value;
                        }
                    }
                    enumerator.Dispose();
                }
            }
        }
    }

    /// <summary>
    /// 获取正在使用的装备
    /// </summary>
    public ItemVoData GetUsingEquip(ItemType type)
    {

        // The slot index is the enum value. A value at or beyond the array length returns null, as
        // does an empty slot.
        int index = (int)type;
        if (index >= m_Equips.Length)
        {
            return null;
        }
        return m_Equips[index];
    }

    /// <summary>
    /// 销毁当前使用的装备
    /// </summary>
    public void DestroyUsingEquip(ItemType type)
    {
        // Empties the slot, then runs the same chain as EquipItem. The VO is synced and the fix
        // store rebuilt before RefreshFinalPro. Ranges are rebuilt only for the weapon slot,
        // because UpdateRange reads ProVo.AtkRange and ProVo.ViewRange.
        m_Equips[(int)type] = null;

        UpdateEquipsCache();
        UpdateEquipFixProStore();

        RefreshFinalPro();

        UpdateEquipSkin();

        //这里要更新攻击范围
        if (type == ItemType.Weapon)
        {
            UpdateRange();
        }

        DispatchEvent(ActorProType.UpdateEquipEvent);
        DispatchEvent(ActorProType.UpdateBattleProEvent);

    }


    /// <summary>
    /// 获取使用的装备提供的固确属性
    /// </summary>
    public int GetUsingEquipFixPro(ActorProType type)
    {
        // Returns 0 for any property type that no equipped item provides.
        if (m_EquipFixProStore.ContainsKey(type))
        {
            return m_EquipFixProStore[type];
        }
        return 0;
    }

    /// <summary>
    /// 装备物品
    /// </summary>
    public void EquipItem(ItemVoData item)
    {
        // Equips a Clone with Amount forced to 1, so equipping from a stack of 5 puts one copy in
        // the slot. The package stack is not decremented here, and the previous occupant of slot
        // (int)item.Lo.Type is simply overwritten.
        ItemVo newVo = item.Vo.Clone<ItemVo>();
        newVo.Amount = 1;
        var newData = new ItemVoData();
        newData.Vo = newVo;
        m_Equips[(int)item.Lo.Type] = newData;


        UpdateEquipsCache();
        UpdateEquipFixProStore();


        RefreshFinalPro();

        UpdateEquipSkin();

        // Only a weapon change rebuilds the range triggers, after RefreshFinalPro has updated the
        // properties that UpdateRange reads.
        if (item.Lo.Type == ItemType.Weapon)
        {
            UpdateRange();
        }

        DispatchEvent(ActorProType.UpdateEquipEvent);
        DispatchEvent(ActorProType.UpdateBattleProEvent);
    }

    /// <summary>
    /// 同步装备内容到VO
    /// </summary>
    private void UpdateEquipsCache()
    {
        // Mirrors every slot into m_Vo.Equips, writing null for empty slots. The index range comes
        // from m_Equips, which InitEquips sizes from m_Vo.Equips, so the two arrays have the same
        // length.
        int len = m_Equips.Length;
        for (int i = 0; i < len; i++)
        {
            ItemVoData itemVo = m_Equips[i];
            if (itemVo != null)
            {
                m_Vo.Equips[i] = itemVo.Vo;
            }
            else
            {
                m_Vo.Equips[i] = null;
            }
        }
    }

    /// <summary>
    /// 初始化个性固定属性
    /// </summary>
    protected void InitNatureFixProStore()
    {
        // Only the FixPro store is cleared here. Each nature id is resolved through
        // NatureConfigLO.Get, appended to m_Natures and, by its Type, summed into the FixPro or
        // FixReward store. Two natures that each give a type +0.1 leave 0.2 for it.
        m_NatureFixProStore.Clear();

        if (m_Vo.Natures == null)
        {
            return;
        }
        var count = m_Vo.Natures.Count;
        if (count <= 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            Actor.NatureConfigLO lo = Actor.NatureConfigLO.Get(m_Vo.Natures[i]);

            m_Natures.Add(lo);

            switch (lo.Type)
            {
                case NatureFixType.FixPro:
                    if (lo.FixPro == null || lo.FixPro.Count <= 0)
                    {
                        // This continue belongs to the for loop, so a FixPro nature with no
                        // entries moves on to the next nature. It has already been appended to
                        // m_Natures.
                        continue;
                    }
                    Dictionary<ActorProType, float>.Enumerator enumerator = lo.FixPro.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (!m_NatureFixProStore.ContainsKey(enumerator.Current.Key))
                        {
                            m_NatureFixProStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                        }
                        else
                        {
                            m_NatureFixProStore[enumerator.Current.Key] += enumerator.Current.Value;
                        }
                    }
                    enumerator.Dispose();
                    break;
                // Reward modifiers go to a separate store read by GetNatureFixRewardRate. Nature
                // types not listed in this switch only add their config to m_Natures.
                case NatureFixType.FixReward:
                    if (lo.FixReward != null && lo.FixReward.Count > 0)
                    {
                        Dictionary<RewardType, float>.Enumerator enumerator2 = lo.FixReward.GetEnumerator();
                        while (enumerator2.MoveNext())
                        {
                            if (!m_NatureFixRewardStore.ContainsKey(enumerator2.Current.Key))
                            {
                                m_NatureFixRewardStore.Add(enumerator2.Current.Key, enumerator2.Current.Value);
                            }
                            else
                            {
                                m_NatureFixRewardStore[enumerator2.Current.Key] += enumerator2.Current.Value;
                            }
                        }
                        enumerator2.Dispose();
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// 获取个性集
    /// </summary>
    public List<Actor.NatureConfigLO> Natures
    {
        get { return m_Natures; }
    }

    /// <summary>
    /// 获取个性标记
    /// </summary>
    public bool HasNatureFlag(NatureFlagType type)
    {
        // Linear scan that returns true on the first nature whose Flag matches.
        if (m_Natures.Count > 0)
        {
            for (int i = 0; i < m_Natures.Count; i++)
            {
                if (m_Natures[i].Flag == type)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 获取个性修正属性
    /// </summary>
    public float GetNatureFixProRate(ActorProType type)
    {
        // Returns the summed float for the type, or 0 when no nature touches it.
        if (m_NatureFixProStore.ContainsKey(type))
        {
            return m_NatureFixProStore[type];
        }
        return 0;
    }

    /// <summary>
    /// 获取个性修正奖励
    /// </summary>
    public float GetNatureFixRewardRate(RewardType type)
    {
        // Returns the summed reward modifier, or 0 when no FixReward nature lists the type.
        if (m_NatureFixRewardStore.ContainsKey(type))
        {
            return m_NatureFixRewardStore[type];
        }
        return 0;
    }

    /// <summary>
    /// 初始化Buffs
    /// </summary>
    protected void InitBuffs()
    {
        // Walks the VO list from the end so that RemoveAt(i) never shifts an entry not yet
        // visited. Buffs whose config Time is 0 or less are dropped from the saved list. The
        // others are re-added with isRefreshPro false.
        if (m_Vo.Buffs.Count > 0)
        {
            for (int i = m_Vo.Buffs.Count - 1; i >= 0; i--)
            {
                if (Actor.BuffConfigLO.Get(m_Vo.Buffs[i].BaseId).Time > 0)
                {
                    AddBuff(m_Vo.Buffs[i],false);
                }
                else
                {
                    m_Vo.Buffs.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// 当前是否拥有某个Buff标签
    /// </summary>
    public bool HasBuffTag(string tag)
    {
        // Removing a buff leaves its tag key with a possibly empty list, so the count check is
        // what decides presence.
        return m_BuffTagStore.ContainsKey(tag) && m_BuffTagStore[tag].Count > 0;
    }
    /// <summary>
    /// 当前是否拥有某个BaseId的Buff
    /// </summary>
    public bool HasBuffBaseId(int baseId)
    {
        // Same empty-list rule as HasBuffTag, applied to the BaseId index.
        return m_BuffBaseIdStore.ContainsKey(baseId) && m_BuffBaseIdStore[baseId].Count > 0;
    }


    /// <summary>
    /// Counts active buff instances sharing a BaseId, which is the stack count. It returns 0 for a
    /// BaseId never added and for one whose stacks were all removed.
    /// </summary>
    public int GetBuffOverly(int baseId)
    {
        if (m_BuffBaseIdStore.ContainsKey(baseId))
        {
            return m_BuffBaseIdStore[baseId].Count;
        }
        return 0;
    }

    /// <summary>
    /// 添加Buff
    /// </summary>
    public void AddBuff(BuffVo vo,bool isRefreshPro = true)
    {
        // A buff id already in the store is ignored, which keeps InitBuffs and repeated adds from
        // double-counting modifiers.
        if (m_BuffStore.ContainsKey(vo.Id))
        {
            return;
        }

        var parser = Singleton<PoolManager>.Instance.Impl<BuffParser>();
        // Subscribes to the parser's Complete event so a finished buff removes itself through
        // BuffCompleteHandler.
        parser.AddEventListener(BuffUpdateType.Complete, BuffCompleteHandler);
        parser.Init(vo);

        //添加增益内容
        AddProFix(parser);

        // The modifiers are summed before registration. The buff is saved to m_Vo.Buffs only when
        // its config Time is above 0, so buffs without a positive Time live only at runtime. This
        // matches InitBuffs dropping them from the saved list.
        m_BuffStore.Add(parser.Id, parser);
        if (!m_Vo.Buffs.Contains(parser.Vo))
        {
            if (parser.Lo.Time > 0)
            {
                m_Vo.Buffs.Add(parser.Vo);
            }
        }
        AddBuffQuoteToTagStore(parser);
        AddBuffQuoteToBaseIdStore(parser);

        // With false, the final properties and BuffUpdate listeners stay stale until the caller
        // triggers a refresh; Init relies on this.
        if (isRefreshPro)
        {
            RefreshFinalPro();
            DispatchEvent(ActorProType.BuffUpdate, parser.BaseId);
        }

    }

    /// <summary>
    /// 添加Buff至标签引用集
    /// </summary>
    private void AddBuffQuoteToTagStore(BuffParser parser)
    {
        // Indexes buff ids by tag, creating the list the first time a tag appears. The same id can
        // be listed under one tag and one BaseId at once.
        if (!m_BuffTagStore.ContainsKey(parser.Tag))
        {
            m_BuffTagStore.Add(parser.Tag, new List<long>());
        }
        m_BuffTagStore[parser.Tag].Add(parser.Id);
    }

    /// <summary>
    /// 从标签引用集里面移除Buff引用
    /// </summary>
    private void RemoveBuffQuoteFromTagStore(BuffParser parser)
    {
        // Removes only this parser's id. The possibly empty list stays under its key.
        if (m_BuffTagStore.ContainsKey(parser.Tag))
        {
            var list = m_BuffTagStore[parser.Tag];
            if (list.Count > 0 && list.Contains(parser.Id))
            {
                list.Remove(parser.Id);
            }
        }
    }

    /// <summary>
    /// 添加Buff引用从BaseId引用集
    /// </summary>
    private void AddBuffQuoteToBaseIdStore(BuffParser parser)
    {
        // Indexes buff ids by BaseId; the list length is the stack count returned by
        // GetBuffOverly.
        if (!m_BuffBaseIdStore.ContainsKey(parser.BaseId))
        {
            m_BuffBaseIdStore.Add(parser.BaseId, new List<long>());
        }
        m_BuffBaseIdStore[parser.BaseId].Add(parser.Id);
    }

    /// <summary>
    /// 从BaseId引用集里面移除Buff引用
    /// </summary>
    private void RemoveBuffQuoteFromBaseIdStore(BuffParser parser)
    {
        // Removes this parser's id but leaves the BaseId key in place, even when its list becomes
        // empty.
        if (m_BuffBaseIdStore.ContainsKey(parser.BaseId))
        {
            var list = m_BuffBaseIdStore[parser.BaseId];
            if (list.Count > 0 && list.Contains(parser.Id))
            {
                list.Remove(parser.Id);
            }
        }
    }

    /// <summary>
    /// 添加增益效果
    /// </summary>
    private void AddProFix(BuffParser parser)
    {
        // Both stores are additive per type, not multiplied. Two buffs each giving Atk +3 leave 6.
        // Rates 0.1 and 0.2 on the same type leave 0.3.
        if (parser.Lo.ProFix.Count > 0)
        {
            //添加固定属性增益
            Dictionary<ActorProType, int>.Enumerator enumerator = parser.Lo.ProFix.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!m_BuffFixProStore.ContainsKey(enumerator.Current.Key))
                {
                    m_BuffFixProStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
                else
                {
                    m_BuffFixProStore[enumerator.Current.Key] += enumerator.Current.Value;
                }
            }
            enumerator.Dispose();
        }
        if (parser.Lo.ProFixRate.Count > 0)
        {
            //添加正则属性增益
            Dictionary<ActorProType, float>.Enumerator enumerator = parser.Lo.ProFixRate.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!m_BuffFixProRateStore.ContainsKey(enumerator.Current.Key))
                {
                    m_BuffFixProRateStore.Add(enumerator.Current.Key, enumerator.Current.Value);
                }
                else
                {
                    m_BuffFixProRateStore[enumerator.Current.Key] += enumerator.Current.Value;
                }

            }
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// 移除增益效果
    /// </summary>
    private void RemoveProFix(BuffParser parser)
    {
        // Subtracts exactly what AddProFix added for this parser. Entries stay in the store at
        // their new value and are not removed at zero: 6 minus 3 leaves 3, and 3 minus 3 leaves 0.
        if (parser.Lo.ProFix.Count > 0)
        {
            //移除固定属性增益
            Dictionary<ActorProType, int>.Enumerator enumerator = parser.Lo.ProFix.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (m_BuffFixProStore.ContainsKey(enumerator.Current.Key))
                {
                    m_BuffFixProStore[enumerator.Current.Key] -= enumerator.Current.Value;
                }
            }
            enumerator.Dispose();
        }
        if (parser.Lo.ProFixRate.Count > 0)
        {
            //移除正则属性增益
            Dictionary<ActorProType, float>.Enumerator enumerator = parser.Lo.ProFixRate.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (m_BuffFixProRateStore.ContainsKey(enumerator.Current.Key))
                {
                    m_BuffFixProRateStore[enumerator.Current.Key] -= enumerator.Current.Value;
                }
            }
            enumerator.Dispose();
        }
    }

    /// <summary>
    /// A target that is not a BuffParser casts to null, which RemoveBuff ignores.
    /// </summary>
    private void BuffCompleteHandler(IEventListener<BuffUpdateType> target, object args = null)
    {
        RemoveBuff(target as BuffParser);
    }



    /// <summary>
    /// 移除Buff
    /// </summary>
    public void RemoveBuff(BuffParser parser)
    {
        // The BaseId is captured first because the parser goes back to the pool below. The event
        // afterwards is dispatched with the saved value.
        if (parser != null && m_BuffStore.ContainsKey(parser.Id))
        {
            var tmpId = parser.BaseId;
            RemoveBuffQuoteFromTagStore(parser);
            RemoveBuffQuoteFromBaseIdStore(parser);

            m_BuffStore.Remove(parser.Id);

            if (m_Vo.Buffs.Contains(parser.Vo))
            {
                m_Vo.Buffs.Remove(parser.Vo);
            }

            // RemoveProFix reads parser.Lo, so it runs before Recover hands the parser back to the
            // pool. RefreshFinalPro then sees the reduced modifiers.
            RemoveProFix(parser);
            Singleton<PoolManager>.Instance.Recover(parser);
            RefreshFinalPro();

            DispatchEvent(ActorProType.BuffUpdate, tmpId);
        }

    }

    /// <summary>
    /// 按Id移除Buff
    /// </summary>
    public void RemoveBuff(long id)
    {
        // Ids not in the store are ignored.
        if (m_BuffStore.ContainsKey(id))
        {
            RemoveBuff(m_BuffStore[id]);
        }
    }

    /// <summary>
    /// 按标签移除所有Buff
    /// </summary>
    public void RemoveAllBuffFromTag(string tag)
    {
        // Iterates backwards because each RemoveBuff deletes from this same list. For [a,b,c], c
        // goes first, then b, then a, and no index goes stale.
        if (m_BuffTagStore.ContainsKey(tag))
        {
            var list = m_BuffTagStore[tag];
            if (list.Count > 0)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    RemoveBuff(list[i]);
                }
            }
        }
    }

    /// <summary>
    /// 按BaseId移除所有Buff
    /// </summary>
    public void RemoveAllBuffFromBaseId(int baseId)
    {
        // Same backward removal as RemoveAllBuffFromTag, over the ids stored under one BaseId.
        if (m_BuffBaseIdStore.ContainsKey(baseId))
        {
            var list = m_BuffBaseIdStore[baseId];
            if (list.Count > 0)
            {
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    RemoveBuff(list[i]);
                }
            }
        }
    }

    /// <summary>
    /// 移除所有Buff
    /// </summary>
    public void RemoveAllBuffs()
    {
        // Returns every parser to the pool and empties the store, both indexes and both modifier
        // stores in one pass. Unlike RemoveBuff, it leaves m_Vo.Buffs alone, calls no
        // RefreshFinalPro and dispatches no BuffUpdate event.
        Dictionary<long, BuffParser>.Enumerator enumerator = m_BuffStore.GetEnumerator();
        while (enumerator.MoveNext())
        {
            Singleton<PoolManager>.Instance.Recover(enumerator.Current.Value);
        }
        enumerator.Dispose();

        m_BuffStore.Clear();
        m_BuffTagStore.Clear();
        m_BuffBaseIdStore.Clear();

        m_BuffFixProStore.Clear();
        m_BuffFixProRateStore.Clear();
    }

    /// <summary>
    /// 获取由Buff引起的修正属性
    /// </summary>
    public int GetBuffFixPro(ActorProType type)
    {
        // Summed integer buff modifier for the type, or 0 when none applies.
        if (m_BuffFixProStore.ContainsKey(type))
        {
            return m_BuffFixProStore[type];
        }
        return 0;
    }

    /// <summary>
    /// 获取由Buff引起的修正属性
    /// </summary>
    public float GetBuffFixRatePro(ActorProType type)
    {
        // Summed buff rate for the type, or 0 when none applies.
        if (m_BuffFixProRateStore.ContainsKey(type))
        {
            return m_BuffFixProRateStore[type];
        }
        return 0f;
    }

    /// <summary>
    /// 根据Tag查找指定Buff
    /// </summary>
    public BuffParser GetBuffParser(string tag)
    {
        // Scans the store rather than m_BuffTagStore and returns the first parser whose Lo.Tag
        // matches. When several share a tag, dictionary enumeration order decides which one; null
        // when none match.
        if (m_BuffStore != null && m_BuffStore.Count > 0)
        {
            BuffParser parser = null;
            Dictionary<long, BuffParser>.Enumerator enumerator = m_BuffStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.Lo.Tag == tag)
                {
                    parser = enumerator.Current.Value;
                    break;
                }
            }
            enumerator.Dispose();
            return parser;
        }

        return null;
    }

    /// <summary>
    /// 获取Buff描述
    /// </summary>
    public List<string> GetBuffDesc(ActorProType type = ActorProType.Null, bool fillColor = true)
    {
        // Returns null when no buffs are active. Otherwise it returns a list, which is empty when
        // the filter excludes every buff. ActorProType.Null means no filter; any other type keeps
        // only buffs whose ContainsProAffect reports it.
        if (m_BuffStore != null && m_BuffStore.Count > 0)
        {
            List<string> descLst = new List<string>();

            Dictionary<long, BuffParser>.Enumerator enumerator = m_BuffStore.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (type != ActorProType.Null)
                {
                    if (!enumerator.Current.Value.ContainsProAffect(type))
                    {
                        continue;
                    }
                }

                descLst.Add(enumerator.Current.Value.GetDesc(fillColor));
            }
            enumerator.Dispose();
            return descLst;
        }

        return null;
    }

    public virtual void UpdateRange()
    {
        // Both spheres are centred 0.2 above the root, with radius equal to the range property
        // times 0.4, so ViewRange 10 gives radius 4. They watch RangeCareTags for the Enemy force,
        // and their Update events become ActorProType events through the handlers below.
        m_ViewRangeHandler.InitSphereCollider(this, RangeType.View, new Vector3(0, 0.2f, 0), ProVo.ViewRange * 0.4f, MapType.RangeCareTags, ForceType.Enemy);
        m_ViewRangeHandler.AddEventListener(RangeEventType.Update, ViewRangeUpdateHandler);

        m_AttackRangeHandler.InitSphereCollider(this, RangeType.Attack, new Vector3(0, 0.2f, 0), ProVo.AtkRange * 0.4f, MapType.RangeCareTags, ForceType.Enemy);
        m_AttackRangeHandler.AddEventListener(RangeEventType.Update, AttackRangeUpdateHandler);
    }

    /// <summary>
    /// Lets ActorProType listeners react when the attack range's contents change, without
    /// subscribing to the range handler themselves.
    /// </summary>
    protected virtual void AttackRangeUpdateHandler(IEventListener<RangeEventType> target, object args)
    {
        DispatchEvent(ActorProType.AttackRangeEnemyAmount);
    }

    /// <summary>
    /// Forwards view-range updates as ViewRangeEnemyAmount, the counterpart of the attack-range
    /// handler above.
    /// </summary>
    protected virtual void ViewRangeUpdateHandler(IEventListener<RangeEventType> target, object args)
    {
        DispatchEvent(ActorProType.ViewRangeEnemyAmount);
    }

    #endregion

    #region 动作表现
    /// <summary>
    /// 播放动作
    /// </summary>
    public virtual void PlayAction(ActionType action)
    {
        PlayAction(action, null, null);
    }

    /// <summary>
    /// Asking again for Walk or Idle while the skin is already in that action is ignored, so
    /// per-frame calls don't restart the loop. Other actions replay even when repeated: two Attack
    /// calls play twice. With no skin, nothing happens and the trigger callback never fires.
    /// </summary>
    public virtual void PlayAction(ActionType action, Action<object[]> triggerHandler, params object[] args)
    {
        if (m_Skin != null)
        {
            if (m_Skin.Action == action)
            {
                if (action == ActionType.Walk || action == ActionType.Idle)
                {
                    return;
                }
            }
            m_Skin.PlayAction(action, triggerHandler, args);
        }


    }

    /// <summary>
    /// 播放死亡动作后回收
    /// </summary>
    public void PlayDeadThenRecover()
    {
        // With a skin, recovery waits for the ToFallDown callback; without one it happens at once.
        Singleton<LogMgr>.Instance.Log("播放死亡动作后回收" + m_Vo.Name + m_Vo.Id);

        if (m_Skin != null)
        {
            m_Skin.PlayAction(ActionType.ToFallDown, DeadThenRecover);
        }
        else
        {
            DeadThenRecover(null);
        }
    }

    private void DeadThenRecover(object[] args)
    {
        Singleton<LogMgr>.Instance.Log("死亡动作播放完毕，开始回收 " + m_Vo.Name + m_Vo.Id);
        // Hands this actor back to the pool once the fall-down action has finished.
        Singleton<PoolManager>.Instance.Recover(this);
    }

    /// <summary>
    /// 动作切换执行流程
    /// </summary>
    public virtual void ChangeActionState(ActionStateType type)
    {
        // Writes through the ActionState property, so it has no effect when there is no skin.
        ActionState = type;

    }



    /// <summary>
    /// 获取范围处理器
    /// </summary>
    public RangeHandler GetRangeHandler(RangeType type)
    {
        // Only Attack and View map to handlers; any other RangeType returns null.
        switch (type)
        {
            case RangeType.Attack:
                return m_AttackRangeHandler;
            case RangeType.View:
                return m_ViewRangeHandler;
        }
        return null;
    }
    #endregion

    #region 行为表现
    /// <summary>
    /// 释放单位
    /// </summary>
    public virtual void FreeActor()
    {
        // Resets the idea, rebuilds both range triggers from the current properties, restores unit
        // scale, activates the root, then runs one AI step.
        m_IdeaHandler.ResetIdea();

        UpdateRange();

        m_Root.localScale = Vector3.one;
        m_Root.gameObject.SetActive(true);


        m_IdeaHandler.Execute(null);

    }

    /// <summary>
    /// 更新皮肤
    /// </summary>
    /// <param name="vo"></param>
    public virtual void UpdateSkin(SkinVo vo = null)
    {
        // A null vo re-applies the skin's current data and leaves m_Vo.SkinVo and listeners
        // untouched. A new vo is stored in the VO and announced.
        m_Skin.UpdateSkin(vo);
        if (vo != null)
        {
            m_Vo.SkinVo = vo;
            DispatchEvent(ActorProType.Skin);
        }
    }

    /// <summary>
    /// 锁定单位
    /// 禁止ai执行
    /// </summary>
    public virtual void LockActor()
    {
        // Stops the idea handler and disables both range triggers. FreeActor or IdeaStateType's
        // setter restarts the AI.
        m_IdeaHandler.Stop();

        if (ViewRangeHandler != null)
        {
            m_ViewRangeHandler.Enabled = false;
        }

        if (m_AttackRangeHandler != null)
        {
            m_AttackRangeHandler.Enabled = false;
        }

    }

    public virtual void UpdateAi()
    {
        // Runs one step of the idea handler; nothing happens before the first Init creates it.
        if (m_IdeaHandler != null)
        {
            m_IdeaHandler.Execute(null);

        }
    }

    public virtual ActionType ActionType
    {
        get
        {
            // Idle is reported when no skin exists, for example after Recover.
            if (m_Skin != null)
            {
                return m_Skin.Action;
            }
            return ActionType.Idle;
        }
    }

    public virtual IdeaStateType IdeaStateType
    {
        get
        {
            return m_Vo.IdeaType;
        }
        set
        {
            // Any assignment, even of the same value, immediately calls FreeActor. That resets the
            // idea, rebuilds the ranges and reactivates the root.
            m_Vo.IdeaType = value;
            FreeActor();
        }
    }

    
    
    public virtual ActionStateType ActionState
    {
        get
        {
            // Idle when no skin exists; the setter below likewise does nothing without a skin.
            if (m_Skin != null)
            {
                return m_Skin.ActionState;
            }

            return ActionStateType.Idle;
        }
        set
        {
            if (m_Skin != null)
            {
                m_Skin.ActionState = value;
            }
        }
    }

    

    /// <summary>
    /// 层
    /// </summary>
    public virtual int Layer
    {
        get
        {
            return m_Layer;
        }
        set
        {
            // Applies the layer to every child of the root, then passes it to the skin and hp
            // parser, which may keep objects outside that hierarchy.
            m_Layer = value;
            
            GameObjectUtils.SetAllChildLayer(m_Root.gameObject, m_Layer);
            if (m_Skin != null)
            {
                m_Skin.Layer = m_Layer;
            }
            if (m_HpParser != null)
            {
                m_HpParser.Layer = m_Layer;
            }
        }
    }

    /// <summary>
    /// 获取单位想法处理器
    /// </summary>
    public virtual IdeaHandler IdeaHandler
    {
        // Exposes the handler Init creates once and reuses across pooled lives.
        get { return m_IdeaHandler; }
    }

    /// <summary>
    /// 想法实现，执行脚本内容
    /// </summary>
    public virtual List<Actor.IdeaParserConfigLO> GetIdeas()
    {
        // The idea list comes from IdeaManager for the current IdeaStateType; changing that state
        // changes which list is returned.
        return Singleton<IdeaManager>.Instance.GetIdeaList(IdeaStateType);
    }


    public virtual bool Visible
    {
        get { return m_Visible; }
        set
        {
            // The collider follows visibility, so a hidden actor, such as one that entered a
            // building, also stops colliding.
            m_Visible = value;
            if (m_Skin != null)
            {
                m_Skin.Visible = m_Visible;
            }
            if (m_HpParser != null)
            {
                m_HpParser.Visible = m_Visible;
            }
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Enabled = m_Visible;
            }
        }
    }

    /// <summary>
    /// 显示聊天
    /// </summary>
    /// <param name="cd">cd时长</param>
    public virtual void ChatPop(string desc, float cd)
    {
       
    }

    /// <summary>
    /// 显示聊天
    /// </summary>
    /// <param name="cd">cd时长</param>
    public virtual void ThinkPop(ActorFeelingType type, float duration, float cd)
    {
        
    }

    public virtual void PopReward(RewardPopArgs popArgs)
    {
        // Inside a building the reward is merged into the log for a later PopRewardLogs. Otherwise
        // it pops at once at Position plus GetRewardPopOffset.
        if (EntryBuildId > 0)
        {
            AddRewardLog(popArgs);
        }
        else
        {
            Singleton<RewardPopManager>.Instance.PlayPop(popArgs, Position + GetRewardPopOffset());
        }
    }

    protected virtual void AddRewardLog(RewardPopArgs popArgs)
    {
        // The first args object of a type is stored as is and later ones are merged into it. Gold
        // 10, then Gold 5 with crit, leaves one entry with Value 15 and IsCrit true.
        if (!m_RewardLogs.ContainsKey(popArgs.Type))
        {
            m_RewardLogs.Add(popArgs.Type, popArgs);
        }else
        {
            RewardPopArgs tmp = m_RewardLogs[popArgs.Type];
            tmp.Value += popArgs.Value;
            tmp.IsCrit = tmp.IsCrit || popArgs.IsCrit;
        }
    }

    /// <summary>
    /// Plays each merged entry at the current position, then empties the log. The return is the
    /// number of distinct types played: Gold and Exp logged gives 2, and an empty log gives 0.
    /// </summary>
    public int PopRewardLogs()
    {
        if(m_RewardLogs.Count > 0)
        {
            int count = m_RewardLogs.Count;
            Dictionary<RewardPopType, RewardPopArgs>.Enumerator enumerator = m_RewardLogs.GetEnumerator();
            while(enumerator.MoveNext())
            {
                Singleton<RewardPopManager>.Instance.PlayPop(enumerator.Current.Value, Position + GetRewardPopOffset());
            }
            enumerator.Dispose();
            m_RewardLogs.Clear();

            return count;
        }
        return 0;
    }

    public virtual string GetRewardPopId()
    {
        // Formed from a fixed prefix plus the actor id, so each actor has its own pop id.
        return "Actor:" + Id;
    }

    /// <summary>
    /// 获取奖励弹出偏移量
    /// </summary>
    /// <returns></returns>
    protected virtual Vector3 GetRewardPopOffset()
    {
        // Default pop offset of 0.3 on y above Position; subclasses may override it.
        return new Vector3(0, 0.3f, 0);
    }

    #endregion

    #region 参数接口

    /// <summary>
    /// 朝向方向
    /// </summary>
    public virtual DirectionType Direction
    {
        // Requires a skin; after Recover both the getter and setter dereference null.
        get { return m_Skin.Direction; }
        set { m_Skin.Direction = value; }
    }

    /// <summary>
    /// 大小缩放
    /// </summary>
    public virtual float Scale
    {
        get { return m_Skin.Scale; }
        // After scaling, Direction is assigned its own value, which pushes the current facing back
        // through the skin.
        set { m_Skin.Scale = value; Direction = Direction; }
    }

    /// <summary>
    /// 世界坐标位置
    /// </summary>
    public virtual Vector3 Position
    {
        get
        {
            // With no collider the getter returns the zero vector. The setter logs a warning for a
            // zero target but still applies it, to the collider when present and otherwise to the
            // root.
            if (m_ColliderHandler != null)
            {
                return m_ColliderHandler.Position;
            }

            return Vector3.zero;
        }
        set
        {
            if (value.Equals(Vector3.zero))
            {
                Singleton<LogMgr>.Instance.LogWarning("移动出现问题", Name, Id);
            }

            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Position = value;
            }
            else
            {
                m_Root.transform.position = value;
            }

        }
    }

    /// <summary>
    /// 获取局部坐标位置
    /// </summary>
    public virtual Vector3 LocalPosition
    {
        get
        {
            // Reads the root's local position directly, not through the collider as Position does.
            return m_Root.transform.localPosition;
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    public virtual Vector3 Rotation
    {
        get
        {
            // Reads the collider's rotation, falling back to Vector3.one without one. The setter
            // writes the root's local Euler angles when no collider exists.
            if (m_ColliderHandler != null)
            {
                return m_ColliderHandler.Rotation;
            }

            return Vector3.one;
        }
        set
        {
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Rotation = value;
            }
            else
            {
                m_Root.transform.localEulerAngles = value;
            }
        }
    }
    
    public virtual Vector2Int IsoPosition
    {
        // Converts the collider-backed Position to map grid coordinates through MapManager on
        // every read.
        get { return Singleton<MapManager>.Instance.GetIsoPosition(Position); }
    }

    /// <summary>
    /// 跳字接口
    /// </summary>
    public HpParserRect HpParser
    {
        // Exposed as HpParserRect; it is null after Recover until the next Init takes a parser
        // from the pool.
        get { return m_HpParser; }
    }

    /// <summary>
    /// 碰撞器是否开启
    /// </summary>
    public virtual bool ColliderHandlerEnabled
    {
        // False when no collider exists. Assigning without one is ignored.
        get { return m_ColliderHandler != null && m_ColliderHandler.Enabled; }
        set
        {
            if (m_ColliderHandler != null)
            {
                m_ColliderHandler.Enabled = value;
            }
        }
    }

    /// <summary>
    /// 视野范围触发器处理器
    /// </summary>
    public virtual RangeHandler ViewRangeHandler
    {
        get
        {
            return m_ViewRangeHandler;
        }
    }

    /// <summary>
    /// 攻击范围触发器处理器
    /// </summary>
    public virtual RangeHandler AttackRangeHandler
    {
        get
        {
            return m_AttackRangeHandler;
        }
    }


    #endregion

    #region 动作
    public virtual void DoAttack(IUnit target)
    {
        // Records the attack time as soon as the attack starts. Only the target id goes to the
        // trigger, so the target is looked up again when the animation fires.
        AttackCooldown = Singleton<TimerHeap>.Instance.Timestamp;

        PlayAction(ActionType.Attack, AttackTriggerHandler, target.Id);
    }

    protected virtual void AttackTriggerHandler(object[] args)
    {
        if (args != null)
        {
            // args[0] must be the boxed long that DoAttack passes. A target removed from the map
            // or dead by trigger time is not attacked.
            long targetId = (long)args[0];
            IUnit target = Singleton<MapManager>.Instance.GetUnit(targetId);
            if (target != null && !target.IsDead)
            {
                Singleton<BattleManager>.Instance.DoAttack(this, target, SkillEffectType.Damage);
            }
        }
    }

    public virtual void FixHp(int value)
    {

        // Adds the delta, then clamps to [0, HpMax]. At Hp 8 and HpMax 10, +5 gives 10 and -20
        // gives 0. If the clamped value equals the current Hp, the method returns without a death
        // check or event.
        int hp = m_Vo.ProVo.Hp;
        int hpMax = m_Vo.ProVo.HpMax;

        hp += value;

        hp = Mathf.Max(0, hp);
        hp = Mathf.Min(hp, hpMax);

        if (m_Vo.ProVo.Hp == hp)
        {
            return;
        }

        m_Vo.ProVo.Hp = hp;


        // The death state is updated before HpRate listeners run, so they see IsDead already
        // matching the new Hp.
        UpdateDeadState();

        DispatchEvent(ActorProType.HpRate);
    }

    #endregion



    /// <summary>
    /// 移除范围内对象
    /// </summary>
    public void RemoveRangeTarget(IUnit unit)
    {
        // Removes the unit from both range triggers, skipping any that were never created.
        if (m_AttackRangeHandler != null)
        {
            m_AttackRangeHandler.DestroyActor(unit);
        }
        if (m_ViewRangeHandler != null)
        {
            m_ViewRangeHandler.DestroyActor(unit);
        }
    }

    /// <summary>
    /// 添加战斗关系
    /// </summary>
    public virtual void AddBattleRelation(long id)
    {
        // Duplicates are ignored. The side is decided once, at add time, by comparing the unit's
        // force with this actor's; later force changes do not move the id between lists.
        if (!m_BattleRelations.Contains(id))
        {
            m_BattleRelations.Add(id);

            if (Singleton<MapManager>.Instance.GetUnit(id).ForceType == ForceType)
            {
                m_BattleFriendRelations.Add(id);
            }
            else
            {
                m_BattleEnemyRelations.Add(id);
            }
        }
    }

    /// <summary>
    /// 移除战斗关系
    /// </summary>
    public void RemoveBattleRelation(long id)
    {
        // Removing from the combined list also removes the id from whichever side list holds it.
        // Unknown ids are ignored.
        if (m_BattleRelations.Contains(id))
        {
            m_BattleRelations.Remove(id);
            if (m_BattleFriendRelations.Contains(id))
            {
                m_BattleFriendRelations.Remove(id);
            }
            if (m_BattleEnemyRelations.Contains(id))
            {
                m_BattleEnemyRelations.Remove(id);
            }
        }
    }

    /// <summary>
    /// 获取战斗关系集
    /// </summary>
    public List<long> GetBattleRelations(ForceType type)
    {
        // Returns the live lists, not copies. Any force type other than All, Friend or Enemy gives
        // null.
        switch (type)
        {
            case ForceType.All:
                return m_BattleRelations;
            case ForceType.Friend:
                return m_BattleFriendRelations;
            case ForceType.Enemy:
                return m_BattleEnemyRelations;
        }
        return null;
    }

    /// <summary>
    /// 清除战斗关系
    /// </summary>
    public void ClearBattleRelations()
    {
        // Empties the combined list and both side lists together; Recover calls this before
        // clearing listeners.
        m_BattleRelations.Clear();
        m_BattleFriendRelations.Clear();
        m_BattleEnemyRelations.Clear();
    }

    /// <summary>
    /// 判断是否死亡
    /// </summary>
    public bool IsDead
    {
        // Reads the VO flag that subclasses maintain in UpdateDeadState.
        get { return m_Vo.IsDead; }
    }

    /// <summary>
    /// 名称
    /// </summary>
    public string Name
    {
        // Name is also part of KeyCode and the log lines, and setting it dispatches Name.
        get { return m_Vo.Name; }
        set
        {
            m_Vo.Name = value;
            DispatchEvent(ActorProType.Name);
        }
    }

    /// <summary>
    /// 等级
    /// </summary>
    public virtual int Level
    {
        get { return m_Vo.Level; }
        set
        {
            // Clamped to [0, ActorMaxLevel], so with a maximum of 30 an assignment of 35 stores
            // 30. An unchanged level returns early; otherwise the final properties are refreshed
            // before the events fire.
            value = ActorProUtils.FixValue(value, 0, Model<RiskerModel,RiskerModelEvent>.Instance.ActorMaxLevel);
            if (m_Vo.Level.Equals(value))
            {
                return;
            }
            m_Vo.Level = value;

            RefreshFinalPro();

            DispatchEvent(ActorProType.Level);
            DispatchEvent(ActorProType.UpdateBattleProEvent);

        }
    }

    /// <summary>
    /// 当前经验
    /// </summary>
    public int Exp
    {
        get { return m_Vo.Exp; }
        set
        {
            // Clamped to be non-negative. An unchanged value dispatches nothing.
            value = ActorProUtils.FixValue(value, 0, int.MaxValue);
            if (m_Vo.Exp == value)
            {
                return;
            }
            m_Vo.Exp = value;
            DispatchEvent(ActorProType.Exp);

        }
    }

    /// <summary>
    /// 累计经验
    /// </summary>
    public virtual int TotalExp
    {
        get
        {
            // Returns the Exp field from the level config of the current level, or 0 when that
            // level has no config.
            var lo = Actor.ActorLevelConfigLO.Get(Level);
            if (lo != null)
            {
                return lo.Exp;
            }

            return 0;
        }
    }

    /// <summary>
    /// 金币
    /// </summary>
    public virtual int Gold
    {
        get { return m_Vo.Gold; }
        set
        {
            // Gold is clamped at zero from below, and Gold listeners fire only on a real change.
            value = ActorProUtils.FixValue(value, 0, int.MaxValue);
            if (m_Vo.Gold == value)
            {
                return;
            }
            m_Vo.Gold = value;
            DispatchEvent(ActorProType.Gold);
        }
    }

    /// <summary>
    /// 能力值
    /// </summary>
    public int Energy
    {
        get { return ProVo.Energy; }
        set
        {
            // Energy, Health, Satiation, Recreation and Happiness all clamp to 0..100, skip equal
            // values and dispatch their own type plus UpdateBaseProEvent. Energy 95 plus 10 stores
            // 100.
            value = ActorProUtils.FixValue(value, 0, 100);
            if (ProVo.Energy == value)
            {
                return;
            }
            ProVo.Energy = value;
            DispatchEvent(ActorProType.Energy);
            DispatchEvent(ActorProType.UpdateBaseProEvent);
        }
    }

    /// <summary>
    /// 健康值
    /// </summary>
    public int Health
    {
        get { return ProVo.Health; }
        set
        {
            // Health clamps to 0..100 and fires both events only when the stored value changes.
            value = ActorProUtils.FixValue(value, 0, 100);
            if (ProVo.Health == value)
            {
                return;
            }
            ProVo.Health = value;
            DispatchEvent(ActorProType.Health);
            DispatchEvent(ActorProType.UpdateBaseProEvent);
        }
    }

    /// <summary>
    /// 饱食度
    /// </summary>
    public int Satiation
    {
        get { return ProVo.Satiation; }
        set
        {
            // Satiation uses the same 0..100 clamp and the same pair of events.
            value = ActorProUtils.FixValue(value, 0, 100);
            if (ProVo.Satiation == value)
            {
                return;
            }
            ProVo.Satiation = value;
            DispatchEvent(ActorProType.Satiation);
            DispatchEvent(ActorProType.UpdateBaseProEvent);
        }
    }

    /// <summary>
    /// 娱乐
    /// </summary>
    public int Recreation
    {
        get { return ProVo.Recreation; }
        set
        {
            // Recreation follows the same 0..100 clamp and event rule.
            value = ActorProUtils.FixValue(value, 0, 100);
            if (ProVo.Recreation == value)
            {
                return;
            }
            ProVo.Recreation = value;
            DispatchEvent(ActorProType.Recreation);
            DispatchEvent(ActorProType.UpdateBaseProEvent);
        }
    }

    /// <summary>
    /// 幸福增长率
    /// </summary>
    public int Happiness
    {
        get { return ProVo.Happiness; }
        set
        {
            // Happiness follows the same 0..100 clamp and event rule.
            value = ActorProUtils.FixValue(value, 0, 100);
            if (ProVo.Happiness == value)
            {
                return;
            }
            ProVo.Happiness = value;
            DispatchEvent(ActorProType.Happiness);
            DispatchEvent(ActorProType.UpdateBaseProEvent);
        }
    }
    /// <summary>
    /// The package methods set it to 0.6 or 1; MoveSpeed multiplies by it. Recover resets it to 1.
    /// </summary>
    public float SpeedRate
    {
        get { return m_SpeedRate; }
        set
        {
            m_SpeedRate = value;
        }
    }


    /// <summary>
    /// 最终移动速度
    /// </summary>
    public virtual float MoveSpeed
    {
        get
        {
            // Base move speed times the package multiplier: 4 times 0.6 gives 2.4.
            return ProVo.MoveSpeed * SpeedRate;
        }
    }

    /// <summary>
    /// 最终工作速度
    /// </summary>
    public virtual float WorkSpeed
    {
        get { return ProVo.WorkSpeed; }
    }

    /// <summary>
    /// 最终研究速度
    /// </summary>
    public virtual float ResearchSpeed
    {
        get { return ProVo.ResearchSpeed; }
    }

    /// <summary>
    /// 最终购物速度
    /// </summary>
    public virtual float ShoppingSpeed
    {
        get { return ProVo.ShoppingSpeed; }
    }

    /// <summary>
    /// 最终攻击
    /// </summary>
    public virtual int Atk
    {
        get { return m_Vo.ProVo.Atk; }
    }

    /// <summary>
    /// 最终防御
    /// </summary>
    public virtual int Def
    {
        get { return m_Vo.ProVo.Def; }
    }


    /// <summary>
    /// 当前处于Idle状态时长，单位“秒”
    /// </summary>
    public virtual float IdleTime
    {
        get { return m_Vo.IdleTime; }
        set
        {
            // IdleTime is clamped between 0 and int.MaxValue. IdleTime fires only when the stored
            // float actually changes.
            value = ActorProUtils.FixValue(value, 0, int.MaxValue);
            if (!m_Vo.IdleTime.Equals(value))
            {
                m_Vo.IdleTime = value;
                DispatchEvent(ActorProType.IdleTime);
            }
            
        }
    }

    /// <summary>
    /// 入住坐标
    /// </summary>
    public long EntryBuildId
    {
        // A value above 0 marks the actor as inside that building, which routes PopReward into the
        // log. Every assignment dispatches AtHome, even an unchanged one.
        get { return m_Vo.EntryBuildId; }
        set
        {
            m_Vo.EntryBuildId = value;
            DispatchEvent(ActorProType.AtHome);
        }
    }

    public float WorkProgress
    {
        get { return m_WorkProgress; }
        set
        {
            // Kept within 0..1, so 1.3 is stored as 1 and -0.2 as 0.
            m_WorkProgress = Mathf.Clamp(value, 0f, 1f);
        }
    }

    /// <summary>
    /// 势力类型
    /// </summary>
    public virtual ForceType ForceType
    {
        get { return m_Vo.ForceType; }
    }

    /// <summary>
    /// 单位类型
    /// </summary>
    public virtual UnitType UnitType
    {
        get {
            // Logs an error when read without a VO, for example after Recover, before reading the
            // type.
            if(m_Vo == null)
            {
                Singleton<LogMgr>.Instance.LogError("出错了");
            }
            return m_Vo.Type; }
    }


    /// <summary>
    /// 攻击冷却
    /// </summary>
    public virtual float AttackCooldown { get; set; }

    /// <summary>
    /// 原始属性
    /// </summary>
    public UnitProVo BaseProVo
    {
        // The VO's base properties, kept separately from ProVo.
        get { return m_Vo.BaseProVo; }
    }

    /// <summary>
    /// 最终属性
    /// </summary>
    public UnitProVo ProVo
    {
        // The VO's final property record, read by MoveSpeed, the need setters and UpdateRange.
        get { return m_Vo.ProVo; }
    }

    /// <summary>
    /// 战斗序号
    /// </summary>
    public int BattleIndex
    {
        get { return m_Vo.BattleIndex; }
        set
        {
            // BattleIndex fires only on a real change.
            if (m_Vo.BattleIndex != value)
            {
                m_Vo.BattleIndex = value;
                DispatchEvent(ActorProType.BattleIndex);
            }
        }
    }

    /// <summary>
    /// 保存坐标
    /// </summary>
    public void SavePosition()
    {
        // Copies the collider-backed Position into the VO, which the next Init uses to place the
        // root and collider.
        m_Vo.Position = Position;
    }

    /// <summary>
    /// 判断是否合法工作距离
    /// </summary>
    /// <param name="proxy"></param>
    /// <returns></returns>
    public virtual bool IsValidWorkRect(BuildProxy proxy)
    {
        // Every distance is accepted in this class; subclasses may override it.
        return true;
    }

    /// <summary>
    /// 获取工作距离
    /// </summary>
    public virtual float GetWorkDistance(BuildProxy proxy)
    {
        // Manhattan distance on the iso grid between this actor and the building: (2,3) to (5,1)
        // gives 3 + 2 = 5.
        return VectorUtils.Manhattan(Singleton<MapManager>.Instance.GetIsoPosition(Position), proxy.IsoPosition);
    }

    #endregion

    #region 皮肤数据
    /// <summary>
    /// 获取皮肤数据
    /// </summary>
    /// <returns></returns>
    public SkinVo GetSkinVo()
    {
        // Returns the skin record currently stored in the VO.
        return m_Vo.SkinVo;
    }

    /// <summary>
    /// 获取皮肤数据
    /// </summary>
    /// <returns></returns>
    public T GetSkinVo<T>() where T : SkinVo
    {
        // A direct cast, so it throws InvalidCastException when the stored SkinVo is not a T.
        return (T)m_Vo.SkinVo;
    }
    #endregion

    #region 抛物线方法
    /// <summary>
    /// 抛物线到指定位置
    /// </summary>
    public void ParabolaToPosition(Vector3 position)
    {
        // A running arc is returned to the pool first, so an actor has at most one arc at a time.
        if (m_ParabolaAmt != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ParabolaAmt);
            m_ParabolaAmt = null;
        }

        // 把单位添加到映射管理器中
        Singleton<MapManager>.Instance.AddUnit(this, true);


        // 设置抛物线目标点
        var dir = (position - Position).normalized;
        // The landing point is pulled back 0.2 toward the start along the travel direction. From
        // (0,0,0) to (1,0,0) it lands at (0.8,0,0). When start and target coincide, the direction
        // is zero and the target is used unchanged.
        var parabolaPos = position - dir * 0.2f;

        m_ParabolaAmt = Singleton<PoolManager>.Instance.Impl<ParabolaAnimation>();
        // When the arc completes, the actor is registered with JobModel through AddFallDown.
        m_ParabolaAmt.Init(this, Position, parabolaPos, 0.3f, ParabolaToPositionDoneHandler, null);
        m_ParabolaAmt.Play();

    }

    private void ParabolaToPositionDoneHandler(object args)
    {
        Model<JobModel, BaseModelEvent>.Instance.AddFallDown(Id);
    }

    /// <summary>
    /// 抛物线到指定建筑
    /// </summary>
    public void ParabolaToBuild(long buildId)
    {
        if (m_ParabolaAmt != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ParabolaAmt);
            m_ParabolaAmt = null;
        }

        // 把单位添加到映射管理器中
        Singleton<MapManager>.Instance.AddUnit(this, true);

        // A missing or non-positive build id, or one with no proxy, starts no arc and only resets
        // the root's rotation.
        if (buildId > 0)
        {
            // 获取目标建筑代理
            var proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(buildId);
            if (proxy != null)
            {
                // Removes the actor from JobModel's fall-down records before it is thrown toward
                // the building.
                Model<JobModel, BaseModelEvent>.Instance.RemoveFallDown(Id);


                // 设置抛物线目标点
                var parabolaPos = proxy.GetNearEntryPosition(Position);
                // Aims near the building entry closest to the current position, pulled back 0.2 as
                // in ParabolaToPosition.
                var dir = (parabolaPos - Position).normalized;
                parabolaPos -= dir * 0.2f;

                // Copies the target's y into z before the arc starts.
                parabolaPos.z = parabolaPos.y;


                m_ParabolaAmt = Singleton<PoolManager>.Instance.Impl<ParabolaAnimation>();
                // The build id is passed as the done argument so the handler can look the building
                // up again.
                m_ParabolaAmt.Init(this, Position, parabolaPos, 0.3f, ParabolaToBuildDoneHandler, buildId);
                m_ParabolaAmt.Play();
            }
            else
            {
                DisplayObject.transform.localEulerAngles = Vector3.zero;
            }
        }
        else
        {
            DisplayObject.transform.localEulerAngles = Vector3.zero;
        }
    }

    private void ParabolaToBuildDoneHandler(object args)
    {
        // args must be the boxed long from ParabolaToBuild. The building is fetched again because
        // it may be gone by the time the arc lands.
        long buildId = (long)args;

        if (buildId > 0)
        {
            // 获取目标建筑代理
            var proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(buildId);
            if (proxy != null)
            {
                // Hiding first also disables the collider. EntryBuildId is set before proxy.Entry,
                // so rewards from then on are logged.
                this.Visible = false;
                EntryBuildId = proxy.Id;
                proxy.Entry(Id);
            }
        }
    }
    #endregion

    #region 扩展方法及接口

    /// <summary>
    /// 救出状态属性
    /// </summary>
    public virtual bool IsRescued
    {
        // Recover resets this flag to false.
        get { return m_IsRescued; }
        set
        {
            m_IsRescued = value;
        }
    }

    protected virtual bool BuffEnabled()
    {
        // False here, so Init creates no BuffHandler unless a subclass overrides this.
        return false;
    }

    /// <summary>
    /// 路径距离
    /// </summary>
    public float PathDistance { get; set; }


    /// <summary>
    /// 基础单位VO
    /// </summary>
    public BaseVo BaseUnitVo
    {
        // Exposes the same VO object as BaseVo.
        get { return m_Vo; }
    }
    #endregion

    #region Bottom

    /// <summary>
    /// 关键代码唯一标识
    /// </summary>
	public string KeyCode { get { return Name + Id; } }

    /// <summary>
    /// 实现
    /// </summary>
    public virtual void Impl()
    {

    }

    /// <summary>
    /// 回收
    /// </summary>
	public virtual void Recover()
    {
        // Runs while m_Vo is still set, since Name and Id read it.
        Singleton<LogMgr>.Instance.Log("【" + Name + Id + "】回收");

        if (m_IdeaHandler != null)
        {
            m_IdeaHandler.Clear();
        }

        if (m_ViewRangeHandler != null)
        {
            // Both range triggers are cleared with true, then battle relations are emptied.
            m_ViewRangeHandler.Clear(true);
        }
        if (m_AttackRangeHandler != null)
        {
            m_AttackRangeHandler.Clear(true);
        }
        ClearBattleRelations();
        // Drops every listener registered on this actor, so subscribers from this life do not
        // receive events from the next one.
        ClearEventListener();

        if (m_Root != null)
        {
            // The root is parked under the shared cache transform and deactivated instead of
            // destroyed.
            m_Root.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_Root.gameObject.SetActive(false);
        }


        if (m_Skin != null)
        {
            // Action callbacks are cleared before the skin goes back to the pool, so pending
            // callbacks such as attack triggers are dropped.
            m_Skin.ClearActionHandler();
        }

        if (m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }
        if (m_HpParser != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_HpParser);
            m_HpParser = null;
        }

        // Unlike the skin and hp parser, the collider handler is only disabled and the field is
        // kept.
        if (m_ColliderHandler != null)
        {
            m_ColliderHandler.Enabled = false;
        }
        if (m_BuffHandler != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_BuffHandler);
            m_BuffHandler = null;
        }

        if (m_ParabolaAmt != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ParabolaAmt);
            m_ParabolaAmt = null;
        }

        // Returns every buff parser to the pool and empties the buff stores. m_Vo.Buffs is left as
        // it was.
        RemoveAllBuffs();

        m_Natures.Clear();

        m_EquipFixProStore.Clear();
        m_NatureFixProStore.Clear();
        m_NatureFixRewardStore.Clear();
        m_Packages.Clear();
        // With m_Equips null, GetUsingEquip, EquipItem and DestroyUsingEquip dereference null
        // until InitEquips runs with a non-null VO array.
        m_Equips = null;

        m_RewardLogs.Clear();

        // From here until the next Init, Id, Name, ProVo and the other VO-backed members throw.
        m_Vo = null;
        m_Visible = true;
        IsRescued = false;
        m_SpeedRate = 1f;

        if (m_Root != null)
            m_Root.gameObject.SetActive(false);
    }

    #endregion
}
