/*
 * Drives an actor's Animator by action type and calls a one-shot callback when the action reaches
 * its trigger point. Init redirects every animation event in the controller's clips to
 * TriggerPoint. PlayAction stores the callback and its arguments, then plays the state named after
 * the ActionType. The callback runs once, from an animation event or, failing that, from Update
 * when layer 0 reaches the end of its current state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class ActorActionHandler : MonoBehaviour
{
    private Action<object[]> m_TriggerHandler;
    private object[] m_Args;
    private ActionType m_ActionType;
    private float m_SpeedRate = 1.0f;

    private string m_CurActionStr;

    private Animator m_Animator;

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        m_Animator = this.transform.GetComponent<Animator>();
        foreach (var action in m_Animator.runtimeAnimatorController.animationClips)
        {
            var events = action.events;
            foreach (var ev in events)
            {
                ev.functionName = "TriggerPoint";               // 统一改为调用TriggerPoint
            }
            // The edited event array is assigned back so that the clip uses the new function name.
            action.events = events;
        }
        m_Animator.Rebind();

        ClearHandler();

        // After ClearHandler resets the rate to 1, this pushes it onto the Animator.
        this.SpeedRate = SpeedRate;     // 设置速度
    }

    /// <summary>
    /// 事件触发方法
    /// </summary>
    private void TriggerPoint(int eventTag)
    {
        if (this.m_TriggerHandler != null)
        {
            // The handler is cleared before it is invoked, so it fires only once and a new handler
            // set by the callback itself is kept.
            var triggerAction = this.m_TriggerHandler;
            this.m_TriggerHandler = null;
            triggerAction(m_Args);
        }
    }

    /// <summary>
    /// 如果没有赋值事件，那么直接以时间为准播放角色动作
    /// </summary>
    void Update()
    {
        if (this.m_TriggerHandler != null)
        {
            var currentStateInfo = this.m_Animator.GetCurrentAnimatorStateInfo(0);
            if (currentStateInfo.normalizedTime >= 1.0f)
            {
                var triggerAction = this.m_TriggerHandler;
                this.m_TriggerHandler = null;
                triggerAction(m_Args);
            }
        }
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="type"></param>
    /// <param name="triggerHandler"></param>
    public void PlayAction(ActionType type, Action<object[]> triggerHandler = null, object[] args = null)
    {
        m_ActionType = type;
        m_TriggerHandler = triggerHandler;
        m_Args = args;

        if (m_Animator != null && m_Animator.isInitialized)
        {
            // 重置动画
            m_Animator.Play(ActionType.Reset.ToString());
            // Entering Reset and evaluating it at zero time makes the following Play start the
            // action state afresh, even if it was already playing.
            m_Animator.Update(0);

            m_Animator.Play(m_ActionType.ToString());
            this.SpeedRate = SpeedRate; // 设置速度
        }
    }

    /// <summary>
    /// 当前动作类型
    /// </summary>
    public ActionType ActionType
    {
        get { return m_ActionType; }
    }


    /// <summary>
    /// 动作播放速率
    /// </summary>
    public float SpeedRate
    {
        get { return m_SpeedRate; }
        set
        {
            m_SpeedRate = value;
            if (m_Animator != null)
            {
                this.m_Animator.speed = m_SpeedRate;
            }
        }
    }

    public void ClearHandler()
    {
        m_SpeedRate = 1.0f;
        m_TriggerHandler = null;
    }
}
