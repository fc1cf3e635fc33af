/*
 * Tracks which units are inside a trigger volume around one unit and sorts them into three lists:
 * all accepted units, enemies and friends. Each Init method clears earlier state and reuses the
 * collider component if it has the same shape, otherwise it destroys the old one and adds a new
 * one. The collider's enter and exit events come back through TriggerEnter and TriggerExit, which
 * call AddActor and RemoveActor; these filter by the cared force type and dispatch
 * RangeEventType.Update. Updates and queries also reach the same-type range handlers of
 * share-range actors, so their targets count as this handler's own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameLogic;
using UnityEngine;


/// <summary>
/// 管理范围检测
/// </summary>
public class RangeHandler : MonoBehaviourEventListener<RangeEventType>
{
    #region Properties
    /// <summary>
    /// m_Targets holds every accepted unit whatever its side; m_Friends and m_Enemies hold the
    /// units split by side.
    /// </summary>
    private List<IUnit> m_Targets = new List<IUnit>();
    private List<IUnit> m_Friends = new List<IUnit>();
    private List<IUnit> m_Enemies = new List<IUnit>();
    /// <summary>
    /// These are units whose same-RangeType handler's targets are merged into this handler's
    /// queries and receive its update events.
    /// </summary>
    private List<IUnit> m_ShareRangeActors = new List<IUnit>();

    private RangeType m_Type;
    private IUnit m_Unit;
    private IColliderHandler m_Collider;
    private ForceType m_CareForceType;
    private string[] m_CareTags;
    #endregion

    #region Init
    /// <summary>
    /// Clear(false) keeps an existing sphere collider, disabled, for reuse; any other collider type
    /// is destroyed. Clear also removes event listeners and share actors, so listeners must be
    /// added after Init.
    /// </summary>
    public void InitSphereCollider(IUnit unit, RangeType type, Vector3 offset, float size, TagType[] careTagTypes, ForceType careForceType)
    {
        if (m_Collider != null && m_Collider.GetType() == typeof(SphereColliderHandler))
        {
            Clear(false);
        }
        else
        {
            Clear(true);
        }
        
        m_Unit = unit;
        m_Type = type;
        // Tags are compared as enum names, so each TagType name must equal the Unity tag string
        // used on colliders.
        m_CareTags = new string[careTagTypes.Length];
        for (int i = 0; i < careTagTypes.Length;i++)
        {
            m_CareTags[i] = careTagTypes[i].ToString();
        }
        m_CareForceType = careForceType;
       
        var colliderHandler = m_Collider as SphereColliderHandler;
        if (colliderHandler == null)
        {
            colliderHandler = this.gameObject.AddComponent<SphereColliderHandler>();
        }
        colliderHandler.Init(m_Unit.KeyCode, TriggerEnter, TriggerExit, offset, size);
        m_Collider = colliderHandler;
        // Setting Enabled activates the game object and turns the collider back on, because
        // Clear(false) left it disabled.
        this.Enabled = true;
    }

    /// <summary>
    /// Follows the same reuse-or-replace steps as InitSphereCollider, but with a box collider sized
    /// by a Vector3.
    /// </summary>
    public void InitBoxCollider(IUnit unit, RangeType type, Vector3 offset, Vector3 size, TagType[] careTagTypes, ForceType careForceType)
    {
        if (m_Collider != null && m_Collider.GetType() == typeof(BoxColliderHandler))
        {
            Clear(false);
        }
        else
        {
            Clear(true);
        }

        m_Unit = unit;
        m_Type = type;
        m_CareTags = new string[careTagTypes.Length];
        for (int i = 0; i < careTagTypes.Length; i++)
        {
            m_CareTags[i] = careTagTypes[i].ToString();
        }
        m_CareForceType = careForceType;
        var colliderHandler = m_Collider as BoxColliderHandler;
        if (colliderHandler == null)
        {
            colliderHandler = this.gameObject.AddComponent<BoxColliderHandler>();
        }
        colliderHandler.Init(m_Unit.KeyCode, TriggerEnter, TriggerExit, offset, size);
        m_Collider = colliderHandler;
        this.Enabled = true;
    }

    /// <summary>
    /// Follows the same steps with a tile mesh collider whose extent comes from size.
    /// </summary>
    public void InitTileCollider(IUnit unit, RangeType type, int size, TagType[] careTagTypes, ForceType careForceType)
    {
        if(m_Collider != null && m_Collider.GetType() == typeof(TileColliderHandler))
        {
            Clear(false);
        }
        else
        {
            Clear(true);
        }

        m_Unit = unit;
        m_Type = type;
        m_CareTags = new string[careTagTypes.Length];
        for (int i = 0; i < careTagTypes.Length; i++)
        {
            m_CareTags[i] = careTagTypes[i].ToString();
        }
        m_CareForceType = careForceType;

        var colliderHandler = m_Collider as TileColliderHandler;
        if (colliderHandler == null)
        {
            colliderHandler = this.gameObject.AddComponent<TileColliderHandler>();
        }
        colliderHandler.Init(m_Unit.KeyCode, TriggerEnter, TriggerExit, size);
        m_Collider = colliderHandler;
        this.Enabled = true;
    }
    #endregion

    #region NearTarget
    // 获取最近的敌人
    public IUnit GetNearlyEnemy(UnitType unitType = UnitType.All)
    {
        return GetNearTarget(ForceType.Enemy, unitType);
    }

    // 获取最近的朋友
    public IUnit GetNearFriend(UnitType unitType = UnitType.All)
    {
        return GetNearTarget(ForceType.Friend, unitType);
    }

    // 获取指定势力的最近目标
    public IUnit GetNearTarget(ForceType forceType, UnitType unitType = UnitType.All)
    {
        // Each candidate's PathDistance is overwritten on the shared unit object before sorting.
        // GetTargets always returns a fresh list, so sorting it never reorders the internal
        // caches. The result is null when there are no targets.
        IUnit nearlyTarget = null;

        List<IUnit> targets = GetTargets(forceType, unitType);
        if (targets != null && targets.Count > 0)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                IUnit target = targets[i];
                target.PathDistance = VectorUtils.Distance(this.transform.position, target.Position);
            }
            targets.Sort(ActorProUtils.SortUnitDistance);
            nearlyTarget = targets[0];
        }
        return nearlyTarget;
    }
    #endregion

    #region Trigger
    /// <summary>
    /// 进入
    /// </summary>
    /// <param name="col"></param>
    public void TriggerEnter(Collider col)
    {
        // A collider is ignored when its tag is not cared about, when it has no
        // UnitColliderHandler, or when MapManager knows no unit with its id.
        if (m_CareTags.Contains(col.tag))
        {
            UnitColliderHandler colliderHandler = col.gameObject.GetComponent<UnitColliderHandler>();
            if (colliderHandler == null)
            {
                return;
            }
            IUnit target = Singleton<MapManager>.Instance.GetUnit(colliderHandler.Id);
            if (target != null)
            {
                this.AddActor(target);
            }
        }
    }

    /// <summary>
    /// 退出
    /// </summary>
    /// <param name="col"></param>
    public void TriggerExit(Collider col)
    {
        if (m_CareTags.Contains(col.tag))
        {
            UnitColliderHandler colliderHandler = col.gameObject.GetComponent<UnitColliderHandler>();
            if (colliderHandler == null)
            {
                return;
            }
            IUnit target = Singleton<MapManager>.Instance.GetUnit(colliderHandler.Id);
            if (target != null)
            {
                this.RemoveActor(target);
            }
        }
    }

    /// <summary>
    /// 范围内添加Actor
    /// </summary>
    /// <param name="target"></param>
    /// <param name="isCallHandler"></param>
    public void AddActor(IUnit target, bool isCallHandler = true)
    {
        // Null targets and the owner itself are skipped, and after Clear m_Unit is null, so
        // nothing is added. For example, with care type Enemy a target whose ForceType differs
        // from the owner's goes into m_Targets and m_Enemies, while a same-force target is
        // ignored. AddToForceCache rejects duplicates, so a unit entering twice does not raise a
        // second Update.
        if (target == null || m_Unit == null || target.Equals(m_Unit))
        {
            return;
        }

        bool isSucceed = false;
        switch (m_CareForceType)
        {
            case ForceType.All:
                {
                    isSucceed = this.AddToForceCache(ForceType.All, target);
                    if (m_Unit.ForceType != target.ForceType)
                    {
                        isSucceed = this.AddToForceCache(ForceType.Enemy, target);
                    }
                    else
                    {
                        isSucceed = this.AddToForceCache(ForceType.Friend, target);
                    }
                    break;
                }
            case ForceType.Enemy:
                {
                    if (m_Unit.ForceType != target.ForceType)
                    {
                        isSucceed = this.AddToForceCache(ForceType.All, target);
                        isSucceed = this.AddToForceCache(ForceType.Enemy, target) || isSucceed;
                    }
                    break;
                }
            case ForceType.Friend:
                {
                    if (m_Unit.ForceType == target.ForceType)
                    {
                        isSucceed = this.AddToForceCache(ForceType.All, target);
                        isSucceed = this.AddToForceCache(ForceType.Friend, target) || isSucceed;
                    }
                    break;
                }
        }

        // Passing isCallHandler false fills the lists without dispatching any events.
        if (isSucceed && isCallHandler)
        {
            CallUpdateHandler(target.UnitType, false);
        }
    }

    /// <summary>
    /// 范围内删除Actor
    /// </summary>
    /// <param name="target"></param>
    public void RemoveActor(IUnit target, bool isCallHandler = true)
    {
        if (target == null || m_Unit == null || target.Equals(m_Unit))
        {
            return;
        }

        // The unit is removed from all three lists whatever the care type. Update fires if any of
        // the lists held it.
        bool isSucceed = RemoveFromForceCache(ForceType.All, target);
        isSucceed = RemoveFromForceCache(ForceType.Enemy, target) || isSucceed;
        isSucceed = RemoveFromForceCache(ForceType.Friend, target) || isSucceed;

        if (isSucceed && isCallHandler)
        {
            CallUpdateHandler(target.UnitType, false);
        }
    }

    /// <summary>
    /// Any force type other than Friend or Enemy falls back to the list of all targets.
    /// </summary>
    private List<IUnit> GetForceList(ForceType type)
    {
        switch (type)
        {
            case ForceType.All: return m_Targets;
            case ForceType.Friend: return m_Friends;
            case ForceType.Enemy: return m_Enemies;
            default: return m_Targets;
        }
    }

    private bool AddToForceCache(ForceType type, IUnit target)
    {
        List<IUnit> cache = GetForceList(type);
        if (cache != null && !cache.Contains(target))
        {
            cache.Add(target);
            return true;
        }
        return false;
    }

    private bool RemoveFromForceCache(ForceType type, IUnit target)
    {
        List<IUnit> cache = GetForceList(type);
        if (cache != null && cache.Contains(target))
        {
            cache.Remove(target);
            return true;
        }
        return false;
    }
    #endregion

    // 增加到这个列表中的目标会被视为自身的目标
    public void AddShareRangeActor(IUnit actor)
    {
        // The owner is never shared with itself; the comparison is by reference.
        if (actor == m_Unit){ return; }

        if (!m_ShareRangeActors.Contains(actor))
        {
            m_ShareRangeActors.Add(actor);
        }
    }

    public void RemoveShareRangeActor(IUnit actor)
    {
        if (m_ShareRangeActors.Contains(actor))
        {
            m_ShareRangeActors.Remove(actor);
        }
    }

    public void AddShareRangeActor(List<IUnit> actors)
    {
        // The owner is skipped, and the single-actor overload drops duplicates.
        var count = actors.Count;;
        for (int i = 0; i < count; i++)
        {
            if (actors[i] == m_Unit) { continue; }
            this.AddShareRangeActor(actors[i]);
        }
    }
    
    public void RemoveShareRangeActor(List<IUnit> actors)
    {
        var count = actors.Count; ;
        for (int i = 0; i < count; i++)
        {
            if (actors[i] == m_Unit) { continue; }
            this.RemoveShareRangeActor(actors[i]);
        }
    }

    // 目标死亡
    public void DestroyActor(IUnit target)
    {
        // Used when a target dies. It goes through RemoveActor so Update is raised, and it also
        // leaves the share list.
        this.RemoveActor(target);
        if (m_ShareRangeActors.Count > 0 && m_ShareRangeActors.Contains(target))
        {
            m_ShareRangeActors.Remove(target);
        }
    }

    public bool Enabled
    {
        get
        {
            // This reads activeSelf, so it stays true while an inactive parent hides the object.
            return this.gameObject.activeSelf;
        }
        set
        {
            this.gameObject.SetActive(value);
            if (m_Collider != null)
            {
                m_Collider.Enabled = value;
            }

            // Disabling empties the three target lists but keeps share actors. After re-enabling,
            // the lists refill only as new enter events arrive.
            if (!value)
            {
                m_Targets.Clear();
                m_Friends.Clear();
                m_Enemies.Clear();
            }
        }
    }

    /// <summary>
    /// The Update payload is the changed unit's type. isFromShare stops forwarding after one hop,
    /// so two handlers that share each other do not loop.
    /// </summary>
    private void CallUpdateHandler(UnitType type, bool isFromShare)
    {
        DispatchEvent(RangeEventType.Update, type);
        if(!isFromShare && m_ShareRangeActors.Count > 0)
        {
            var count = m_ShareRangeActors.Count;
            for (int i = 0; i < count; i++)
            {
                RangeHandler handler = m_ShareRangeActors[i].GetRangeHandler(this.Type);
                if (handler != null)
                {
                    handler.CallUpdateHandler(type, true);
                }
            }
        }
    }

    public int GetTargetCount(ForceType forceType = ForceType.All, UnitType unitType = UnitType.All)
    {
        List<IUnit> targets = GetTargets(forceType, unitType);
        if (targets != null)
        {
            return targets.Count;
        }
        return 0;
    }

    public int GetEnemyCount(UnitType unitType = UnitType.All)
    {
        return GetTargetCount(ForceType.Enemy, unitType);
    }

    public int GetFriendCount(UnitType unitType = UnitType.All)
    {
        return GetTargetCount(ForceType.Friend, unitType);
    }

    public List<IUnit> GetTargets(ForceType forceType, UnitType unitType = UnitType.All)
    {
        // Share targets are merged without duplicates. For example, [A,B] here and [B,C] from a
        // share handler give [A,B,C]. The result is null only when this handler returns null and
        // no share handler adds anything.
        List<IUnit> targets = GetThisTargets(forceType, unitType);
        if (m_ShareRangeActors.Count > 0)
        {
            var count = m_ShareRangeActors.Count;
            for (int i = 0; i < count; i++)
            {
                RangeHandler handler = m_ShareRangeActors[i].GetRangeHandler(this.Type);
                if (handler != null)
                {
                    List<IUnit> handlerTargets = handler.GetThisTargets(forceType, unitType);
                    if (handlerTargets != null && handlerTargets.Count > 0)
                    {
                        int handlerTargetCount = handlerTargets.Count;
                        for (int j = 0; j < handlerTargetCount; j++)
                        {
                            IUnit actor = handlerTargets[j];
                            if (targets == null)
                            {
                                targets = new List<IUnit>();
                            }
                            if (!targets.Contains(actor))
                            {
                                targets.Add(actor);
                            }
                        }
                    }
                }
            }
        }
        return targets;
    }

    public List<IUnit> GetThisTargets(ForceType forceType, UnitType unitType)
    {
        // A disabled handler reports null. With UnitType.All the result is a copy that may be
        // empty. A filtered query returns null for an empty cache, otherwise a new list that may
        // be empty, so callers must handle both null and empty.
        if (!Enabled) { return null; }
        List<IUnit> cache = GetForceList(forceType);

        if(cache == null)
        {
            return null;
        }

        if (unitType == UnitType.All)
        {
            return cache.ToList();
        }
        else
        {
            if (cache.Count > 0)
            {
                List<IUnit> targets = new List<IUnit>();
                int count = cache.Count;
                for (int i = 0; i < count; i++)
                {
                    IUnit target = cache[i];
                    if (target.UnitType == unitType)
                    {
                        targets.Add(target);
                    }
                }
                return targets;
            }
            else
            {
                return null;
            }
        }
    }

    // 范围类型
    public RangeType Type
    {
        get
        {
            return m_Type;
        }
    }

    /// <summary>
    /// This also removes all event listeners and share actors. With isDestroy false the collider is
    /// only disabled so an Init of the same shape can reuse it; the game object's active state is
    /// not changed.
    /// </summary>
    public void Clear(bool isDestroy = true)
    {
        ClearEventListener();
        m_Targets.Clear();
        m_Friends.Clear();
        m_Enemies.Clear();
        m_ShareRangeActors.Clear();
        m_Unit = null;

        if (m_Collider != null)
        {
            if(isDestroy)
            {
                m_Collider.Destroy();
                m_Collider = null;
            }
            else
            {
                m_Collider.Enabled = false;
            }
        }
    }
}
