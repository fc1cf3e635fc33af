/// <summary>
/// 洞穴解析器：洞穴所在区块可见后按冷却一波一波刷出野怪（CaveModel.SpawnCaveEnemies）
/// </summary>
public class CaveJobParser : IJobParser
{
    /// <summary>
    /// The building this parser drives; it is null after Recover, which turns UpdateJobState into a
    /// no-op.
    /// </summary>
    private BuildProxy m_Proxy;

    public void Init(BuildProxy proxy)
    {
        m_Proxy = proxy;
        // Each finished countdown spawns a wave and then starts the next countdown.
        m_Proxy.AddEventListener(BuildUpdateType.CoolTimeComplete, CoolTimeCompleteHandler);
        UpdateJobState();
    }

    public JobType GetJobType()
    {
        return JobType.Cave;
    }

    /// <summary>
    /// 区块可见时开始（或继续）刷怪倒计时
    /// </summary>
    public void UpdateJobState()
    {
        if (m_Proxy == null || !IsActive() || m_Proxy.IsCoolTimeRunning)
        {
            return;
        }
        // A positive EndTime means a countdown was already set, so the timer is restarted on it;
        // with no EndTime a new wave countdown is set.
        if (m_Proxy.EndTime > 0)
        {
            m_Proxy.StartCoolTime();
        }
        else
        {
            StartNextWave();
        }
    }

    private bool IsActive()
    {
        // The cave is inactive while it is being dismantled or while its map position is still
        // unknown.
        return !m_Proxy.IsDismantling && !Singleton<MapManager>.Instance.IsUnknown(m_Proxy.IsoPosition);
    }

    private void StartNextWave()
    {
        Map.CaveRuleLO ruleLo = Model<CaveModel, CaveModelEventType>.Instance.GetCaveLo();
        // With no cave rule, or an EnemySpawnCD of zero or less, no countdown is set and so no
        // further wave comes.
        if (ruleLo != null && ruleLo.EnemySpawnCD > 0)
        {
            float now = Singleton<TimerHeap>.Instance.Timestamp;
            // Example: now 100 and an EnemySpawnCD of 30 give a countdown from 100 to 130.
            m_Proxy.SetCoolTime(now, now + ruleLo.EnemySpawnCD);
        }
    }

    private void CoolTimeCompleteHandler(IEventListener<BuildUpdateType> target, object args)
    {
        // If the cave is inactive when the countdown ends, nothing spawns and no new countdown is
        // set.
        if (IsActive())
        {
            Model<CaveModel, CaveModelEventType>.Instance.SpawnCaveEnemies(m_Proxy);
            StartNextWave();
        }
    }

    // 洞穴没有居民工作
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

    /// <summary>
    /// 区块状态变化（CaveModel）时刷新
    /// </summary>
    public void ExecuteJobTask(long actorId)
    {
        UpdateJobState();
    }

    public void SetJobTask(int id)
    {
        m_Proxy.Vo.JobTask = id;
    }

    public void ClearJobTask()
    {
        // Only stops the countdown; the stored JobTask id is kept.
        m_Proxy.StopCoolTime();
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
        m_Proxy = null;
    }
}
