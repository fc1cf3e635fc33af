/*
 * Dispatches per-frame calls to registered handlers in three phases (fixed update, update, late
 * update). Each phase has a force list that runs first, even while paused, and a regular list that
 * Pause stops. Every list is walked from its end, and a parallel "called" list records who has
 * already run in the current pass. When a callback removes a handler, the pass restarts so shifted
 * indices cannot skip or overrun entries, and the called list keeps earlier handlers from running
 * twice. Handlers join through AddHandler(IMonoHandler), which places an object in every list
 * whose interface it implements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UpdateManager : Singleton<UpdateManager>
{
    /// <summary>
    /// 每帧调用
    /// </summary>
    private List<IFixedUpdate> m_FixedUpdateList = new List<IFixedUpdate>(32);
    /// <summary>
    /// Handlers already invoked in the current pass; it survives restarts and is cleared only when
    /// a pass ends without a pending removal.
    /// </summary>
    private List<IFixedUpdate> m_FixedUpdateCalledList = new List<IFixedUpdate>(32);
    /// <summary>
    /// Set by the matching RemoveHandler overload so the running loop knows the list shifted under
    /// it; reset at the start of each pass.
    /// </summary>
    private bool m_IsFixedUpdateRemove;

    /// <summary>
    /// Force lists are walked before their regular counterparts and skip the m_IsRunning check.
    /// </summary>
    private List<IForceFixedUpdate> m_ForceFixedUpdateList = new List<IForceFixedUpdate>(32);
    private List<IForceFixedUpdate> m_ForceFixedUpdateCalledList = new List<IForceFixedUpdate>(32);
    private bool m_IsForceFixedUpdateRemove;

    /// <summary>
    /// 每帧调用
    /// </summary>
    private List<IUpdate> m_UpdateList = new List<IUpdate>(256);
    private List<IUpdate> m_UpdateCalledList = new List<IUpdate>(256);
    private bool m_IsUpdateRemove;
  
    private List<IForceUpdate> m_ForceUpdateList = new List<IForceUpdate>(32);
    private List<IForceUpdate> m_ForceUpdateCalledList = new List<IForceUpdate>(32);
    private bool m_IsForceUpdateRemove;

    /// <summary>
    /// 每帧调用
    /// </summary>
    private List<ILateUpdate> m_LateUpdateList = new List<ILateUpdate>(256);
    private List<ILateUpdate> m_LateUpdateCalledList = new List<ILateUpdate>(256);
    private bool m_IsLateUpdateRemove;

    private List<IForceLateUpdate> m_ForceLateUpdateList = new List<IForceLateUpdate>(32);
    private List<IForceLateUpdate> m_ForceLateUpdateCalledList = new List<IForceLateUpdate>(32);
    private bool m_IsForceLateUpdateRemove;

    /// <summary>
    /// OnDrawGizmos
    /// </summary>
    private List<IDrawGizmos> m_DrawGizmosList = new List<IDrawGizmos>(256);
    private List<IDrawGizmos> m_DrawGizmosCalledList = new List<IDrawGizmos>(256);
    private bool m_IsDrawGizmosRemove;

    /// <summary>
    /// 暂停
    /// </summary>
    private bool m_IsRunning = true;

    #region FixedUpdate
    /// <summary>
    /// FixUpdate调用
    /// </summary>
    /// <param name="deltaTime"></param>
    public void OnFixedUpdate(float deltaTime)
    {
        // Force handlers run before the pause check, so they keep ticking while paused.
        OnForceFixedUpdate(deltaTime);
    FixedUpdateStart:
        // 判断是否执行更新
        if (m_IsRunning == false)
        {
            return;
        }

        // 重置标志
        m_IsFixedUpdateRemove = false;

        // Walking backwards makes the most recently registered handler run first. A handler added
        // during a callback lands above i and is missed this pass, unless a removal causes a
        // restart, in which case it runs in the same frame.
        for (int i = m_FixedUpdateList.Count - 1; i >= 0; --i)
        {
            IFixedUpdate ihandler = m_FixedUpdateList[i];
            if (m_FixedUpdateCalledList.Contains(ihandler) == false)
            {
                m_FixedUpdateCalledList.Add(ihandler);
                ihandler.OnFixedUpdate(deltaTime);
            }

            // Example: list [A,B,C]; C runs first and removes A and B, leaving [C]. Continuing at
            // i=1 would be out of range, so the loop breaks and restarts from index 0, where C is
            // found already called and the pass ends.
            if (m_IsFixedUpdateRemove)
            {
                break;
            }
        }

        if (m_IsFixedUpdateRemove)
        {
            // The rescan starts over from the end; the called list keeps earlier handlers from
            // running a second time.
            goto FixedUpdateStart;
        }

        // Reached only after a full pass with no removal, so the next frame starts with every
        // handler callable again.
        m_FixedUpdateCalledList.Clear();
    }

    /// <summary>
    /// Uses the same scheme as the regular list without the pause check; a restart is a recursive
    /// call, so each removal during a pass adds one call level.
    /// </summary>
    public void OnForceFixedUpdate(float deltaTime)
    {

        // 重置标志
        m_IsForceFixedUpdateRemove = false;

        for (int i = m_ForceFixedUpdateList.Count - 1; i >= 0; --i)
        {
            IForceFixedUpdate ihandler = m_ForceFixedUpdateList[i];
            if (m_ForceFixedUpdateCalledList.Contains(ihandler) == false)
            {
                m_ForceFixedUpdateCalledList.Add(ihandler);
                ihandler.OnFixedUpdate(deltaTime);
            }
            if (m_IsForceFixedUpdateRemove)
            {
                break;
            }
        }

        if (m_IsForceFixedUpdateRemove)
        {
            // The nested call resets the flag but keeps the called list, so it finishes the
            // remaining handlers and clears the list itself.
            OnForceFixedUpdate(deltaTime);
            return;
        }

        m_ForceFixedUpdateCalledList.Clear();
    }
    #endregion

    #region Update
    /// <summary>
    /// 每帧更新
    /// </summary>
    /// <param name="deltaTime"></param>
    public void OnUpdate(float deltaTime)
    {
        OnForceUpdate(deltaTime);
    UpdateStart:
        //判断是否执行更新
        if (m_IsRunning == false)
        {
            return;
        }

        //重置标志
        m_IsUpdateRemove = false;

        for (int i = m_UpdateList.Count - 1; i >= 0; --i)
        {
            IUpdate ihandler = m_UpdateList[i];
            if(m_UpdateCalledList.Contains(ihandler) == false)
            {
                m_UpdateCalledList.Add(ihandler);
                // A null entry is marked as visited but not invoked.
                if (ihandler != null)
                {
                    ihandler.OnUpdate(deltaTime);
                }
            }
           

            if (m_IsUpdateRemove)
            {
                break;
            }
        }

        if (m_IsUpdateRemove)
        {
            goto UpdateStart;
        }

        m_UpdateCalledList.Clear();
    }

    /// <summary>
    /// Runs in every OnUpdate before the pause check, which is how IForceUpdate handlers such as
    /// LocalDataMgr keep being polled while paused.
    /// </summary>
    public void OnForceUpdate(float deltaTime)
    {
        //重置标志
        m_IsForceUpdateRemove = false;

        for (int i = m_ForceUpdateList.Count - 1; i >= 0; --i)
        {
            IForceUpdate ihandler = m_ForceUpdateList[i];
            if (m_ForceUpdateCalledList.Contains(ihandler) == false)
            {
                m_ForceUpdateCalledList.Add(ihandler);
                if (ihandler != null)
                {
                    ihandler.OnUpdate(deltaTime);
                }
            }


            if (m_IsForceUpdateRemove)
            {
                break;
            }
        }

        if (m_IsForceUpdateRemove)
        {
            OnForceUpdate(deltaTime);
            return;
        }

        m_ForceUpdateCalledList.Clear();
    }
    #endregion

    #region LateUpdate
    /// <summary>
    /// 每帧更新之后
    /// </summary>
    /// <param name="deltaTime"></param>
    public void OnLateUpdate(float deltaTime)
    {
        // Uses the same force-first, pause-checked, restart-on-removal flow as OnUpdate, for the
        // late-update lists.
        OnForceLateUpdate(deltaTime);
    LateUpdateStart:
        //判断是否执行更新
        if (m_IsRunning == false)
        {
            return;
        }

        //重置标志
        m_IsLateUpdateRemove = false;

        for (int i = m_LateUpdateList.Count - 1; i >= 0; --i)
        {
            ILateUpdate ihandler = m_LateUpdateList[i];
            if (m_LateUpdateCalledList.Contains(ihandler) == false)
            {
                m_LateUpdateCalledList.Add(ihandler);
                if (ihandler != null)
                {
                    ihandler.OnLateUpdate(deltaTime);
                }
            }

            if (m_IsLateUpdateRemove)
            {
                break;
            }
        }

        if (m_IsLateUpdateRemove)
        {
            goto LateUpdateStart;
        }

        m_LateUpdateCalledList.Clear();
    }

    /// <summary>
    /// TimerHeap registers here as IForceLateUpdate, so its Time.time-based timers fire during a
    /// pause.
    /// </summary>
    public void OnForceLateUpdate(float deltaTime)
    {
        //重置标志
        m_IsForceLateUpdateRemove = false;

        for (int i = m_ForceLateUpdateList.Count - 1; i >= 0; --i)
        {
            IForceLateUpdate ihandler = m_ForceLateUpdateList[i];
            if (m_ForceLateUpdateCalledList.Contains(ihandler) == false)
            {
                m_ForceLateUpdateCalledList.Add(ihandler);
                if (ihandler != null)
                {
                    ihandler.OnLateUpdate(deltaTime);
                }
            }

            if (m_IsForceLateUpdateRemove)
            {
                break;
            }
        }

        if (m_IsForceLateUpdateRemove)
        {
            OnForceLateUpdate(deltaTime);
            return;
        }

        m_ForceLateUpdateCalledList.Clear();
    }
    #endregion

    #region DrawGizmos
    public void OnDrawGizmos()
    {
    }
    #endregion

    #region AddHandler
    /// <summary>
    /// Each interface is tested independently, so an object implementing several, like TimerHeap
    /// with IUpdate and IForceLateUpdate, joins each matching list. A null handler matches none.
    /// </summary>
    public void AddHandler(IMonoHandler handler)
    {
        if (handler is IFixedUpdate)
        {
            AddHandler((IFixedUpdate)handler);
        }

        if (handler is IForceFixedUpdate)
        {
            AddHandler((IForceFixedUpdate)handler);
        }

        if (handler is IUpdate)
        {
            AddHandler((IUpdate)handler);
        }

        if (handler is IForceUpdate)
        {
            AddHandler((IForceUpdate)handler);
        }

        if (handler is ILateUpdate)
        {
            AddHandler((ILateUpdate)handler);
        }

        if (handler is IForceLateUpdate)
        {
            AddHandler((IForceLateUpdate)handler);
        }
    }

    /// <summary>
    /// Adding a handler that is already listed does nothing, so callers can re-register freely, as
    /// TimerHeap does on every timer it adds.
    /// </summary>
    private void AddHandler(IFixedUpdate handler)
    {
        if (m_FixedUpdateList.Contains(handler))
        {
            return;
        }

        m_FixedUpdateList.Add(handler);
    }

    private void AddHandler(IForceFixedUpdate handler)
    {
        if (m_ForceFixedUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceFixedUpdateList.Add(handler);
    }

    private void AddHandler(IUpdate handler)
    {
        if (m_UpdateList.Contains(handler))
        {
            return;
        }

        m_UpdateList.Add(handler);
    }

    private void AddHandler(IForceUpdate handler)
    {
        if (m_ForceUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceUpdateList.Add(handler);
    }

    private void AddHandler(ILateUpdate handler)
    {
        if (m_LateUpdateList.Contains(handler))
        {
            return;
        }

        m_LateUpdateList.Add(handler);
    }

    private void AddHandler(IForceLateUpdate handler)
    {
        if (m_ForceLateUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceLateUpdateList.Add(handler);
    }

    private void AddHandler(IDrawGizmos handler)
    {
        if (m_DrawGizmosList.Contains(handler))
        {
            return;
        }

        m_DrawGizmosList.Add(handler);
    }
    #endregion

    #region RemoveHandler
    /// <summary>
    /// 移除更新处理器
    /// </summary>
    /// <param name="handler"></param>
    public void RemoveHandler(IMonoHandler handler)
    {
        // Removes the handler from every list whose interface it implements; a handler that is not
        // listed is skipped without touching any flag.
        if (handler is IFixedUpdate)
        {
            RemoveHandler((IFixedUpdate)handler);
        }

        if (handler is IForceFixedUpdate)
        {
            RemoveHandler((IForceFixedUpdate)handler);
        }

        if (handler is IUpdate)
        {
            RemoveHandler((IUpdate)handler);
        }

        if (handler is IForceUpdate)
        {
            RemoveHandler((IForceUpdate)handler);
        }

        if (handler is ILateUpdate)
        {
            RemoveHandler((ILateUpdate)handler);
        }

        if (handler is IForceLateUpdate)
        {
            RemoveHandler((IForceLateUpdate)handler);
        }
    }

    private void RemoveHandler(IFixedUpdate handler)
    {
        if (!m_FixedUpdateList.Contains(handler))
        {
            return;
        }

        // The flag is set only when something was actually removed. Outside a running pass it is
        // reset when the next pass begins, so it has no effect there.
        m_FixedUpdateList.Remove(handler);
        m_IsFixedUpdateRemove = true;
    }

    private void RemoveHandler(IForceFixedUpdate handler)
    {
        if (!m_ForceFixedUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceFixedUpdateList.Remove(handler);
        m_IsForceFixedUpdateRemove = true;
    }

    private void RemoveHandler(IUpdate handler)
    {
        if (!m_UpdateList.Contains(handler))
        {
            return;
        }

        m_UpdateList.Remove(handler);
        m_IsUpdateRemove = true;
    }

    private void RemoveHandler(IForceUpdate handler)
    {
        if (!m_ForceUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceUpdateList.Remove(handler);
        m_IsForceUpdateRemove = true;
    }

    private void RemoveHandler(ILateUpdate handler)
    {
        if (!m_LateUpdateList.Contains(handler))
        {
            return;
        }

        m_LateUpdateList.Remove(handler);
        m_IsLateUpdateRemove = true;
    }

    private void RemoveHandler(IForceLateUpdate handler)
    {
        if (!m_ForceLateUpdateList.Contains(handler))
        {
            return;
        }

        m_ForceLateUpdateList.Remove(handler);
        m_IsForceLateUpdateRemove = true;
    }

    private void RemoveHandler(IDrawGizmos handler)
    {
        if (!m_DrawGizmosList.Contains(handler))
        {
            return;
        }

        m_DrawGizmosList.Remove(handler);
        m_IsDrawGizmosRemove = true;
    }
    #endregion

    /// <summary>
    /// Membership checks exist only for the update, late-update and gizmo lists.
    /// </summary>
    public bool HasHandler(IUpdate handler)
    {
        return m_UpdateList.Contains(handler);
    }

    public bool HasHandler(ILateUpdate handler)
    {
        return m_LateUpdateList.Contains(handler);
    }

    public bool HasHandler(IDrawGizmos handler)
    {
        return m_DrawGizmosList.Contains(handler);
    }

    /// <summary>
    /// 暂停
    /// </summary>
    public void Pause()
    {
        // Only the regular lists stop; force handlers keep running, and Time.timeScale is left as
        // it is.
        m_IsRunning = false;
    }

    /// <summary>
    /// 继续
    /// </summary>
    public void Resume()
    {
        m_IsRunning = true;

        // Reapplies Time.timeScale from MapType.GameSpeedRate at index 0, 1 or 2 for Normal, X2
        // and X5; any other speed value leaves timeScale unchanged.
        switch(Model<UserModel, UserModelEventType>.Instance.GameSpeed)
        {
            case GameSpeedType.Normal:
                Time.timeScale = MapType.GameSpeedRate[0];
                break;

            case GameSpeedType.X2:
                Time.timeScale = MapType.GameSpeedRate[1];
                break;

            case GameSpeedType.X5:
                Time.timeScale = MapType.GameSpeedRate[2];
                break;
        }
        
    }
}
