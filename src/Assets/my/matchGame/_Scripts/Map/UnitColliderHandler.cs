/*
 * Wraps a trigger SphereCollider on the unit's GameObject. Init finds or adds the collider and
 * makes it a trigger, and the properties then read or write its radius, center, enabled flag, the
 * Unity tag and the transform's pose. Init must run before Radius or Offset are used, because both
 * dereference the collider that Init stores.
 */
using UnityEngine;

/// <summary>
/// 单位（角色、建筑）的碰撞体，供范围检测和子弹识别，Id为单位Id
/// </summary>
public class UnitColliderHandler : MonoBehaviour
{
    public long Id;
    private TagType m_TagType;
    private SphereCollider m_Collider;

    public void Init()
    {
        m_Collider = this.gameObject.GetComponent<SphereCollider>();
        if (m_Collider == null)
        {
            m_Collider = this.gameObject.AddComponent<SphereCollider>();
        }
        m_Collider.isTrigger = true;
    }

    public TagType TagType
    {
        get { return m_TagType; }
        set
        {
            m_TagType = value;
            // The Unity tag is set to the enum name, so a tag with exactly that name must be
            // defined in the project.
            this.gameObject.tag = m_TagType.ToString();
        }
    }

    public bool Enabled
    {
        get { return this.enabled; }
        set
        {
            this.enabled = value;
            if (m_Collider != null)
                m_Collider.enabled = value;
        }
    }

    public float Radius
    {
        get { return m_Collider.radius; }
        set { m_Collider.radius = value; }
    }

    public Vector2 Offset
    {
        get { return m_Collider.center; }
        // The Vector2 widens to the Vector3 center with z = 0, and reading it back drops z.
        set { m_Collider.center = value; }
    }

    public Vector3 Position
    {
        get { return this.transform.position; }
        set { this.transform.position = value; }
    }

    public Vector3 Rotation
    {
        get { return this.transform.localEulerAngles; }
        set { this.transform.localEulerAngles = value; }
    }
}
