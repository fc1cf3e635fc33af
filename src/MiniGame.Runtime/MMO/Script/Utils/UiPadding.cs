using UnityEngine;

/// <summary>
/// 填充适配
/// </summary>
public class UiPadding : MonoBehaviour
{
    /// <summary>
    /// 最大适配比例
    /// </summary>
    const float MaxRate = 2.08f;
    /// <summary>
    /// On canvases wider than 2.08:1, Awake moves this element inward once. An element with both
    /// anchors on the left edge shifts right, and one with both anchors on the right edge shifts
    /// left, each by half the extra width; any other anchoring is left alone.
    /// </summary>
    void Awake()
    {
        var rectTransform = transform as RectTransform;
        var uiRate = UIManager.Instance.CanvasSize.x / UIManager.Instance.CanvasSize.y;
        if (rectTransform != null && uiRate > MaxRate)
        {
            var anchorMin = rectTransform.anchorMin;
            if (anchorMin.x.Equals(0))
            {
                anchorMin = rectTransform.anchorMax;
                if (anchorMin.x.Equals(0))
                {
                    float arv = (uiRate - MaxRate) / 2;
                    // The offset is half the excess ratio times the canvas height. A 2400x1000
                    // canvas has ratio 2.4, so arv is 0.16 and the offset is 160.
                    float offset = arv * UIManager.Instance.CanvasSize.y;
                    rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x + offset,
                        rectTransform.anchoredPosition.y);
                    return;
                }
            }
            // Reached when either anchor fails the left-edge test, so the right-edge test starts
            // again from anchorMin.
            anchorMin = rectTransform.anchorMin;
            if (anchorMin.x.Equals(1))
            {
                anchorMin = rectTransform.anchorMax;
                if (anchorMin.x.Equals(1))
                {
                    float arv = (uiRate - MaxRate) / 2;
                    float offset = -arv * UIManager.Instance.CanvasSize.y;
                    rectTransform.anchoredPosition = new Vector3(rectTransform.anchoredPosition.x + offset,
                        rectTransform.anchoredPosition.y);
                }
            }
        }
    }
}
