/*
 * Staggers the actors of one exploration party before they set off. Only actors with a positive
 * BattleIndex are valid. Execute looks up the battle parser and schedules Complete after a delay
 * based on the actor's place in the fighter list. Complete writes an on-the-way entry to the
 * battle log, while Stop and BreakOff cancel the timer and reset IdeaStateType.
 */
using System;
using UnityEngine;

/// <summary>
/// 组队去探险
/// </summary>
public class TeamGoBehaviourParser : BaseActorBehaviourParser
{
    public override bool IsValid()
    {
        if (m_Actor.BattleIndex > 0)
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
        
        IBattleParser parser = Singleton<BattleManager>.Instance.GetParser(m_Actor.BattleIndex);
        if (parser != null)
        {
            int fighterBattlePos = parser.Config.Fighters.IndexOf(m_Actor.Id);
            // The delay is the index times WaitTime, so the third fighter (index 2) waits 0.6
            // seconds and the first sets off at once.
            m_TimeId = Singleton<TimerHeap>.Instance.CallLater(fighterBattlePos * WaitTime, Complete);
        }
        else
        {
            BreakOff();
        }
    }

    private void ClearTimer()
    {
        if (m_TimeId > 0)
        {
            Singleton<TimerHeap>.Instance.RemoveTimer(m_TimeId);
            m_TimeId = 0;
        }
    }

    public override void BreakOff()
    {
        ClearTimer();
        
        m_Vo.IdeaStateType = IdeaStateType.Reset;
        base.BreakOff();
    }

    public override void Stop()
    {
        ClearTimer();
        
        m_Vo.IdeaStateType = IdeaStateType.Reset;
        base.Stop();
    }

    protected override void Complete()
    {
        // Complete is called by the timer, which has already fired, so the id is only zeroed and
        // not removed.
        m_TimeId = 0;

        string desc = LaMgr.GetLa("Explore_Pop_OnTheWay");
        desc = StringUtils.ReplaceStr(desc, "%name%", ColorUtils.SetTextColor(m_Actor.Name,"#FF9900"));
        Singleton<BattleManager>.Instance.AddBattleLog(m_Actor.BattleIndex, desc);
        
        base.Complete();
    }

    public override void Recover()
    {
        ClearTimer();
        
        base.Recover();
    }

    /// <summary>
    /// 同时到达
    /// </summary>
    private uint m_TimeId;

    /// <summary>
    /// 等待时间
    /// </summary>
    private const float WaitTime = 0.3f;
}
