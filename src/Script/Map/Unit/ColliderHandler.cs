/*
 * Component base that turns a collider of type T on its GameObject into a trigger and forwards
 * enter and exit contacts to callbacks supplied at Init. Subclasses call Init first, then shape
 * m_Collider. Enabled toggles the component and the collider together, and Destroy releases the
 * callbacks and removes both.
 */
using UnityEngine;

/// <summary>
/// 范围触发器基类：触发进入、离开时回调
/// </summary>
public abstract class ColliderHandler<T> : MonoBehaviour, IColliderHandler where T : Collider
{
    private System.Action<Collider> m_EnterHandler;
    private System.Action<Collider> m_ExitHandler;
    protected T m_Collider;
    private string m_KeyCode;

    protected void Init(string keyCode, System.Action<Collider> enterHandler, System.Action<Collider> exitHandler)
    {
        m_KeyCode = keyCode;
        m_EnterHandler = enterHandler;
        m_ExitHandler = exitHandler;

        // An existing collider of type T is reused, so calling Init again does not stack
        // components.
        m_Collider = this.gameObject.GetComponent<T>();
        if (m_Collider == null)
        {
            m_Collider = this.gameObject.AddComponent<T>();
        }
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
        // Enabled is checked here because Unity still delivers trigger messages to disabled
        // scripts.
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
