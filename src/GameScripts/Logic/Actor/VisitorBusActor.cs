/*
 * A bus that carries one visitor group, identified by its Hotel id. Leaving visitors are parented
 * under the bus and hidden. Once as many have boarded as the group has visitors, the bus
 * dispatches the leave-town event. It has no ranges or equipment skin. Any FixHp call empties its
 * hp, and its death removes the whole visitor group.
 */
using UnityEngine;

public class VisitorBusActor : BaseActor
{
    private VisitorBusVo m_BusVo;
    public override void Init(ActorVo vo)
    {
        m_BusVo = vo as VisitorBusVo;
        base.Init(vo);
        // RefreshFinalPro is overridden empty here, so the bus keeps the properties from its vo.
        RefreshFinalPro();
        m_HpParser.Init(this, HpBarType.UnFlush, m_Root, new Vector3(-0.188f, 0, -0.011f), MapType.FriendForceHpColor);
        m_Root.name = "Bus:" + vo.Id;
        Scale = 0.25f;
        m_Root.position = vo.Position;
    }

    protected override IActorSkin GetActorSkin()
    {
        var skin = Singleton<PoolManager>.Instance.Impl<VehicleActorSkin>();
        skin.Init(m_Vo.SkinVo, PrefabSubFolderName.ActorSkinRoots, m_Root);
        skin.Layer = 10;
        return skin;
    }

    /// <summary>
    /// Unknown units and ids already boarded are ignored. Example: for a group of 3 visitors, the
    /// third distinct boarding dispatches VisitorBusLeaveTown.
    /// </summary>
    public void EntryToLeave(long id)
    {
        IUnit unit = Singleton<MapManager>.Instance.GetUnit(id);
        if (unit != null && !m_BusVo.LeaveActors.Contains(id))
        {
            m_BusVo.LeaveActors.Add(id);
            unit.DisplayObject.transform.SetParent(m_Root);
            unit.Visible = false;
            VisitorGroupVo vo = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(m_BusVo.Hotel);
            if (m_BusVo.LeaveActors.Count >= vo.Visitors.Count)
            {
                DispatchEvent(ActorProType.VisitorBusLeaveTown);
            }
        }
    }

    public override void UpdateRange()
    {
        if (m_AttackRangeHandler != null) m_AttackRangeHandler.Clear(true);
        if (m_ViewRangeHandler != null) m_ViewRangeHandler.Clear(true);
    }

    public override bool isCareUnitRemove
    {
        get { return false; }
    }

    /// <summary>
    /// True if the id appears in either the entry list or the leave list.
    /// </summary>
    public bool IsEntry(long id)
    {
        if (m_BusVo.EntryActors.Contains(id))
        {
            return true;
        }
        if (m_BusVo.LeaveActors.Contains(id))
        {
            return true;
        }
        return false;
    }

    protected override void UpdateEquipSkin()
    {

    }

    #region Pro

    protected override void RefreshFinalPro()
    {
    }

    public override float MoveSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.MoveSpeed);
            var ratio = Mathf.Clamp((1f + GetBuffFixRatePro(ActorProType.MoveSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.VisitorMoveSpeed)) * SpeedRate, 0.1f, int.MaxValue);
            return baseSpeed * ratio;
        }
    }

    /// <summary>
    /// The passed value is ignored. The base always receives -HpMax, the full hp amount.
    /// </summary>
    public override void FixHp(int value)
    {
        base.FixHp(-m_Vo.ProVo.HpMax);
    }

    /// <summary>
    /// Runs only once per death. It locks the actor and removes the bus's visitor group from
    /// VisitorModel.
    /// </summary>
    protected override void UpdateDeadState()
    {
        if (m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
        {
            m_Vo.IsDead = true;
            m_ColliderHandler.Enabled = false;
            LockActor();
            Singleton<LogMgr>.Instance.Log("【" + m_Vo.Name + m_Vo.Id + "】已经死亡。 Hotel:", m_BusVo.Hotel);
            Model<VisitorModel, VisitorModelEventType>.Instance.RemoveVisitorGroup(m_BusVo.Hotel, true);
        }
    }

    #endregion

    public VisitorBusVo BusVo
    {
        get { return m_BusVo; }
    }
}
