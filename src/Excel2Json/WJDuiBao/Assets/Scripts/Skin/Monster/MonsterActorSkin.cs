/*
 * Runs a monster's skin. The prefab comes from the prefab pool or from a fresh load. An
 * ActorActionHandler on that object plays actions, and a MonsterSkinBinder supplies the shoot
 * point and bullet objects. Actions asked for before the skin exists are kept in m_Action and the
 * callback fields, then replayed once a handler appears: in SkinLoadComplete for a new object, or
 * in UpdateState for a pooled one. RecoverSkinCache disables the handler and returns the object to
 * the pool, and Recover resets speed, action and callbacks before the base recovery. The carry
 * methods do nothing, and IsCarryingActor returns false.
 */
using UnityEngine;
using System;
using Anima2D;

/// <summary>
/// 怪物主体换装
/// </summary>
public class MonsterActorSkin : BaseSkin<SkinVo>, IActorSkin
{
    /// <summary>
    /// Null whenever no skin object is bound. UpdateState treats null as a pooled object whose
    /// existing handler must be looked up and re-enabled.
    /// </summary>
    protected ActorActionHandler m_ActionHandler;

    /// <summary>
    /// Kept here so the rate survives skin swaps; UpdateState copies it onto each handler.
    /// </summary>
    protected float m_SpeedRate = 1f;

    protected ActionType m_Action;
    protected ActionStateType m_ActionState;

    /// <summary>
    /// Used only while no handler exists, to hand the deferred callback to the handler once it is
    /// created.
    /// </summary>
    protected Action<object[]> m_ActionCallback;
    protected object[] m_ActionCallbackArgs;

    protected MonsterSkinBinder m_SkinBinder;

    protected override UnityEngine.GameObject GetSkinCache()
    {
        return PrefabCacheManager.Instance.GetGameObject(m_SkinVo.PrefabName);
    }

    protected override void RecoverSkinCache()
    {
        if (m_ActionHandler != null)
        {
            m_ActionHandler.enabled = false;
            m_ActionHandler = null;
        }
        if (m_Skin != null)
        {
            m_Skin.transform.SetParent(GameResMgr.Instance.CacheTransform);
            m_Skin.layer = 10;
            m_Skin.transform.localScale = UnityEngine.Vector3.one;
            m_Skin.transform.localPosition = UnityEngine.Vector3.zero;
            m_Skin.SetActive(false);
            PrefabCacheManager.Instance.RecoverGameObject(m_SkinVo.PrefabName, m_Skin);
            m_Skin = null;
        }
        // The binder is dropped with the object, and UpdateState looks it up again on the next
        // skin.
        m_SkinBinder = null;
    }

    protected override void SkinLoadComplete(object data, object[] args = null)
    {
        m_LoaderId = 0;
        m_Skin = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(data as UnityEngine.Object);
        // A freshly instantiated prefab gets a new handler added to it, while a pooled object is
        // handled in UpdateState by looking up the handler it already has.
        m_ActionHandler = m_Skin.AddComponent<ActorActionHandler>();
        m_ActionHandler.Init();
        m_ActionHandler.PlayAction(m_Action, m_ActionCallback, m_ActionCallbackArgs);
        UpdateState();
    }

    protected override void UpdateState()
    {
        if (m_ActionHandler == null)
        {
            // Reaching this branch means the object came from the pool. Its handler was disabled
            // on recovery, so it is re-enabled and the remembered action replayed.
            m_ActionHandler = m_Skin.GetComponent<ActorActionHandler>();
            m_ActionHandler.enabled = true;
            m_ActionHandler.PlayAction(m_Action, m_ActionCallback, m_ActionCallbackArgs);
        }
        m_ActionHandler.SpeedRate = m_SpeedRate;
        if (m_SkinBinder == null)
        {
            m_SkinBinder = m_Skin.GetComponent<MonsterSkinBinder>();
        }
        base.UpdateState();
    }

    public override void UpdateSkin(SkinVo vo = null)
    {
    }

    #region IActorSkin

    public UnityEngine.GameObject ShootPointGo
    {
        get
        {
            if (m_SkinBinder != null)
            {
                return m_SkinBinder.ShootPoint;
            }
            return null;
        }
    }

    public UnityEngine.GameObject BulletGo
    {
        get
        {
            if (m_SkinBinder != null)
            {
                return m_SkinBinder.Bullet;
            }
            return null;
        }
    }

    public void CarryActor(long id)
    {

    }

    public void StopCarryActor(bool isResetTarget = true)
    {

    }

    public bool IsCarryingActor()
    {
        return false;
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="action"></param>
    public virtual void PlayAction(ActionType action)
    {
        m_Action = action;
        PlayAction(action, null, null);
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    /// <param name="action"></param>
    public virtual void PlayAction(ActionType action, Action<object[]> triggerHandler, params object[] args)
    {
        m_Action = action;
        ActionType toAction = m_Action;

        // With a handler bound, the action plays at once and unmapped. Otherwise the callback and
        // args are stored and passed on when the handler is created.
        if (m_ActionHandler != null)
        {
            m_ActionHandler.PlayAction(toAction, triggerHandler, args);
            return;
        }

        m_ActionCallback = triggerHandler;
        m_ActionCallbackArgs = args;
    }

    public virtual void ClearActionHandler()
    {
        if (m_ActionHandler != null)
        {
            m_ActionHandler.ClearHandler();
        }
    }

    public ActionType Action
    {
        get
        {
            if (m_ActionHandler != null)
            {
                return m_ActionHandler.ActionType;
            }
            // Reports Idle while no handler is bound, even if another action is queued in
            // m_Action.
            return ActionType.Idle;
        }
    }

    public virtual ActionStateType ActionState
    {
        get
        {
            return m_ActionState;
        }
        set
        {
            m_ActionState = value;
        }
    }

    public float SpeedRate
    {
        get
        {
            return m_SpeedRate;
        }
        set
        {
            m_SpeedRate = value;
            if (m_ActionHandler != null)
            {
                m_ActionHandler.SpeedRate = value;
            }
        }
    }

    #endregion


    public override void Impl()
    {

    }

    public override void Recover()
    {
        // Set through the property, so a handler that is still bound also returns to normal speed.
        SpeedRate = 1f;
        m_Action = ActionType.Idle;
        m_ActionState = ActionStateType.Idle;
        m_ActionCallback = null;
        m_ActionCallbackArgs = null;
        base.Recover();
    }
}
