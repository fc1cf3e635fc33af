/*
 * Pans and zooms an orthographic camera with the mouse and keeps its view inside the world
 * rectangle ViewRect. Update turns scroll-wheel input into a clamped orthographic size for
 * SetZoom, and turns a left-button drag into a target position for SetPosition. Both methods
 * compute the visible half extents from orthographicSize and the pixel aspect ratio, shrink
 * ViewRect by them, and clamp the camera centre into the result. The attribute makes Update and
 * OnDrawGizmos run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraRectTest : MonoBehaviour
{
    [SerializeField]
    private Camera m_Camera;

    [SerializeField]
    private Vector2 m_Zoom = new Vector2(1, 6);

    [SerializeField]
    private Vector2 m_Size = new Vector2(1366, 768);

    [SerializeField]
    private Rect m_ViewRect = new Rect(-5,-5,10,10);

    /// <summary>
    /// Screen point and camera position captured on the press; each drag frame offsets from these
    /// rather than from the previous frame.
    /// </summary>
    private Vector2 m_TouchStartPosition;
    private Vector3 m_TouchStartCameraPosition;
    /// <summary>
    /// True from a left-button press until its release; the release check runs first in Update, so
    /// a press in a later frame can start a new drag.
    /// </summary>
    private bool m_IsMouseMove;

    public Camera Camera
    {
        get { return m_Camera; }
    }

    public Vector2 Size
    {
        get { return m_Size; }
        set { m_Size = value; }
    }

    public Rect ViewRect
    {
        get { return m_ViewRect; }
        set { m_ViewRect = value; }
    }

    public Vector2 Zoom
    {
        get { return m_Zoom; }
        set { m_Zoom = value; }
    }

    // Use this for initialization
    public void Awake()
    {
        m_Camera = GetComponent<Camera>();
    }

    // Update is called once per frame
    public void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            m_IsMouseMove = false;
        }

        float scrollY = Input.GetAxis("Mouse ScrollWheel");
        if (!scrollY.Equals(0F))
        {
            if (m_Camera.pixelRect.Contains(Input.mousePosition))
            {
                // A positive wheel value lowers orthographicSize and so zooms in: with size 4 and
                // scrollY 0.1, zoom becomes 3.8, then it is clamped between m_Zoom.x and m_Zoom.y.
                float zoom = (scrollY * -2F) + m_Camera.orthographicSize;
                zoom = Mathf.Clamp(zoom, m_Zoom.x, m_Zoom.y);
                SetZoom(zoom);
            }
        }

        float curPosX = m_Camera.transform.position.x;
        float curPosY = m_Camera.transform.position.y;
        //拖动
        if (Input.GetMouseButtonDown(0) && !m_IsMouseMove)
        {
            m_TouchStartPosition = Input.mousePosition;
            m_TouchStartCameraPosition = m_Camera.transform.position;
            m_IsMouseMove = true;
        }

        if (Input.GetMouseButton(0) && m_IsMouseMove)
        {
            // For an orthographic camera the ray origin lies at the screen point's world position,
            // so the difference of origins is the mouse movement in world units; it is negated so
            // the scene follows the cursor.
            var tRay = m_Camera.ScreenPointToRay(m_TouchStartPosition);
            Vector3 dRay = m_Camera.ScreenPointToRay(Input.mousePosition).origin - tRay.origin;
            float sx = dRay.x * -1;
            float sy = dRay.y * -1;
            curPosX = m_TouchStartCameraPosition.x + sx;
            curPosY = m_TouchStartCameraPosition.y + sy;
            SetPosition(curPosX, curPosY);
        }
    }

    public void SetZoom(float value)
    {
        m_Camera.orthographicSize = value;

        float orthographicSize = m_Camera.orthographicSize;
        float scale = m_Camera.pixelWidth / (float)m_Camera.pixelHeight;
        float height = orthographicSize * 2F;
        // Visible width is the height times the pixel aspect ratio: size 6 gives height 12, and at
        // 1366 by 768 a width of about 21.3.
        float width = height * scale;

        Singleton<LogMgr>.Instance.Log("viewRect", ViewRect.xMin, m_ViewRect.yMin, m_ViewRect.xMax, m_ViewRect.yMax);
        Singleton<LogMgr>.Instance.Log("width", width, "height", height);

        var tgp = m_Camera.transform.localPosition;

        float hight_half = height * 0.5F;
        float width_half = width * 0.5F;

        // Allowed range for the camera centre is ViewRect shrunk by half the visible size on each
        // side, so the view edges stay within ViewRect's edges.
        Rect actRect = new Rect();
        actRect.xMin = ViewRect.xMin + width_half;
        actRect.xMax = ViewRect.xMax - width_half;
        actRect.yMin = ViewRect.yMin + hight_half;
        actRect.yMax = ViewRect.yMax - hight_half;

        Singleton<LogMgr>.Instance.Log("ToPosition",tgp);
        if (tgp.x <= actRect.xMin)
        {
            tgp.x = actRect.xMin;
        }

        if (tgp.x >= actRect.xMax)
        {
            tgp.x = actRect.xMax;
        }

        if (tgp.y <= actRect.yMin)
        {
            tgp.y = actRect.yMin;
        }

        if (tgp.y >= actRect.yMax)
        {
            tgp.y = actRect.yMax;
        }

        // When the view is wider than ViewRect, actRect is inverted and the clamps above leave x
        // at xMax, below xMin; both tests then hold and the camera is centred. With ViewRect from
        // -5 to 5 and half width 10.67, xMin is 5.67, xMax is -5.67 and x becomes 0.
        if (tgp.x <= actRect.xMin && tgp.x >= actRect.xMax)
        {
            tgp.x = actRect.center.x;
        }

        if (tgp.y <= actRect.yMin && tgp.y >= actRect.yMax)
        {
            tgp.y = actRect.center.y;
        }

        m_Camera.transform.position = tgp;
    }

    public void SetPosition(float x,float y,bool isReset = true)
    {
        float orthographicSize = m_Camera.orthographicSize;
        float scale = m_Camera.pixelWidth / (float)m_Camera.pixelHeight;
        float height = orthographicSize * 2F;
        float width = height * scale;
        float hight_half = height * 0.5F;
        float width_half = width * 0.5F;
        Rect actRect = new Rect();
        actRect.xMin = ViewRect.xMin + width_half;
        actRect.xMax = ViewRect.xMax - width_half;
        actRect.yMin = ViewRect.yMin + hight_half;
        actRect.yMax = ViewRect.yMax - hight_half;

        Singleton<LogMgr>.Instance.Log(m_Camera.pixelRect);

        // Z is taken from the current camera position, so only x and y change.
        var tgp = new Vector3(x, y, m_Camera.transform.position.z);
        if (tgp.x <= actRect.xMin)
        {
            tgp.x = actRect.xMin;
        }

        if (tgp.x >= actRect.xMax)
        {
            tgp.x = actRect.xMax;
        }

        if (tgp.y <= actRect.yMin)
        {
            tgp.y = actRect.yMin;
        }

        if (tgp.y >= actRect.yMax)
        {
            tgp.y = actRect.yMax;
        }

        if (tgp.x <= actRect.xMin && tgp.x >= actRect.xMax)
        {
            tgp.x = actRect.center.x;
        }

        if (tgp.y <= actRect.yMin  && tgp.y >= actRect.yMax)
        {
            tgp.y = actRect.center.y;
        }

        m_Camera.transform.position = tgp;
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        // Traces ViewRect's four edges at z 0.
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMin, m_ViewRect.yMin), new Vector3(m_ViewRect.xMin, m_ViewRect.yMax));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMin, m_ViewRect.yMax), new Vector3(m_ViewRect.xMax, m_ViewRect.yMax));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMax, m_ViewRect.yMax), new Vector3(m_ViewRect.xMax, m_ViewRect.yMin));
        Gizmos.DrawLine(new Vector3(m_ViewRect.xMax, m_ViewRect.yMin), new Vector3(m_ViewRect.xMin, m_ViewRect.yMin));
    }
}
