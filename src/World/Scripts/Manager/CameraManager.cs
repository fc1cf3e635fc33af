/*
 * Drives the map's orthographic camera: smooth transitions and target following, mouse and touch
 * dragging, and scroll and pinch zoom, with the camera centre kept inside a world-space view
 * rectangle. Init must run first; it caches the aspect ratio and registers with the update
 * manager, which then calls OnLateUpdate each frame until Destroy unregisters. TransitionTo sets a
 * target zoom and position that OnLateUpdate lerps toward, firing TransitionStart and then
 * TransitionComplete, and user input is skipped meanwhile. Registered lock handlers can veto zoom,
 * position changes and clicks.
 */
using System.Collections.Generic;
using UnityEngine;


public class CameraManager : SingletonEventListener<CameraEventType, CameraManager>, IForceLateUpdate
    , IDrawGizmos
{
    /// <summary>
    /// These zoom and speed defaults are replaced by Init. The move and zoom speeds are then reset
    /// by each transition or follow.
    /// </summary>
    private float m_MinZoom = 1.0f;
    private float m_MaxZoom = 6f;
    private float m_DefaultSpeed = 6f;
    private float m_MoveSpeed = 6f;
    private float m_ZoomSpeed = 6f;
    private Camera m_IsoCamera;

    /// <summary>
    /// World-space area the visible view must stay inside. It keeps this default until
    /// UpdateViewRect is called.
    /// </summary>
    private Rect m_ViewRect = new Rect(0f, 0f, 1280, 800);
    /// <summary>
    /// Allowed range for the camera centre: the view rect shrunk by half the visible width and
    /// height. It is recomputed on every SetZoom and SetPosition call.
    /// </summary>
    private Rect m_LimitRect;
    /// <summary>
    /// Pixel width divided by pixel height, cached once in Init. It is used to turn the visible
    /// height into the visible width.
    /// </summary>
    private float m_ResolutionRate;

    private float m_ToZoom, m_RecoverZoom;
    private Vector3 m_ToPosition;
    private GameObject m_FollowTarget;
    private Vector2 m_FollowTargetOffset;

    /// <summary>
    /// Set by TransitionTo and cleared when a transition completes. While it is set, OnLateUpdate
    /// returns before any input handling.
    /// </summary>
    private bool m_IsLock;
    /// <summary>
    /// Drag anchors: the screen point and camera position recorded at press time. Each frame's pan
    /// is measured from these, not from the previous frame, so it doesn't drift.
    /// </summary>
    private Vector2 m_TouchStartPosition;
    private Vector3 m_TouchStartCameraPosition;
    /// <summary>
    /// True while a left-button or touch drag that started outside UI is in progress. It is cleared
    /// on left-button release at the top of OnLateUpdate.
    /// </summary>
    private bool m_IsMouseMove;
    private bool m_IsTransition;

    /// <summary>
    /// Finger distance and zoom recorded when a second finger touches down, used as the base for
    /// the pinch ratio.
    /// </summary>
    private float m_StartPinchDistance;
    private float m_TouchStartZoom;

    private List<ICameraLockHandler> m_LockHandlers = new List<ICameraLockHandler>();

    public bool IsTransition
    {
        get { return m_IsTransition; }
        set { m_IsTransition = value; }
    }



    public void Init(Camera camera, float minZoom, float maxZoom, float speed)
    {
        m_IsoCamera = camera;
        m_MinZoom = minZoom;
        m_MaxZoom = maxZoom;
        m_DefaultSpeed = speed;
        m_ToZoom = m_IsoCamera.orthographicSize;
        m_ToPosition = m_IsoCamera.transform.position;
        m_ResolutionRate = (float)m_IsoCamera.pixelWidth / (float)m_IsoCamera.pixelHeight;
        Singleton<InputManager>.Instance.Init(InputType.Common);
        Singleton<UpdateManager>.Instance.AddHandler(this);
    }
    public void AddLockHandler(ICameraLockHandler handler)
    {
        if (m_LockHandlers.IndexOf(handler) < 0)
            m_LockHandlers.Add(handler);
    }
    public void RemoveLockHandler(ICameraLockHandler handler)
    {
        if (m_LockHandlers.IndexOf(handler) >= 0)
            m_LockHandlers.Remove(handler);
    }
    /// <summary>
    /// Returns true if any registered handler locks the camera; an empty list gives false. The next
    /// two methods check the scene-click and UI-click flags the same way.
    /// </summary>
    public bool IsLockCamera()
    {
        if (m_LockHandlers.Count > 0)
        {
            for (int i = m_LockHandlers.Count - 1; i >= 0; i--)
            {
                if (m_LockHandlers[i].IsLockCamera)
                    return true;
            }
        }
        return false;
    }
    public bool IsLockSceneClick()
    {
        if (m_LockHandlers.Count > 0)
        {
            for (int i = m_LockHandlers.Count - 1; i >= 0; i--)
            {
                if (m_LockHandlers[i].IsLockSceneClick)
                    return true;
            }
        }
        return false;
    }
    public bool IsLockUiClick()
    {
        if (m_LockHandlers.Count > 0)
        {
            for (int i = m_LockHandlers.Count - 1; i >= 0; i--)
            {
                if (m_LockHandlers[i].IsLockUiClick)
                    return true;
            }
        }
        return false;
    }
    public void UpdateViewRect(Rect rect)
    {
        m_ViewRect = rect;
    }



    public void OnDrawGizmos()
    {
        //绘制视野范围
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMin, m_ViewRect.yMin), new Vector3(m_ViewRect.xMin, m_ViewRect.yMax));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMin, m_ViewRect.yMax), new Vector3(m_ViewRect.xMax, m_ViewRect.yMax));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMax, m_ViewRect.yMax), new Vector3(m_ViewRect.xMax, m_ViewRect.yMin));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMax, m_ViewRect.yMin), new Vector3(m_ViewRect.xMin, m_ViewRect.yMin));
       
    }

    public Camera Camera
    {
        get { return m_IsoCamera; }
    }
    public Vector3 Position
    {
        get { return m_IsoCamera.transform.position; }
    }
    public Vector3 LocalPosition2
    {
        get { return m_IsoCamera.transform.localPosition; }
    }
    public float Zoom
    {
        get { return m_IsoCamera.orthographicSize; }
    }

    public void OnLateUpdate(float deltaTime)
    {

        // Pressing Space pops up the UI resolution size and the screen size.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Singleton<PopMgr>.Instance.Show("ResolutionSize:" + Singleton<UIManager>.Instance.ResolutionSize.x + "  " + Singleton<UIManager>.Instance.ResolutionSize.y);
            Singleton<PopMgr>.Instance.Show("Screen:" + Screen.width + "  " + Screen.height);
        }

        // The drag flag is cleared before anything else. That way the click handling at the end of
        // this method treats a release in the same frame as a click.
        if (Input.GetMouseButtonUp(0))
        {
            m_IsMouseMove = false;
        }
        // The input manager updates every frame, even while a locked transition skips the rest.
        Singleton<InputManager>.Instance.OnUpdate(deltaTime);

        if (m_IsTransition)
        {
            // While following, the target is refreshed each frame to the followed object's
            // position plus the offset. The camera's own z is kept.
            if (m_FollowTarget != null)
            {
                m_ToPosition = new Vector3(
                    m_FollowTarget.transform.position.x + m_FollowTargetOffset.x,
                    m_FollowTarget.transform.position.y + m_FollowTargetOffset.y,
                    Position.z);
            }
            // The lerp factor is deltaTime * speed. At speed 6 and 60 fps it is 0.1, so each frame
            // covers 10% of the remaining gap. That eases out without ever arriving exactly, hence
            // the 0.01 tolerances below.
            float tXRate = deltaTime * m_MoveSpeed;
            float tZoomRate = deltaTime * m_ZoomSpeed;

            bool isMoveEnd = Vector3.Distance(Position, m_ToPosition) > 0.01f ? false : true;
            if (!isMoveEnd)
            {
                Vector3 moveTo = Vector3.Lerp(Position, m_ToPosition, tXRate);
                m_IsoCamera.transform.position = moveTo;
            }

			bool isZoomEnd = Mathf.Abs(m_ToZoom - Zoom) > 0.01f ? false : true;
            if (!isZoomEnd)
            {
                float zoomValue = Mathf.Lerp(Zoom, m_ToZoom, tZoomRate);
                m_IsoCamera.orthographicSize = zoomValue;
            }

            // A follow never completes here; it ends only after StopFollow clears the target. Then
            // both checks pass, and the lock is released and the event fires.
            if (isMoveEnd && isZoomEnd && m_FollowTarget == null)
            {
                this.IsTransition = false;
                m_IsLock = false;
                DispatchEvent(CameraEventType.TransitionComplete);
            }
        }

        if (m_IsLock)
            return;
        
        float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
        if (!scrollWheel.Equals(0f))
        {
            // Scrolling only zooms while the pointer is over the camera's pixel rect. A wheel
            // value of 0.1 lowers the size by 0.2, which zooms in, clamped to the min and max.
            if (m_IsoCamera.pixelRect.Contains(Input.mousePosition))
            {
                float newZoom =  (scrollWheel*-2 ) +m_IsoCamera.orthographicSize;
                newZoom = Mathf.Clamp(newZoom, m_MinZoom, m_MaxZoom);
                SetZoom(newZoom);
            }
        }
        float tX = m_IsoCamera.transform.position.x;
        float tY = m_IsoCamera.transform.position.y;
        // A drag starts only on a left press that is not over UI and while no drag is already
        // running.
        if (Input.GetMouseButtonDown(0) && !m_IsMouseMove && !Singleton<UIManager>.Instance.IsRaycastUI())
        {
            m_TouchStartPosition = Input.mousePosition;
            m_TouchStartCameraPosition = m_IsoCamera.transform.position;
            m_IsMouseMove = true;
            Singleton<InputManager>.Instance.OnMouseLeftDown();
        }

        int touchCount = Input.touchCount;
        // While touches exist, touch handling replaces the mouse-drag branch below.
        if (touchCount > 0 && m_IsMouseMove)
        {
            if (touchCount == 1)
            {
                Touch finger0 = Input.GetTouch(0);
                if (finger0.phase == TouchPhase.Began)
                {
                    m_TouchStartPosition = finger0.position;
                    m_TouchStartCameraPosition = m_IsoCamera.transform.position;
                }
                else if (finger0.phase == TouchPhase.Moved)
                {
                    StopFollow();
                    // The camera pans only when the input manager's keep-down handler returns
                    // false. Otherwise the drag is left to that handler.
                    if (!Singleton<InputManager>.Instance.OnMouseLeftKeepDown())
                    {
                        // The ray origins map both screen points to world space. The camera moves
                        // by the opposite of that delta, so the world point under the finger stays
                        // under it.
                        Ray startRay = m_IsoCamera.ScreenPointToRay(m_TouchStartPosition);
                        Ray endRay = m_IsoCamera.ScreenPointToRay(finger0.position);
                        Vector3 dis = endRay.origin - startRay.origin;
                        float rX = dis.x * -1;
                        float rY = dis.y * -1;
                        tX = m_TouchStartCameraPosition.x + rX;
                        tY = m_TouchStartCameraPosition.y + rY;

                        SetPosition(tX, tY);
                    }

                }
            }
            else if (touchCount == 2)
            {
                Touch finger0 = Input.GetTouch(0);
                Touch finger1 = Input.GetTouch(1);
                // When either finger lifts, the drag is re-anchored to the remaining finger and
                // the frame ends. The pan then continues without a jump.
                if (finger0.phase == TouchPhase.Ended || finger0.phase == TouchPhase.Canceled)
                {
                    m_TouchStartPosition = finger1.position;
                    m_TouchStartCameraPosition = m_IsoCamera.transform.position;
                    return;
                }
                else if (finger1.phase == TouchPhase.Ended || finger1.phase == TouchPhase.Canceled)
                {
                    m_TouchStartPosition = finger0.position;
                    m_TouchStartCameraPosition = m_IsoCamera.transform.position;
                    return;
                }

                if (finger1.phase == TouchPhase.Began)
                {
                    m_StartPinchDistance = (finger0.position - finger1.position).magnitude;
                    m_TouchStartZoom = m_IsoCamera.orthographicSize;
                }
                float touchDistance = (finger0.position - finger1.position).magnitude;
                // The squared ratio is halved around 1. Pinching from 200 to 100 px gives 2, then
                // 4, then 2.5, so the zoom goes out 2.5 times. Spreading from 200 to 400 gives
                // 0.5, then 0.25, then 0.625.
                float pinchRate = m_StartPinchDistance / touchDistance;
                pinchRate *= pinchRate;
                pinchRate = (pinchRate - 1f) * 0.5f + 1f;
                float newZoom = Mathf.Clamp(m_TouchStartZoom * pinchRate, m_MinZoom, m_MaxZoom);
                SetZoom(newZoom);

                // Re-clamps the current position to the limits of the new zoom without overwriting
                // the transition target.
                SetPosition(m_IsoCamera.transform.position.x, m_IsoCamera.transform.position.y, false);
            }
        }
        else if (Input.GetMouseButton(0) && m_IsMouseMove)
        {
            // Dragging cancels any follow first. Without that, SetPosition would refuse to move
            // during the follow transition.
            StopFollow();
            if (!Singleton<InputManager>.Instance.OnMouseLeftKeepDown())
            {
                Ray startRay = m_IsoCamera.ScreenPointToRay(m_TouchStartPosition);
                Ray endRay = m_IsoCamera.ScreenPointToRay(Input.mousePosition);
                Vector3 dis = endRay.origin - startRay.origin;
                float rX = dis.x * -1;
                float rY = dis.y * -1;
                tX = m_TouchStartCameraPosition.x + rX;
                tY = m_TouchStartCameraPosition.y + rY;

                SetPosition(tX, tY);
            }
        }


        // Click events only fire when no drag is active. A release anywhere is always reported,
        // but it counts as a click only within 5 pixels of the press point.
        if (!m_IsMouseMove)
        {
            if (Input.GetMouseButtonUp(0))
            {
                Singleton<InputManager>.Instance.OnMouseLeftUpAnyWhere();
                if (Vector3.Distance(Input.mousePosition, m_TouchStartPosition) < 5f)
                {
                    Singleton<InputManager>.Instance.OnMouseLeftUp();
                }
            }

            if (Input.GetMouseButtonUp(1))
            {
                Singleton<InputManager>.Instance.OnMouseRightUp();
            }
        }
        

    }

    public void Destroy()
    {
        // After this, any member that reads the camera throws.
        m_IsoCamera = null;

        Singleton<UpdateManager>.Instance.RemoveHandler(this);
    }

    /// <summary>
    /// Snaps straight to the target zoom and position, so the next OnLateUpdate sees both within
    /// tolerance and completes the transition. Without a camera it clears the flags directly.
    /// </summary>
    private void TransitionComplete()
    {
        if (m_IsoCamera != null)
        {
            m_IsoCamera.orthographicSize = m_ToZoom;
            m_IsoCamera.transform.position = m_ToPosition;
        }
        else
        {
            this.IsTransition = false;
            m_IsLock = false;
        }
    }

    /// <summary>
    /// 跟随一个物体
    /// </summary>
    public void StartFollow(GameObject go,Vector2 offset)
    {
        // A null object is ignored. Input stays unlocked during a follow, and a drag ends it
        // through StopFollow. The first target position has no offset; the next frame adds the
        // offset.
        if (go != null)
        {
            m_FollowTarget = go;
            m_FollowTargetOffset = offset;
            m_IsTransition = true;
            m_ToPosition = new Vector3(go.transform.position.x, go.transform.position.y, Position.z);
            m_ZoomSpeed = m_DefaultSpeed;
            m_MoveSpeed = m_DefaultSpeed;
            m_RecoverZoom = Zoom;
        }
    }
    /// <summary>
    /// 停止跟随
    /// </summary>
    public void StopFollow()
    {
        // Does nothing when not following. Otherwise it snaps to the current target and closes the
        // ActorPanel if it is open.
        if (m_FollowTarget != null)
        {
            m_FollowTarget = null;
            TransitionComplete();
            if (Singleton<UIManager>.Instance.IsOpen(typeof(ActorPanel)))
                Singleton<UIManager>.Instance.Close(typeof(ActorPanel));
        }
    }
    public GameObject FollowTarget
    {
        get { return m_FollowTarget; }
    }
    public void SetZoomTo(float zoom)
    {
        TransitionTo(zoom, Position.x, Position.y, m_DefaultSpeed);
    }
    /// <summary>
    /// The second argument is passed on as the lerp speed, not a duration.
    /// </summary>
    public void SetZoomTo(float zoom,float time)
    {
        TransitionTo(zoom, Position.x, Position.y, time);
    }
    public void SetPositionTo(float x, float y)
    {
        TransitionTo(Zoom, x, y, m_DefaultSpeed);
    }
    public void SetPositionTo(float x, float y,float time)
    {
        TransitionTo(Zoom, x, y, time);
    }
    /// <summary>
    /// 设置相机的视野范围
    /// </summary>
    public void SetZoom(float zoom,bool isReset = true)
    {
        // The zoom is ignored while scene clicks or the camera are locked, and during a transition
        // that is not a follow.
        if (IsLockSceneClick())
            return;
        if (IsLockCamera())
            return;

        if (m_IsTransition && m_FollowTarget == null)
            return;

        // When isReset is false, the zoom and position targets are left untouched, so a running
        // follow keeps its goal.
        if (isReset)
            m_ToZoom = zoom;

        m_IsoCamera.orthographicSize = zoom;

        // The visible height is twice the orthographic size, and the width is that times the
        // aspect ratio. Zoom 5 with aspect 1.6 shows 10 by 16, so a 0..1280 by 0..800 view rect
        // limits the centre to x 8..1272 and y 5..795.
        float h = Zoom * 2;
        float w = h*m_ResolutionRate;
        float hHalf = h * 0.5f;
        float wHalf = w * 0.5f;

        m_LimitRect.xMin = m_ViewRect.xMin + wHalf;
        m_LimitRect.xMax = m_ViewRect.xMax - wHalf;

        m_LimitRect.yMin = m_ViewRect.yMin + hHalf;
        m_LimitRect.yMax = m_ViewRect.yMax - hHalf;

  
        Vector3 moveTo = Position;


        if(moveTo.x <= m_LimitRect.xMin)
        {
            moveTo.x = m_LimitRect.xMin;
        }
        if(moveTo.x >= m_LimitRect.xMax)
        {
            moveTo.x = m_LimitRect.xMax;
        }

        if(moveTo.y <= m_LimitRect.yMin)
        {
            moveTo.y = m_LimitRect.yMin;
        }
        if(moveTo.y >= m_LimitRect.yMax)
        {
            moveTo.y = m_LimitRect.yMax;
        }

        // If the view rect is smaller than the visible area, xMin exceeds xMax, so both clamps
        // above fire and this centres the camera instead. The same holds for y below.
        if (moveTo.x <= m_LimitRect.xMin && moveTo.x >= m_LimitRect.xMax)
        {
            moveTo.x = m_LimitRect.center.x;
        }

        if (moveTo.y <= m_LimitRect.yMin && moveTo.y >= m_LimitRect.yMax)
        {
            moveTo.y = m_LimitRect.center.y;
        }
        if (isReset)
            m_ToPosition = moveTo;

        m_IsoCamera.transform.localPosition = moveTo;
    }
    /// <summary>
    /// 设置相机的位置
    /// </summary>
    public void SetPosition(float x,float y,bool isReset = true)
    {
        // Unlike SetZoom, this does not check IsLockCamera, and it refuses during any transition,
        // including a follow. The z is fixed at -100 here.
        if (IsLockSceneClick())
            return;
        if (m_IsTransition)
            return;

        float h = Zoom * 2;
        float w = h*m_ResolutionRate;
        float hHalf = h * 0.5f;
        float wHalf = w * 0.5f;

        m_LimitRect.xMin = m_ViewRect.xMin + wHalf;
        m_LimitRect.xMax = m_ViewRect.xMax - wHalf;

        m_LimitRect.yMin = m_ViewRect.yMin + hHalf;
        m_LimitRect.yMax = m_ViewRect.yMax - hHalf;

        

        Vector3 moveTo = new Vector3(x, y, -100);


        if(moveTo.x <= m_LimitRect.xMin)
        {
            moveTo.x = m_LimitRect.xMin;
        }
        if(moveTo.x >= m_LimitRect.xMax)
        {
            moveTo.x = m_LimitRect.xMax;
        }

        if(moveTo.y <= m_LimitRect.yMin)
        {
            moveTo.y = m_LimitRect.yMin;
        }
        if(moveTo.y >= m_LimitRect.yMax)
        {
            moveTo.y = m_LimitRect.yMax;
        }

        if (moveTo.x <= m_LimitRect.xMin && moveTo.x >= m_LimitRect.xMax)
        {
            moveTo.x = m_LimitRect.center.x;
        }

        if (moveTo.y <= m_LimitRect.yMin && moveTo.y >= m_LimitRect.yMax)
        {
            moveTo.y = m_LimitRect.center.y;
        }
        if (isReset)
            m_ToPosition = moveTo;


        m_IsoCamera.transform.localPosition = moveTo;
    }

    public void TransitionTo(float zoom, float x,float y)
    {
        TransitionTo(zoom, x, y, m_DefaultSpeed);
    }

    public void TransitionTo(float zoom, float x, float y,float speed)
    {
        m_IsLock = true;
        m_IsTransition = true;
        // Only the zoom is clamped. The target position is not checked against the limit rect,
        // since SetZoom and SetPosition bail out during the transition.
        m_ToZoom = Mathf.Clamp(zoom,m_MinZoom,m_MaxZoom);
        m_ToPosition = new Vector3(x, y, Position.z);
        m_ZoomSpeed = speed;
        m_MoveSpeed = speed;
        DispatchEvent(CameraEventType.TransitionStart);
    }

    public bool IsPosition(Vector3 position)
    {
        // Ignores z and uses the same 0.01 tolerance that ends a transition.
        position.z = Position.z;
        return Vector3.Distance(Position, position) <= 0.01f;
    }

    public bool IsZoom(float zoom)
    {
        return Mathf.Abs(zoom - Zoom) <= 0.01f;
    }

    public float MinZoom
    {
        get { return m_MinZoom; }
    }

    public float MaxZoom
    {
        get { return m_MaxZoom; }
    }
}
