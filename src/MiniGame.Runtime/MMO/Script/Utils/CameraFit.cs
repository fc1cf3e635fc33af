/*
 * Pillarboxes the camera on screens wider than 2.02:1 by shrinking its viewport to that aspect and
 * centring it. Narrower screens get the full viewport; the check runs only in Awake.
 */
using UnityEngine;
/// <summary>
/// 相机适配
/// </summary>
public class CameraFit : MonoBehaviour
{
    private Camera m_Camera;
        
    private void Awake()
    {
        m_Camera = GetComponent<Camera>();
        FitCamera(m_Camera, Screen.width / (float)Screen.height);
    }
    /// <summary>
    /// 最大适配比例
    /// </summary>
    const float MaxRate = 2.02f;
    private void FitCamera(Camera camera, float screenRate)
    {
        if (screenRate > MaxRate)
        {
            // A ratio of 2.5 gives width 2.02/2.5 = 0.808 and x = (1-0.808)/2 = 0.096.
            camera.rect = new Rect((1 - (MaxRate / screenRate)) / 2.0f, 0, MaxRate / screenRate, 1);
        }
        else
        {
            camera.rect = new Rect(0, 0, 1, 1);
        }
    }
}
