/*
 * Shrinks the object to OnPressScale while a pointer is held down on it and sets the scale to one
 * on release, so any earlier scale other than one is not restored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 游戏按钮
/// </summary>
public class GameButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// 按下缩放比例
    /// </summary>
    public Vector3 OnPressScale = new Vector3(0.9f, 0.9f, 0.9f);

    public void OnPointerDown(PointerEventData eventData)
    {
        gameObject.transform.localScale = OnPressScale;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        gameObject.transform.localScale = Vector3.one;
    }
}
