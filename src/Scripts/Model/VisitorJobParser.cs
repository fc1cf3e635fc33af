/// <summary>
/// 酒店解析器：酒店连通的城镇(JobTask)按好感度冷却派出游客巴士；读档时恢复在途的游客团
/// </summary>
public class VisitorJobParser : IJobParser
{
    /// <summary>
    /// The hotel building; its Id also keys the visitor group in VisitorModel.
    /// </summary>
    private BuildProxy m_Proxy;

    public void Init(BuildProxy proxy)
    {
        m_Proxy = proxy;
        m_Proxy.AddEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
        // These are VisitorModel-wide events, so every hotel parser receives them and filters by
        // its own Id.
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.RemoveVisitorGroup, RemoveVisitorGroupHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.AddEventListener(VisitorModelEventType.ExploreComplete, ExploreCompleteHandler);

        // An existing group for this hotel has its bus and visitors rebuilt on the map.
        VisitorGroupVo group = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorGroupVo(m_Proxy.Id);
        if (group != null)
        {
            CreateGroupActors(group);
        }
        UpdateJobState();
    }

    public JobType GetJobType()
    {
        return JobType.Visitor;
    }

    /// <summary>
    /// 没有游客团且冷却结束时，从连通的城镇来一车游客
    /// </summary>
    public void UpdateJobState()
    {
        // Nothing happens while the cooldown runs; its completion handler calls this method again.
        if (m_Proxy == null || !m_Proxy.IsValid || m_Proxy.IsCoolTimeRunning)
        {
            return;
        }
        VisitorModel model = Model<VisitorModel, VisitorModelEventType>.Instance;
        int town = m_Proxy.Vo.JobTask;
        // Nothing is sent when there is no connected town (0), the town is locked, or a group is
        // already out.
        if (town <= 0 || !model.IsUnlock(town) || model.HasVisitorGroup(m_Proxy.Id))
        {
            return;
        }
        // An EndTime still in the future restarts the countdown instead of sending a bus.
        if (m_Proxy.EndTime > Singleton<TimerHeap>.Instance.Timestamp)
        {
            m_Proxy.StartCoolTime();
            return;
        }
        CreateGroupActors(model.CreateVisitorGroupVo(m_Proxy.Id, town));
    }

    private void CreateGroupActors(VisitorGroupVo group)
    {
        // The bus is added only if it is not already a map unit, so rebuilding a group creates no
        // duplicate.
        if (!Singleton<MapManager>.Instance.HasUnit(group.Bus.Id))
        {
            VisitorBusActor bus = Singleton<PoolManager>.Instance.Impl<VisitorBusActor>();
            bus.Init(group.Bus);
            Singleton<MapManager>.Instance.AddUnit(bus, true);
            FreeActor(bus);
        }
        // 已下车且未回到车上的游客
        for (int i = 0; i < group.Visitors.Count; i++)
        {
            VisitorVo vo = group.Visitors[i];
            // Skips ids in the bus's EntryActors or LeaveActors, and any that are already on the
            // map.
            if (!group.Bus.EntryActors.Contains(vo.Id) && !group.Bus.LeaveActors.Contains(vo.Id) && !Singleton<MapManager>.Instance.HasUnit(vo.Id))
            {
                FreeActor(Model<VisitorModel, VisitorModelEventType>.Instance.CreateVisitor(vo));
            }
        }
    }

    private void FreeActor(BaseActor actor)
    {
        // An actor recorded inside a building is put back in and hidden; if that building is gone,
        // the record is cleared and the actor stays visible.
        if (actor.EntryBuildId > 0)
        {
            BuildProxy build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(actor.EntryBuildId);
            if (build != null)
            {
                build.Entry(actor.Id);
                actor.Visible = false;
            }
            else
            {
                actor.EntryBuildId = 0;
            }
        }
        // Called in every case, after any entry is restored.
        actor.FreeActor();
    }

    private void RemoveVisitorGroupHandler(IEventListener<VisitorModelEventType> target, object args)
    {
        VisitorGroupVo group = args as VisitorGroupVo;
        // Groups of other hotels, and events that arrive after Recover, are ignored.
        if (m_Proxy == null || group == null || group.Id != m_Proxy.Id)
        {
            return;
        }
        TownVo town = Model<VisitorModel, VisitorModelEventType>.Instance.GetTownVo(group.FromTown);
        // The cooldown depends on the origin town's friendship, and a missing town counts as 0.
        // Example: now 50 and a cool time of 120 mean the next bus may come at 170.
        float coolTime = Model<VisitorModel, VisitorModelEventType>.Instance.GetVisitorCoolTime(town != null ? town.Friendship : 0);
        float now = Singleton<TimerHeap>.Instance.Timestamp;
        m_Proxy.SetCoolTime(now, now + coolTime);
    }

    // 首个城镇打通时先连上酒店、后解锁：解锁后再派车
    private void ExploreCompleteHandler(IEventListener<VisitorModelEventType> target, object args)
    {
        UpdateJobState();
    }

    private void CoolTimeCompleteHandler(IEventListener<BuildUpdateType> target, object args)
    {
        UpdateJobState();
    }

    // 酒店没有居民工作
    public void TakeJob(long actorId)
    {
    }

    public void AbandonJob(long actorId)
    {
    }

    public bool HasAnyValidJob(long actorId)
    {
        return false;
    }

    public void ExecuteJobTask(long actorId)
    {
        UpdateJobState();
    }

    public void SetJobTask(int id)
    {
        m_Proxy.Vo.JobTask = id;
        // The connection event is sent before the refresh, so listeners see the new town.
        m_Proxy.DispatchEvent(BuildUpdateType.HotelConnectionUpdate);
        UpdateJobState();
    }

    public void ClearJobTask()
    {
        m_Proxy.Vo.JobTask = 0;
        // No refresh follows; with JobTask 0, UpdateJobState would return early anyway.
        m_Proxy.DispatchEvent(BuildUpdateType.HotelConnectionUpdate);
    }

    public void Impl()
    {
    }

    public void Recover()
    {
        if (m_Proxy != null)
        {
            m_Proxy.RemoveEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
        }
        // The model listeners are removed even when m_Proxy is null.
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.RemoveVisitorGroup, RemoveVisitorGroupHandler);
        Model<VisitorModel, VisitorModelEventType>.Instance.RemoveEventListener(VisitorModelEventType.ExploreComplete, ExploreCompleteHandler);
        m_Proxy = null;
    }
}
