/*
 * A resident actor for town visitors. It keeps no view or attack range in any state, ignores
 * FixHp, and always returns to the Visitor state after revival. Init subscribes to visitor speed
 * buff changes and Recover unsubscribes. The shopping count is stored on the VisitorVo, and every
 * change dispatches an event.
 */
using UnityEngine;

public class VisitorActor : ResidentActor
{
    private VisitorVo m_VisitorVo;
    public override void Init(ActorVo vo)
    {
        m_VisitorVo = vo as VisitorVo;
        base.Init(vo);
        Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.AddEventListener(PlayerBuffModelEventType.VisitorSpeedAffect, PlayerBuffUpdateHandler);
    }

    private void PlayerBuffUpdateHandler(IEventListener<PlayerBuffModelEventType> target, object args)
    {
        RefreshFinalPro();
    }

    /// <summary>
    /// Whatever the state, both ranges are cleared, so visitors never detect other units.
    /// </summary>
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
    /// The empty body means hp changes routed through FixHp have no effect.
    /// </summary>
    public override void FixHp(int value)
    {

    }

    /// <summary>
    /// Death works like RiskerActor's, except the actor does not leave a building and asks for no
    /// help. Revival goes to the Visitor state whether or not the actor was inside a building.
    /// </summary>
    protected override void UpdateDeadState()
    {
        if (m_Vo.ProVo.Hp <= 0 && !m_Vo.IsDead)
        {
            if (BattleIndex > 0)
            {
                string name = ColorUtils.SetTextColor(Name, "#FF9900");
                string log = LaMgr.GetLa("Behaviour_DieAndReturn");
                log = StringUtils.ReplaceStr(log, "%name%", name);
                Singleton<BattleManager>.Instance.AddBattleLog(BattleIndex, log);
            }
            m_Vo.IsDead = true;
            Singleton<MapManager>.Instance.RemoveUnitFromOtherRange(this);
            m_ColliderHandler.Enabled = false;
            IdeaStateType = IdeaStateType.FallDown;
            PlayAction(ActionType.ToFallDown, DeadActionCompleteHandler);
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
                IdeaStateType = IdeaStateType.Visitor;
            }
            else
            {
                PlayAction(ActionType.Idle);
                IdeaStateType = IdeaStateType.Visitor;
            }
        }
    }

    /// <summary>
    /// After the fall animation, a still-dead visitor with a Home registers as fallen. Its hp bar
    /// is then set to stay hidden.
    /// </summary>
    protected override void DeadActionCompleteHandler(object[] args)
    {
        if (IsDead)
        {
            if (Home > 0)
            {
                Model<JobModel, BaseModelEvent>.Instance.AddFallDown(Id);
            }
            HpParser.Type = HpBarType.AlwaysHide;
        }
    }

    /// <summary>
    /// True only when the visitor has a Home and the building's iso position lies inside
    /// m_WorkRect.
    /// </summary>
    public override bool IsValidWorkRect(BuildProxy proxy)
    {
        if (Home > 0 && m_WorkRect.Contains(proxy.IsoPosition))
        {
            return true;
        }
        return false;
    }

    public int VisitorShoppingCount
    {
        get { return m_VisitorVo.ShoppingCount; }
        // Every assignment dispatches VisitorShoppingEnough, even when the value does not change.
        set
        {
            m_VisitorVo.ShoppingCount = value;
            DispatchEvent(ActorProType.VisitorShoppingEnough);
        }
    }

    #region Pro

    /// <summary>
    /// Same formula as the resident speed, but with the VisitorMoveSpeed player buff; the ratio is
    /// clamped to at least 0.1.
    /// </summary>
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
    /// Base plus the flat buff, times an unclamped ratio that includes the VisitorShoppingSpeed
    /// player buff.
    /// </summary>
    public override float ShoppingSpeed
    {
        get
        {
            var baseSpeed = ProVo.MoveSpeed + GetBuffFixPro(ActorProType.ShoppingSpeed);
            var ratio = 1f + GetBuffFixRatePro(ActorProType.ShoppingSpeed) + Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.GetProFixRate(PlayerBuffType.VisitorShoppingSpeed);
            return baseSpeed * ratio;
        }
    }

    #endregion

    public VisitorVo VisitorVo
    {
        get { return m_VisitorVo; }
    }

    public override void Recover()
    {
        Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.RemoveEventListener(PlayerBuffModelEventType.VisitorSpeedAffect, PlayerBuffUpdateHandler);
        base.Recover();
    }
}
