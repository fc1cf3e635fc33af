using UnityEngine;

/// <summary>
/// 球形范围触发器
/// </summary>
public class SphereColliderHandler : MonoBehaviour, IColliderHandler
{
    private System.Action<Collider> m_EnterHandler;
    private System.Action<Collider> m_ExitHandler;
    private SphereCollider m_Collider;
    private string m_KeyCode;

    public void Init(string keyCode, System.Action<Collider> enterHandler, System.Action<Collider> exitHandler, Vector3 offset, float size)
    {
        m_KeyCode = keyCode;
        m_EnterHandler = enterHandler;
        m_ExitHandler = exitHandler;

        m_Collider = this.gameObject.GetComponent<SphereCollider>();
        if (m_Collider == null)
        {
            m_Collider = this.gameObject.AddComponent<SphereCollider>();
        }
        m_Collider.center = offset;
        m_Collider.radius = size;
        m_Collider.isTrigger = true;
    }

    public bool Enabled
    {
        get { return base.enabled; }
        set
        {
            base.enabled = value;
            if (m_Collider != null)
            {
                m_Collider.enabled = value;
            }
        }
    }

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
