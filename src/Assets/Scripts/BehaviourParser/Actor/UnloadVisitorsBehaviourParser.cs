/*
 * Unloads a visitor bus. Execute finds the visitor group for the bus's hotel and adds friendship
 * with the group's home town. For each visitor not yet on the map, it creates a hidden, locked
 * actor at the bus, moves it from the bus into the entry building and schedules DelayExitHome.
 * Each timed exit frees one visitor and lowers m_VisitorAmount, and the last one completes the
 * behaviour. Timer ids are kept so Recover can cancel pending exits.
 */
using System.Collections.Generic;

/// <summary>
/// 下游客
/// </summary>
public class UnloadVisitorsBehaviourParser : BaseActorBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Actor.UnitType == UnitType.VisitorBus)
        {
            return true;
        }
        return false;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }

        base.Execute();
        m_Timers.Clear();
        
        VisitorBusActor actor = m_Actor as VisitorBusActor;
        if (actor != null)
        {
            VisitorGroupVo groupVo = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(actor.BusVo.Hotel);

            if (groupVo == null)
            {
                // Without a group the bus unit is removed from the map and Execute returns.
                Singleton<MapManager>.Instance.RemoveUnit(actor, true);
                return;
            }
            
            //增加好感度
            Model<VisitorModel, VisitorModelEventType>.Instance.AddFriendship(groupVo.FromTown,
                Model<VisitorModel, VisitorModelEventType>.Instance.AddFriendshipPerVisit);

            // The group's Id is used as the building id for the entry building.
            BuildProxy entryBuild = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(groupVo.Id);
            
            if (groupVo.Visitors.Count > 0)
            {
                int visitorAmount = groupVo.Visitors.Count;
                m_VisitorAmount = 0;
                for (int i = 0; i < visitorAmount; i++)
                {
                    VisitorVo vo = groupVo.Visitors[i];
                    // Visitors already on the map are skipped, so they are not created twice and
                    // get no exit timer.
                    if (!Singleton<MapManager>.Instance.HasUnit(vo.Id))
                    {
                        vo.Position = m_Actor.Position;
                        vo.EntryBuildId = entryBuild.Id;
                        VisitorActor visitorActor = Model<VisitorModel, VisitorModelEventType>.Instance.CreateVisitor(vo);
                        visitorActor.Visible = false;
                        visitorActor.LockActor();
                        actor.BusVo.EntryActors.Remove(vo.Id);

                        entryBuild.Entry(visitorActor.Id);
                        
                        //一个一个延时下车
                        m_VisitorAmount++;
                        // Delays use the loop index, so with three visitors the exits come at 0.5,
                        // 1.0 and 1.5 seconds, and a skipped visitor leaves its slot empty.
                        uint timeId = Singleton<TimerHeap>.Instance.CallLater(IntervalTime * (i + 1), DelayExitHome, visitorActor);
                        m_Timers.Add(timeId);
                    }
                }

                // If every visitor was already on the map nothing was scheduled, so the behaviour
                // completes here.
                if (m_VisitorAmount <= 0)
                {
                    Complete();
                }
            }
            else
            {
                Complete();
            }
        }
        else
        {
            BreakOff();
        }
    }
    
    /// <summary>
    /// 延时下车
    /// </summary>
    private void DelayExitHome(VisitorActor actor)
    {
        BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.Home);
        if (build != null)
        {
            build.Exit(actor.Id);
        }
        
        actor.EntryBuildId = 0;
        actor.FreeActor();

        // When the count reaches zero the last scheduled visitor has exited and the unload
        // completes.
        m_VisitorAmount--;
        if (m_VisitorAmount <= 0)
        {
            Complete();
        }
    }

    protected override void Complete()
    {
        m_Timers.Clear();
        base.Complete();
    }

    public override void Recover()
    {
        if (m_Timers.Count > 0)
        {
            for (int i = 0; i < m_Timers.Count; i++)
            {
                Singleton<TimerHeap>.Instance.RemoveTimer(m_Timers[i]);
            }
            
            m_Timers.Clear();
        }
        
        base.Recover();
    }

    /// <summary>
    /// 下车时间
    /// </summary>
    private const float IntervalTime = 0.5f;
    
    private int m_VisitorAmount;

    private List<uint> m_Timers = new List<uint>();
}
