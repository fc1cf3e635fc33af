/*
 * Runs a single buff instance. Init binds the BuffVo to its config and, for timed buffs, registers
 * with the update manager. OnUpdate counts LeftTime down, unregisters, then dispatches Complete
 * once LeftTime reaches zero. Buffs whose config Time is 0 or below never tick. Recover
 * unregisters, drops listeners and releases both references before pooling.
 */
using System.Collections.Generic;

/// <summary>
/// 单个Buff：计时，到时派发Complete
/// </summary>
public class BuffParser : EventListener<BuffUpdateType>, IPoolInstance, IUpdate
{
    private BuffVo m_Vo;
    private Actor.BuffConfigLO m_Lo;

    public void Init(BuffVo vo)
    {
        m_Vo = vo;
        m_Lo = Actor.BuffConfigLO.Get(vo.BaseId);
        // A remaining time above zero is kept so a restored buff resumes; only a spent or fresh vo
        // restarts at the full duration.
        if (m_Lo.Time > 0 && m_Vo.LeftTime <= 0)
        {
            m_Vo.LeftTime = m_Lo.Time;
        }
        if (m_Lo.Time > 0)
        {
            Singleton<UpdateManager>.Instance.AddHandler(this);
        }
    }

    public void OnUpdate(float deltaTime)
    {
        if (m_Vo == null) return;
        m_Vo.LeftTime -= deltaTime;
        if (m_Vo.LeftTime <= 0)
        {
            Singleton<UpdateManager>.Instance.RemoveHandler(this);
            DispatchEvent(BuffUpdateType.Complete);
        }
    }

    public long Id { get { return m_Vo.Id; } }
    public int BaseId { get { return m_Vo.BaseId; } }
    public string Tag { get { return m_Lo.Tag ?? ""; } }
    public BuffVo Vo { get { return m_Vo; } }
    public Actor.BuffConfigLO Lo { get { return m_Lo; } }

    public bool ContainsProAffect(ActorProType type)
    {
        return (m_Lo.ProFix != null && m_Lo.ProFix.ContainsKey(type)) || (m_Lo.ProFixRate != null && m_Lo.ProFixRate.ContainsKey(type));
    }

    public string GetDesc(bool fillColor = true)
    {
        string desc = m_Lo.Name;
        if (m_Lo.Time > 0)
        {
            // Remaining seconds round up, so 2.1 seconds left shows as 3s.
            desc += " " + UnityEngine.Mathf.CeilToInt(m_Vo.LeftTime) + "s";
        }
        if (!fillColor) return desc;
        string color = m_Lo.EffectType == GainType.Bad ? "#FF4A4A" : "#5CD65C";
        return "<color=" + color + ">" + desc + "</color>";
    }

    public void Impl() { }

    public void Recover()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        ClearEventListener();
        m_Vo = null;
        m_Lo = null;
    }
}
