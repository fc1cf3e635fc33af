/*
 * On enable, scales this object uniformly so it fills a canvas larger than the reference size
 * m_Size. The canvas size comes from the RectTransform of m_RootCanvasGo, or from UIManager when
 * that object is not set.
 */
using UnityEngine;

/// <summary>
/// UI全屏
/// </summary>
public class UiFullScreen : MonoBehaviour
{
    /// <summary>
    /// 匹配大小
    /// </summary>
    public Vector2 m_Size = new Vector2(1366f, 768f);

    /// <summary>
    /// 父节点
    /// </summary>
    public GameObject m_RootCanvasGo;

    void OnEnable()
    {
        Vector2 size = Vector2.zero;
        if (m_RootCanvasGo != null)
        {
            size = m_RootCanvasGo.GetComponent<RectTransform>().sizeDelta;
        }
        else
        {
            size = UIManager.Instance.CanvasSize;
        }

        float sacle = 1;
        if (!size.Equals(m_Size))
        {
            // Width is checked first, and height only when the whole-number width does not exceed
            // the reference. A smaller canvas keeps scale 1. For example, 1600x768 gives
            // 1600/1366, about 1.171.
            if(Mathf.FloorToInt(size.x) > Mathf.FloorToInt(m_Size.x)   )
            {
                sacle = size.x / m_Size.x;
            }
            else if (Mathf.FloorToInt(size.y) > Mathf.FloorToInt(m_Size.y) )
            {
                sacle = size.y / m_Size.y;
            }
        }
        transform.localScale = new Vector3(sacle, sacle, sacle);
    }
}
