/*
 * Sphere-shaped trigger that runs the base setup, then centres the sphere at the offset, using the
 * size as its radius.
 */
using UnityEngine;

/// <summary>
/// 球形范围触发器
/// </summary>
public class SphereColliderHandler : ColliderHandler<SphereCollider>
{
    public void Init(string keyCode, System.Action<Collider> enterHandler, System.Action<Collider> exitHandler, Vector3 offset, float size)
    {
        Init(keyCode, enterHandler, exitHandler);
        m_Collider.center = offset;
        m_Collider.radius = size;
    }
}
