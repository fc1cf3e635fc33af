/*
 * Tags a GameObject's 2D box collider with an id and a tag type. Setting TagType also sets the
 * Unity tag to the enum's name, and Enabled switches both the collider and this component
 * together.
 */
using UnityEngine;

public class InputColliderHandler : MonoBehaviour
{
    public long Id;
    public TagType m_TagType;
    private bool m_Enabled = true;

    private BoxCollider2D m_Collider;

    public void Awake()
    {
        m_Collider = this.gameObject.GetComponent<BoxCollider2D>();
    }

    public TagType TagType
    {
        get { return m_TagType; }
        set
        {
            m_TagType = value;
            this.gameObject.tag = m_TagType.ToString();
        }
    }
    public bool Enabled
    {
        get { return m_Enabled; }
        set
        {
            m_Enabled = value;
            if (m_Collider != null)
                m_Collider.enabled = m_Enabled;
            this.enabled = m_Enabled;
        }
    }
}
