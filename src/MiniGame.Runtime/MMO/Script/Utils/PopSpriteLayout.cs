/*
 * Base for a row of pop-up sprites. Subclasses supply the renderers and the horizontal padding.
 * UpdateLayout places each active renderer at the running width and keeps the total width and the
 * tallest height in Size. It then shifts m_Transform so the row is left-, centre- or right-aligned
 * on its origin.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 弹出精灵布局
/// </summary>
public abstract class PopSpriteLayout
{
    protected SpriteLayoutType m_LayoutType = SpriteLayoutType.Center;

    protected GameObject m_Root;
    protected Renderer m_Render;

    protected Vector3 m_Offset;

    protected int m_Value;

    protected bool m_IsCrit;

    protected Sequence m_Sequence;

    private const float Duration = 0.6f;

    private const float MoveSize = 0.4f;

    protected string m_Id;

    protected Vector2 m_Size;

    protected Transform m_Transform;

    protected abstract List<SpriteRenderer> GetRenders();

    protected void UpdateLayout()
    {
        List<SpriteRenderer> list = GetRenders();
        if (list != null && list.Count > 0)
        {
            // Size is reset only when there are renderers, so a null or empty list keeps the
            // previous Size for alignment. Inactive renderers keep their old position.
            m_Size.Set(0, 0);
            for (int i = 0; i < list.Count; i++)
            {
                var showRender = list[i];
                if (showRender.gameObject.activeSelf)
                {
                    showRender.transform.localPosition = new Vector3(m_Size.x, 0, 0);
                    var sprite = showRender.sprite;
                    var width = sprite.rect.width / (sprite.pixelsPerUnit);
                    var height = sprite.rect.height / (sprite.pixelsPerUnit);
                    // Padding follows every sprite, the last one included. Sprites 64 and 32
                    // pixels wide at 100 pixels per unit with padding 0.1 sit at 0 and 0.74 and
                    // give a width of 1.16; centred, the row shifts left by 0.58.
                    m_Size.x += width + WidthPadding;
                    m_Size.y = Mathf.Max(m_Size.y, height);
                }
            }
        }
        switch (m_LayoutType)
        {
            case SpriteLayoutType.Left:
                m_Transform.localPosition = Vector3.zero;
                break;
            case SpriteLayoutType.Center:
                m_Transform.localPosition = new Vector3(-Size.x * 0.5f, 0);
                break;
            case SpriteLayoutType.Right:
                m_Transform.localPosition = new Vector3(-Size.x, 0);
                break;
        }
    }

    public Vector2 Size
    {
        get { return m_Size; }
    }

    protected abstract float WidthPadding { get; }
}
