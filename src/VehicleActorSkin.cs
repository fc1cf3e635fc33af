/*
 * Displays a vehicle actor using a prefab taken from, and returned to, a shared cache by the
 * skin's prefab name. An ActorActionHandler is added when the prefab loads, and an action
 * requested earlier is stored with its callback and played at that point. Each action is turned
 * into a direction-specific vehicle action, and a direction change mirrors the skin and replays
 * the current action. Carry calls do nothing and IsCarryingActor is always false.
 */
using Actor;
using UnityEngine;

public class VehicleActorSkin: BaseSkin<SkinVo>, IActorSkin
{
    protected ActorActionHandler m_ActionHandler;

    protected ActionType m_Action;
    protected ActionStateType m_ActionState;
    protected float m_SpeedRate;

    protected System.Action<object[]> m_ActionCallback;
    protected object[] m_ActionCallbackArgs;
    
    protected override GameObject GetSkinCache()
    {
        return Singleton<PrefabCacheManager>.Instance.GetGameObject(m_SkinVo.PrefabName);
    }

    /// <summary>
    /// The handler is disabled and dropped but stays on the object, so UpdateState can fetch and
    /// re-enable it when the cached object is reused. The skin then goes back to the cache and
    /// m_Skin is cleared.
    /// </summary>
    protected override void RecoverSkinCache()
    {
        if (m_ActionHandler != null)
        {
            m_ActionHandler.enabled = false;
            m_ActionHandler = null;
        }

        if (m_Skin != null)
        {
            m_Skin.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_Skin.layer = 10;
            m_Skin.transform.localScale = Vector3.one;
            m_Skin.transform.localPosition = Vector3.zero;
            m_Skin.SetActive(false);
            Singleton<PrefabCacheManager>.Instance.RecoverGameObject(m_SkinVo.PrefabName, m_Skin);
            m_Skin = null;
        }
    }

    protected override void SkinLoadComplete(object data, object[] args = null)
    {
        m_LoaderId = 0;
        m_Skin = (GameObject) UnityEngine.Object.Instantiate(data as UnityEngine.Object);
        
        // A freshly instantiated skin gets a new handler, and the stored action, callback and args
        // are played immediately.
        m_ActionHandler = m_Skin.AddComponent<ActorActionHandler>();
        m_ActionHandler.Init();

        var action = ActorProUtils.GetVehicleAction(m_Action, Direction);
        m_ActionHandler.PlayAction(action, m_ActionCallback, m_ActionCallbackArgs);
        
        UpdateState();
    }
    
    /// <summary>
    /// A skin reused from the cache already carries the handler component that was disabled on
    /// recovery.
    /// </summary>
    protected override void UpdateState()
    {
        if (m_ActionHandler == null)
        {
            m_ActionHandler = m_Skin.GetComponent<ActorActionHandler>();
            m_ActionHandler.enabled = true;
        }

        base.UpdateState();
    }
    
    public override void UpdateSkin(SkinVo vo = null)
    {
        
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

    public virtual void PlayAction(ActionType action)
    {
        m_Action = action;
        PlayAction(action, null, null);
    }

    /// <summary>
    /// The action is always recorded in m_Action. Without a handler, the callback and args are only
    /// stored for SkinLoadComplete.
    /// </summary>
    public virtual void PlayAction(ActionType action, System.Action<object[]> triggerHandler, params object[] args)
    {
        m_Action = action;
        var finishAction = ActorProUtils.GetVehicleAction(m_Action, Direction);

        if (m_ActionHandler != null)
        {
            m_ActionHandler.PlayAction(finishAction, triggerHandler, args);
        }
        else
        {
            m_ActionCallback = triggerHandler;
            m_ActionCallbackArgs = args;
        }
    }

    public override DirectionType Direction
    {
        set
        {
            m_DirectionType = value;
            if (m_Skin != null)
            {
                // The mirror pairing is the reverse of the head skin: RightDown and LeftUp get a
                // negative x scale. The current action is replayed because the vehicle action
                // depends on direction.
                switch (m_DirectionType)
                {
                    case DirectionType.RightDown:
                    case DirectionType.LeftUp:
                        m_Skin.transform.localScale = new Vector3(-Scale, Scale, Scale);
                        break;
                    case DirectionType.RightUp:
                    case DirectionType.LeftDown:
                        m_Skin.transform.localScale = new Vector3(Scale, Scale, Scale);
                        break;
                }

                m_Skin.transform.localPosition = Vector3.zero;
                PlayAction(m_Action);
            }
        }
        get => m_DirectionType;
    }

    public virtual void ClearActionHandler()
    {
        if (m_ActionHandler != null)
        {
            m_ActionHandler.ClearHandler();
        }
    }

    /// <summary>
    /// Reports the handler's playing action, or Idle before any handler exists.
    /// </summary>
    public ActionType Action
    {
        get
        {
            if (m_ActionHandler != null)
                return m_ActionHandler.ActionType;
            return ActionType.Idle;
        }
    }

    public virtual ActionStateType ActionState
    {
        get => m_ActionState;
        set => m_ActionState = value;
    }

    public float SpeedRate
    {
        get => m_SpeedRate;
        // Forwarded to the handler when one exists.
        set
        {
            m_SpeedRate = value;
            if (m_ActionHandler != null)
            {
                m_ActionHandler.SpeedRate = value;
            }
        }
    }
    
    public GameObject ShootPointGo
    {
        get => null;
    }
    
    public GameObject BulletGo
    {
        get => null;
    }
    
    public override void Impl()
    {
        
    }

    /// <summary>
    /// Resets speed, action state and stored callback before the base class recovers the skin.
    /// </summary>
    public override void Recover()
    {
        SpeedRate = 1f;
        m_Action = ActionType.Idle;
        m_ActionState = ActionStateType.Idle;
        m_ActionCallback = null;
        m_ActionCallbackArgs = null;

        base.Recover();
    }
}
