/*
 * Box-shaped trigger that runs the base setup, then centres the box at the offset with the given
 * size.
 */
using UnityEngine;

/// <summary>
/// 盒形范围触发器
/// </summary>
public class BoxColliderHandler : ColliderHandler<BoxCollider>
{
    public void Init(string keyCode, System.Action<Collider> enterHandler, System.Action<Collider> exitHandler, Vector3 offset, Vector3 size)
    {
        Init(keyCode, enterHandler, exitHandler);
        m_Collider.center = offset;
        m_Collider.size = size;
    }
}
