/*
 * Shared lifecycle for behaviour parsers. Init binds an actor and behaviour data and loads the
 * config by the data's Id, and Execute marks the parser as running. Stop, BreakOff and Complete
 * clear that flag, and the last two also dispatch a Break or Complete event. Recover drops
 * listeners and references so the parser can be reused.
 */
using UnityEngine;

/// <summary>
/// 行为解析器-抽象基类
/// </summary>
public abstract class BaseBehaviourParser : EventListener<BehaviourEventType>, IBehaviourParser
{
    public BehaviourVo Vo => m_Vo;
    /// <summary>
    /// Reads the config loaded in Init, so it can only be used after Init.
    /// </summary>
    public string Desc => m_IdeaConfigLo.Desc;

    public virtual bool Breakable { get; set; }

    protected IActor m_Actor;
    protected bool m_IsExecuting;
    protected BehaviourVo m_Vo;
    protected Actor.IdeaConfigLO m_IdeaConfigLo;

    public abstract bool IsValid();

    public virtual void Init(IActor actor, BehaviourVo vo)
    {
        m_Actor = actor;
        m_Vo = vo;
        m_IdeaConfigLo = Actor.IdeaConfigLO.Get(m_Vo.Id);
    }

    public virtual void Impl()
    {

    }

    /// <summary>
    /// Subclasses return early when m_IsExecuting is already set, then call this to set it.
    /// </summary>
    public virtual void Execute()
    {
        m_IsExecuting = true;
    }

    public virtual void Stop()
    {
        m_IsExecuting = false;
    }

    public virtual void BreakOff()
    {
        m_IsExecuting = false;
        DispatchEvent(BehaviourEventType.Break, null);
    }

    protected virtual void Complete()
    {
        m_IsExecuting = false;
        DispatchEvent(BehaviourEventType.Complete, null);
    }

    public virtual void Recover()
    {
        ClearEventListener();

        m_Vo = null;
        m_IsExecuting = false;
        m_Actor = null;
    }
}
