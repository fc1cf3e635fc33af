/*
 * Draws a circle outline with a LineRenderer that is added to this game object on first use,
 * working in local space. The circle is rebuilt only when the radius changes, and Clear destroys
 * the renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLogic;

public class RangePainter : MonoBehaviour
{
    private float m_LastRadius = 0;
    private LineRenderer m_LineRender;
    private const int PointRate = 20;

    public void DrawCircle(float radius, Vector3 offset, float lineWidth = 0.05f)
    {
        // A changed radius wipes the old points, so a radius of 0 or less leaves nothing drawn.
        // lineWidth is applied only when the renderer is created, and a new offset with the same
        // radius is ignored by the early return below.
        if (m_LineRender != null && m_LastRadius != radius)
        {
            m_LineRender.positionCount = 0;
            m_LastRadius = 0;
        }
        if (radius <= 0) { return; }

        if (m_LineRender == null)
        {
            m_LineRender = this.gameObject.AddComponent<LineRenderer>();
            m_LineRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            m_LineRender.receiveShadows = false;
            m_LineRender.useWorldSpace = false;
            m_LineRender.startWidth = lineWidth;
            m_LineRender.endWidth = lineWidth;
            m_LineRender.material = Singleton<GameResMgr>.Instance.GetMaterial("Range-Material", MaterialSubFolderName.Common);
            m_LineRender.sortingLayerName = "GameMap";
            m_LineRender.sortingOrder = 1;
        }

        if (m_LastRadius == radius) { return; }
        m_LastRadius = radius;

        // The point count grows with the radius: 1.5 gives ceil(30) = 30 points, 12 degrees apart.
        // Rotating Vector3.up by a negative z angle places the points clockwise in the local x-y
        // plane.
        int numOfPoints = Mathf.CeilToInt(radius * PointRate);
        float angle = 360f / numOfPoints;
        List<Vector3> posList = new List<Vector3>();

        Quaternion rotation = Quaternion.identity;
        for (int i = 0; i < numOfPoints; i++)
        {
            Vector3 pos = ((Quaternion.Euler(rotation.eulerAngles.x,
                rotation.eulerAngles.y,
                rotation.eulerAngles.z - (i * angle))) * Vector3.up) * radius + offset;
            posList.Add(pos);
        }

        // One extra position repeats the first point so the line closes the loop.
        m_LineRender.positionCount = numOfPoints + 1;
        for (int i = 0; i < numOfPoints; i++)
        {
            m_LineRender.SetPosition(i, posList[i]);
        }
        m_LineRender.SetPosition(numOfPoints, posList[0]);
    }

    public void Clear()
    {
        m_LastRadius = 0;
        if (m_LineRender != null)
        {
            // DestroyImmediate removes the component at once, so a DrawCircle call right after
            // Clear adds a fresh renderer.
            GameObject.DestroyImmediate(m_LineRender);
            m_LineRender = null;
        }
    }
}
