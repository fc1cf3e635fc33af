/*
 * Draws a circle outline with a LineRenderer that each DrawCircle call rebuilds, and Clear removes
 * it.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestCircleLine : MonoBehaviour
{
    LineRenderer m_LineRender;

    void Start()
    {
        m_LineRender = GetComponent<LineRenderer>();
    }

    /// <summary>
    /// 绘制圆形
    /// </summary>
    /// <param name="radius">圆形的半径</param>
    /// <param name="offset">圆心的偏移</param>
    /// <param name="lineWidth">线的宽度</param>
    public void DrawCircle(float radius,Vector3 offset, float lineWidth = 0.05F)
    {
        // Any existing renderer is destroyed first, so the block below always creates a fresh one
        // with the new width.
        if (m_LineRender != null)
        {
            DestroyImmediate(m_LineRender);
            m_LineRender = null;
        }
        if (m_LineRender == null)
        {
            m_LineRender = gameObject.AddComponent<LineRenderer>();
            m_LineRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            m_LineRender.receiveShadows = false;
            // Points are in the object's local space, so the circle moves with the object and
            // offset shifts its centre.
            m_LineRender.useWorldSpace = false;
            m_LineRender.startWidth = lineWidth;
            m_LineRender.endWidth = lineWidth;
            m_LineRender.material = Singleton<GameResMgr>.Instance.GetMaterial("Range-Material",MaterialSubFolderName.Common);
        }

        // Point count grows with radius: radius 1 gives 20 points 18 degrees apart, and radius 0.5
        // gives 10. Radius must be positive, since zero gives no points and s[0] below has no
        // element.
        int DetailNum = Mathf.CeilToInt(radius * 20);
        float angle = 360F / DetailNum;
        //计算出圆点数
        List<Vector3> s = new List<Vector3>();
        Quaternion forward = Quaternion.identity;
        for (int i = 0; i < DetailNum; i++)
        {
            // Each point is rotated clockwise about z from straight up by i steps.
            Quaternion to = Quaternion.Euler(forward.eulerAngles.x, forward.eulerAngles.y, forward.eulerAngles.z - (i * angle));
            Vector3 dir = to * Vector3.up * radius + offset;

            Singleton<LogMgr>.Instance.LogWarning(to);
            s.Add(dir);
        }


        m_LineRender.positionCount = DetailNum + 1;
        for (int j = 0; j < DetailNum; j++)
        {
            m_LineRender.SetPosition(j, s[j]);
        }
        // The first point is repeated as the last so the line closes the loop.
        m_LineRender.SetPosition(DetailNum, s[0]);
        m_LineRender.sortingLayerName = "GameMap";
        m_LineRender.sortingOrder = 1;
    }

    public void Clear()
    {
        if (m_LineRender != null)
        {
            DestroyImmediate(m_LineRender);
            m_LineRender = null;

            return;
        }
    }
}
