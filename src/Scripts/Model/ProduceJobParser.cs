/*
 * Drives a production building as a job for one worker at a time. While no worker holds the job
 * and IsJobValid passes, the building is listed in JobModel's produce job cache; otherwise it is
 * removed from it. A worker takes the job, then ExecuteJobTask uses up the input, stores the
 * product, writes rewards and starts the cooldown, and AbandonJob frees the slot. The cooldown's
 * completion event and every state change end in UpdateJobState, which keeps the cache in step.
 */
using System.Collections.Generic;

/// <summary>
/// 生产工作解析器：建筑按当前生产任务(JobTask)提供工作，完成时产出物品与奖励，之后进入冷却
/// </summary>
public class ProduceJobParser : IJobParser
{
    private BuildProxy m_Proxy;
    /// <summary>
    /// Actor id holding the job; 0 means the job is free.
    /// </summary>
    private long m_WorkerId;

    public void Init(BuildProxy proxy)
    {
        m_Proxy = proxy;
        m_Proxy.AddEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
        // A cooldown ending in the future is resumed; a past EndTime is ignored, so the job is
        // available at once.
        if (m_Proxy.EndTime > Singleton<TimerHeap>.Instance.Timestamp)
        {
            m_Proxy.StartCoolTime();
        }
        UpdateJobState();
    }

    public JobType GetJobType()
    {
        return JobType.Produce;
    }

    /// <summary>
    /// 有空闲工作时登记到工作缓存，否则移除
    /// </summary>
    public void UpdateJobState()
    {
        if (m_Proxy == null)
        {
            return;
        }
        // A held job is removed from the cache even when it is valid, so no second worker picks it
        // up.
        if (m_WorkerId <= 0 && IsJobValid())
        {
            Model<JobModel, BaseModelEvent>.Instance.AddJobCache(JobType.Produce, m_Proxy);
        }
        else
        {
            Model<JobModel, BaseModelEvent>.Instance.RemoveJobCache(JobType.Produce, m_Proxy);
        }
    }

    /// <summary>
    /// The job is valid only when all of these hold: the building is valid, it is not cooling down,
    /// and it has a positive JobTask whose config exists and is unlocked. A task that produces an
    /// item also needs room in the store, so 3 of 4 passes and 4 of 4 fails.
    /// </summary>
    private bool IsJobValid()
    {
        if (!m_Proxy.IsValid || m_Proxy.IsCoolTimeRunning || m_Proxy.Vo.JobTask <= 0)
        {
            return false;
        }
        Actor.ProduceConfigLO lo = Actor.ProduceConfigLO.Get(m_Proxy.Vo.JobTask);
        if (lo == null || !Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(lo.id))
        {
            return false;
        }
        // 产出物品时仓库需有空位
        return lo.ProduceItem <= 0 || m_Proxy.StoreCapacity < m_Proxy.StoreCapacityMax;
    }

    public void TakeJob(long actorId)
    {
        m_WorkerId = actorId;
        UpdateJobState();
    }

    public void AbandonJob(long actorId)
    {
        // Only the current holder can release the job; other ids are ignored.
        if (m_WorkerId == actorId)
        {
            m_WorkerId = 0;
            UpdateJobState();
        }
    }

    public bool HasAnyValidJob(long actorId)
    {
        // A job held by another worker is refused, while the holder itself still passes.
        if (m_WorkerId > 0 && m_WorkerId != actorId)
        {
            return false;
        }
        // 指派了工人的建筑只由指派的工人工作
        List<long> binds = m_Proxy.BindWorkers;
        // An empty bind list lets any worker take the job.
        if (binds.Count > 0 && !binds.Contains(actorId))
        {
            return false;
        }
        return IsJobValid();
    }

    /// <summary>
    /// 接了工作的工人完成生产；其他情况（如修理完成）只刷新工作状态
    /// </summary>
    public void ExecuteJobTask(long actorId)
    {
        Actor.ProduceConfigLO lo = Actor.ProduceConfigLO.Get(m_Proxy.Vo.JobTask);
        // Only the holder completes production; calls with actor 0 or another id just refresh the
        // cache state.
        if (actorId > 0 && actorId == m_WorkerId && lo != null && m_Proxy.IsValid)
        {
            IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(actorId);
            // Input is removed only if the actor is found on the map; production still goes ahead
            // when it is not.
            if (actor != null && lo.NeedItem > 0 && lo.NeedItemAmount > 0)
            {
                actor.RemoveItemFromPackage(lo.NeedItem, lo.NeedItemAmount);
            }
            if (lo.ProduceItem > 0)
            {
                m_Proxy.AddItemToStore(Model<ItemModel, BaseModelEvent>.Instance.GetNewItemVoDate(lo.ProduceItem, 1));
            }
            if (lo.Rewards != null && lo.Rewards.Count > 0)
            {
                Model<RewardModel, BaseModelEvent>.Instance.GetRewardList(lo.Rewards).WriteIn(actorId);
            }
            if (lo.Cooldown > 0)
            {
                float now = Singleton<TimerHeap>.Instance.Timestamp;
                // Example: a Cooldown of 60 at timestamp 200 runs until 260, and IsJobValid fails
                // throughout.
                m_Proxy.SetCoolTime(now, now + lo.Cooldown);
            }
        }
        // m_WorkerId is not cleared here, so the building stays out of the cache until AbandonJob
        // runs.
        UpdateJobState();
    }

    public void SetJobTask(int id)
    {
        m_Proxy.Vo.JobTask = id;
        UpdateJobState();
    }

    public void ClearJobTask()
    {
        m_Proxy.Vo.JobTask = 0;
        UpdateJobState();
    }

    private void CoolTimeCompleteHandler(IEventListener<BuildUpdateType> target, object args)
    {
        UpdateJobState();
    }

    public void Impl()
    {
    }

    public void Recover()
    {
        if (m_Proxy != null)
        {
            m_Proxy.RemoveEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
            // Also removes the cache entry, so a pooled parser leaves nothing listed for the old
            // building.
            Model<JobModel, BaseModelEvent>.Instance.RemoveJobCache(JobType.Produce, m_Proxy);
        }
        m_Proxy = null;
        m_WorkerId = 0;
    }
}
