/*
 * Keeps one IInputHandler per InputType and forwards per-frame updates and mouse events to
 * whichever one is active. ChangeModel switches handlers, calling ExitHandler on the old one and
 * StartHandler on the new one, then dispatches InputEventType.Update. Most mouse events are
 * dropped when UIManager reports a raycast hit on UI, so clicks on UI do not reach the map tools.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 触控状态
/// </summary>
public class InputManager : SingletonEventListener<InputEventType, InputManager>
{
    private InputType m_Type;
    private IInputHandler m_CurInputHandler;

    private Dictionary<InputType, IInputHandler> m_HandlerStore = new Dictionary<InputType, IInputHandler>();

    public void Init(InputType defaultType = InputType.Common)
    {
        // Common gets a fresh handler object, while the other types share their singleton
        // instances; a repeated Init keeps the first registrations and only calls ChangeModel
        // again.
        AddHandler(InputType.Common, new CommonInputHandler());
        AddHandler(InputType.BuildPreview, BuildPreviewManager.Instance);
        AddHandler(InputType.RoadPreview, BuildRoadManager.Instance);
        AddHandler(InputType.DismantlePreview, DismantleManager.Instance);
        AddHandler(InputType.BuildMove, BuildMoveManager.Instance);
        AddHandler(InputType.Repair, RepairManager.Instance);
        AddHandler(InputType.WallPreview, BuildWallManager.Instance);
        
        ChangeModel(defaultType);
    }

    private void AddHandler(InputType type, IInputHandler handler)
    {
        // A type that is already registered is ignored, so the first handler added for it wins.
        if (!m_HandlerStore.ContainsKey(type))
        {
            m_HandlerStore.Add(type, handler);
        }
    }

    public void OnUpdate(float deltaTime)
    {
        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnUpdate(deltaTime);
        }
    }

    public void OnMouseLeftUp()
    {
        if (UIManager.Instance.IsRaycastUI())
        {
            return;
        }

        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseLeftUp();
        }
    }

    /// <summary>
    /// Not filtered by UI, so a drag released over UI still ends in the handler.
    /// </summary>
    public void OnMouseLeftUpAnyWhere()
    {
        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseLeftUpAnyWhere();
        }
    }

    public void OnMouseLeftDown()
    {
        if (UIManager.Instance.IsRaycastUI())
        {
            return;
        }

        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseLeftDown();
        }
    }

    public bool OnMouseLeftKeepDown()
    {
        if (UIManager.Instance.IsRaycastUI())
        {
            // Over UI this reports true without asking the handler.
            return true;
        }

        if (m_CurInputHandler != null)
        {
            return m_CurInputHandler.OnMouseLeftKeepDown();
        }

        return false;
    }

    public void OnMouseRightUp()
    {
        // OnMouseRightUpAnyWhere is forwarded before the UI check, so it fires even over UI, while
        // OnMouseRightUp does not.
        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseRightUpAnyWhere();
        }

        if (UIManager.Instance.IsRaycastUI())
        {
            return;
        }

        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseRightUp();
        }
    }

    public void OnMouseRightDown()
    {
        if (UIManager.Instance.IsRaycastUI())
        {
            return;
        }

        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseRightDown();
        }
    }

    public void OnMouseRightKeepDown()
    {
        if (UIManager.Instance.IsRaycastUI())
        {
            return;
        }

        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.OnMouseRightKeepDown();
        }
    }

    public void ChangeModel(InputType type)
    {
        m_Type = type;
        // The current handler is exited even when the same type is selected again, so reselecting
        // a type restarts its handler.
        if (m_CurInputHandler != null)
        {
            m_CurInputHandler.ExitHandler();
            m_CurInputHandler = null;
        }

        // For an unregistered type no handler is active and every event is dropped, but m_Type and
        // the Update event still change.
        if (m_HandlerStore.ContainsKey(type))
        {
            m_CurInputHandler = m_HandlerStore[type];
            m_CurInputHandler.StartHandler();
        }
        DispatchEvent(InputEventType.Update, null);
    }

    public void Exit()
    {
        // ExitHandler is called, but m_CurInputHandler and m_Type are left as they are.
        if(m_CurInputHandler !=null)
        m_CurInputHandler.ExitHandler();
    }
    
    public InputType Type => m_Type;
}
