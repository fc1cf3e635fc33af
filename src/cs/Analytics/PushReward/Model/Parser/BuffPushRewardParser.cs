/*
 * Tracks whether one configured rewarded-ad push can be offered right now, and grants a random
 * player buff when its ad finishes. Init stores the per-player record and looks up its config.
 * Start then lets the subclass subscribe to its events, joins the late-update loop and runs a
 * first evaluation. TriggerHandler caches the unlock-and-trigger result, and UpdateValid combines
 * that cache with the start time and cooldown, firing Update only when validity flips. The ad
 * callback, WriteRewards and Skip all end in StartCoolTime, which moves the cooldown forward;
 * Recover undoes the registrations and clears all state.
 */
using System;
using UnityEngine;
using Player;

/// <summary>
/// Version:1.0.0
/// Descript:激励广告-奖励玩家buff的推送基类
/// 满足触发条件、已解锁、已到开始时间且不在冷却中时推送有效；
/// 点击后播放视频，成功则从随机池中给一个玩家buff并进入冷却（一次性推送则不再出现）。
/// </summary>
public abstract class BuffPushRewardParser : EventListener<PushRewardModelEventType>, IPushRewardParser, IForceLateUpdate, IMonoHandler
{
    /// <summary>
    /// Per-player record; EndCoolTime on it is written here, so cooldown progress lives in this
    /// object, not in the config.
    /// </summary>
    protected PushRewardVo m_Vo;
    protected PushRewardConfigLO m_Lo;

    /// <summary>
    /// Cached unlock-and-trigger result, refreshed only by TriggerHandler, so per-frame checks
    /// re-test time but never re-run the conditions.
    /// </summary>
    private bool m_IsTrigger;
    /// <summary>
    /// Last validity published through Update; comparing against it keeps repeated checks from
    /// re-dispatching.
    /// </summary>
    private bool m_IsValid;

    #region override
    /// 关心的事件
    protected abstract void AddCareEventListeners();

    protected abstract void RemoveCareEventListeners();

    /// 是否满足推送条件
    protected abstract bool IsTrigger(object args = null);

    protected virtual void Start()
    {
        AddCareEventListeners();
        Singleton<UpdateManager>.Instance.AddHandler(this);
        TriggerHandler(null);
    }
    #endregion

    public void Init(PushRewardVo vo)
    {
        m_Vo = vo;
        m_Lo = PushRewardConfigLO.Get(vo.Id);
        Start();
    }

    /// <summary>
    /// Entry point for re-evaluation; args are passed through unchanged to the subclass's
    /// IsTrigger.
    /// </summary>
    protected void TriggerHandler(object args)
    {
        m_IsTrigger = IsUnlock() && IsTrigger(args);
        UpdateValid();
    }

    private bool IsUnlock()
    {
        // An empty condition counts as unlocked; otherwise Run's result is unboxed to bool, which
        // throws if Run returns anything but a bool.
        return string.IsNullOrEmpty(m_Lo.UnlockCondition) || (bool)Singleton<ExpressionManager>.Instance.Run(m_Lo.UnlockCondition);
    }

    private bool IsTimeReady()
    {
        float now = Singleton<TimerHeap>.Instance.Timestamp;
        return now >= m_Lo.StartTime && now >= m_Vo.EndCoolTime;
    }

    private void UpdateValid()
    {
        bool valid = m_IsTrigger && IsTimeReady();
        if (valid != m_IsValid)
        {
            m_IsValid = valid;
            DispatchEvent(PushRewardModelEventType.Update, this);
        }
    }

    /// 进入冷却，一次性推送则永久失效
    private void StartCoolTime()
    {
        // Once sets the end to float.MaxValue, so no finite timestamp passes IsTimeReady again.
        m_Vo.EndCoolTime = m_Lo.TriggerType == PushRewardType.Once ? float.MaxValue : Singleton<TimerHeap>.Instance.Timestamp + m_Lo.CoolTime;
        UpdateValid();
    }

    public void OnLateUpdate(float deltaTime)
    {
        // Runs only while triggered, so a cooldown ending or StartTime arriving makes the push
        // valid without any event.
        if (m_IsTrigger)
        {
            UpdateValid();
        }
    }

    public virtual void ClickHandler()
    {
        if (m_IsValid)
        {
            Model<AdModel, AdModelEventType>.Instance.PlayVideo(AdvertisingCallback, m_Lo.AdStageType);
        }
    }

    private void AdvertisingCallback(bool result, object args)
    {
        if (result)
        {
            WriteRewards(1);
        }
    }

    /// 从随机池中给一个buff，倍率作用于持续时间
    public virtual void WriteRewards(float factor = 1)
    {
        // Checked again because validity can change while the ad plays; if it did, neither a buff
        // nor a cooldown is applied.
        if (!m_IsValid)
        {
            return;
        }
        if (m_Lo.RandomStore != null && m_Lo.RandomStore.Count > 0)
        {
            int buffId = RandomUtils.GetRandomElm(m_Lo.RandomStore);
            PlayerBuffConfigLO buffLo = PlayerBuffConfigLO.Get(buffId);
            long now = UnbiasedTime.Instance.Now().Ticks;
            PlayerBuffVo vo = new PlayerBuffVo();
            vo.Id = buffId;
            vo.StartTime = now;
            // Ticks are 100 ns, so there are 10,000,000 per second: Time 30 with factor 2 gives 60
            // s, or 600,000,000 ticks. Convert.ToInt64 rounds half to even, so 2.5 becomes 2.
            vo.EndTime = now + Convert.ToInt64(buffLo.Time * factor) * 10000000;
            vo.Factor = factor;
            Model<PlayerBuffModel, PlayerBuffModelEventType>.Instance.AddBuff(vo);
        }
        // The cooldown starts even when the pool is null or empty and no buff was given.
        StartCoolTime();
    }

    /// 玩家放弃本次推送
    public void Skip()
    {
        if (m_IsValid)
        {
            StartCoolTime();
        }
    }

    public int Id { get { return m_Vo.Id; } }

    public PushRewardConfigLO Lo { get { return m_Lo; } }

    public bool IsValid { get { return m_IsValid; } }

    public virtual void Impl()
    {
    }

    public virtual void Recover()
    {
        // This guard skips unregistering when Init never ran or Recover already did.
        if (m_Lo != null)
        {
            RemoveCareEventListeners();
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
        }
        m_Vo = null;
        m_Lo = null;
        m_IsTrigger = false;
        m_IsValid = false;
        // This also drops outside listeners for Update, so they must subscribe again after the
        // next Init.
        ClearEventListener();
    }
}
