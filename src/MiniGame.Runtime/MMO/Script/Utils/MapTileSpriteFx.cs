/*
 * Holds a tint color and applies it to the SpriteRenderer on the same object through FxColor. The
 * four public preset colors are not read in this class. A value set before Awake is only stored,
 * so Awake applies it once the renderer is found, and OnDisable resets the tint to white.
 */
using UnityEngine;

/// <summary>
/// 地块特效
/// </summary>
public class MapTileSpriteFx : MonoBehaviour
{
    /// <summary>
    /// 默认颜色
    /// </summary>
    public Color m_DefaultColor = Color.white;
    /// <summary>
    /// 锁定颜色
    /// </summary>
    public Color m_LockedColor = Color.white;
    /// <summary>
    /// 未知颜色
    /// </summary>
    public Color m_UnknowColor = Color.white;
    /// <summary>
    /// 探索中颜色
    /// </summary>
    public Color m_ExploringwColor = Color.white;

    private Color m_Color = Color.white;

    private SpriteRenderer m_Render;

    void Awake()
    {
        if ((m_Render == null))
        {
            m_Render = transform.GetComponent<SpriteRenderer>();
        }

        FxColor = m_Color;
    }

    public Color FxColor
    {
        get { return m_Color; }
        set
        {
            m_Color = value;
            if ((m_Render != null))
            {
                m_Render.color = m_Color;
            }
        }
    }

    void OnDisable()
    {
        FxColor = Color.white;
    }
}
