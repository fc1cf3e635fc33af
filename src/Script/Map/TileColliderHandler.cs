/*
 * Builds a trigger mesh collider on its own game object from the shared vertex list
 * MapType.RallyMeshVertives and forwards trigger enter and exit events to the callbacks given to
 * Init. Enabled switches the component and the collider together. Destroy drops the callbacks and
 * removes both the collider and this component.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileColliderHandler : MonoBehaviour, IColliderHandler
{
    #region Properties
    private System.Action<Collider> m_EnterHandler;
    private System.Action<Collider> m_ExitHandler;

    private MeshFilter m_Filter;
    private MeshCollider m_Collider;
    private Vector3 m_Offset;
    private string m_KeyCode;

    #endregion

    #region Init
    public void Init(string keyCode, System.Action<Collider> enterHandler, System.Action<Collider> exitHandler, int size)
    {
        m_KeyCode = keyCode;
        m_EnterHandler = enterHandler;
        m_ExitHandler = exitHandler;

        m_Filter = this.gameObject.GetComponent<MeshFilter>();
        if (m_Filter == null)
        {
            m_Filter = this.gameObject.AddComponent<MeshFilter>();
        }

        m_Collider = this.gameObject.GetComponent<MeshCollider>();
        if (m_Collider == null)
        {
            m_Collider = this.gameObject.AddComponent<MeshCollider>();
        }

        Vector3[] vertices = MapType.RallyMeshVertives;
        Mesh rendererMesh = new Mesh();
        List<int> triangls = new List<int>();
        // With n vertices this makes n-1 triangles (i, i+1, n-1-i). For example, 4 vertices give 9
        // indices, starting with (0,1,3).
        for (int i = 0; i < vertices.Length - 1; i++)
        {
            triangls.Add(i);
            triangls.Add(i + 1);
            triangls.Add(vertices.Length - i - 1);
        }
        rendererMesh.vertices = vertices;
        rendererMesh.triangles = triangls.ToArray();

        rendererMesh.RecalculateBounds();
        rendererMesh.RecalculateNormals();
        m_Filter.mesh = rendererMesh;
        m_Collider.sharedMesh = rendererMesh;
        // Unity allows a mesh collider to be a trigger only when it is convex.
        m_Collider.convex = true;
        m_Collider.isTrigger = true;


        // The mesh is scaled uniformly by 2*size+1, so size 2 gives a scale of 5 on each axis.
        this.gameObject.transform.localScale = new Vector3(size * 2 + 1, size * 2 + 1, size * 2 + 1);
    }
    #endregion

    public bool Enabled
    {
        get
        {
            return base.enabled;
        }
        set
        {
            base.enabled = value;
            if (this.m_Collider != null)
            {
                this.m_Collider.enabled = value;
            }
        }
    }

    /// <summary>
    /// Events are forwarded only while Enabled is true and a callback was supplied.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if (Enabled && m_EnterHandler != null)
        {
            m_EnterHandler(collider);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (Enabled && m_ExitHandler != null)
        {
            m_ExitHandler(collider);
        }
    }

    public GameObject GameObject
    {
        get
        {
            return this.gameObject;
        }
    }

    /// <summary>
    /// Clearing the callbacks first stops any trigger events that arrive before destruction from
    /// reaching the old owner.
    /// </summary>
    public void Destroy()
    {
        m_KeyCode = null;
        m_EnterHandler = null;
        m_ExitHandler = null;
        if (m_Collider != null)
        {
            GameObject.Destroy(m_Collider);
            m_Collider = null;
        }

        GameObject.Destroy(this);
    }
}
