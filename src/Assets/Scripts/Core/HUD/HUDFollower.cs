/*
 * Keeps this HUD object over a world target every late frame: the target position plus Offset is
 * projected to screen space through the target camera, then back into world space through the HUD
 * camera, with z flattened to 0. Awake clears all three references, including Inspector values, so
 * they must be assigned through the properties afterwards; until then LateUpdate does nothing.
 */
using UnityEngine;

public class HUDFollower : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_Offset = Vector3.zero;

    [SerializeField]
    private Transform m_Target;

    [SerializeField]
    private Camera m_HUDCamera;

    [SerializeField]
    private Camera m_TargetCamera;

    private Vector3 m_LastPosition = Vector3.zero;

    public Transform Target
    {
        set { m_Target = value; }
        get { return m_Target; }
    }
    public Camera HUDCamera
    {
        set { m_HUDCamera = value; }
        get { return m_HUDCamera; }
    }
    public Camera TargetCamera
    {
        set { m_TargetCamera = value; }
        get { return m_TargetCamera; }
    }

    public Vector3 Offset
    {
        get { return m_Offset; }
        set { m_Offset = value; }
    }

    void Awake()
    {
        m_Target = null;
        m_HUDCamera = null;
        m_TargetCamera = null;
    }

    void LateUpdate()
    {
        if (m_Target == null) return;
        if (m_HUDCamera == null) return;
        if (m_TargetCamera == null) return;

        var worldPosition = Target.transform.position + Offset;
        var screenPosition = m_TargetCamera.WorldToScreenPoint(worldPosition);

        var fixScreenPosition = m_HUDCamera.ScreenToWorldPoint(screenPosition);
        fixScreenPosition.z = 0f;
        // Skips writing the transform when the computed position has not changed.
        if (m_LastPosition == fixScreenPosition) return;
        m_LastPosition = fixScreenPosition;
        transform.position = fixScreenPosition;
    }
}
