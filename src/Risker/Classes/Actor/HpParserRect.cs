/*
 * Base health bar that follows a unit. Init builds the root and a sprite child only on first use,
 * then reparents, offsets, tints and redraws on every reuse. UpdateHp scales the child
 * horizontally to Hp/HpMax. Refresh decides visibility from the Visible flag, the bar type and
 * whether health is full. Recover parks the root under the cache transform and resets the unit and
 * visibility, keeping the objects for the next Init.
 */
using UnityEngine;

/// <summary>
/// 血条基类：跟随单位显示生命比例
/// </summary>
public abstract class HpParserRect : IPoolInstance
{
    protected IUnit m_Unit;
    protected GameObject m_Root;
    protected Transform m_Bar;
    protected HpBarType m_Type;
    protected bool m_Visible = true;
    protected int m_Layer = 10;

    public virtual void Init(IUnit unit, HpBarType type, Transform parent, Vector3 offset, Color color)
    {
        m_Unit = unit;
        if (m_Root == null)
        {
            m_Root = new GameObject("HpBar");
            m_Bar = new GameObject("Bar").transform;
            m_Bar.SetParent(m_Root.transform);
            m_Bar.gameObject.AddComponent<SpriteRenderer>();
        }
        m_Bar.GetComponent<SpriteRenderer>().color = color;
        m_Root.transform.SetParent(parent);
        m_Root.transform.localPosition = offset;
        Type = type;
        UpdateHp();
    }

    /// <summary>
    /// 按当前生命刷新血条
    /// </summary>
    public virtual void UpdateHp()
    {
        if (m_Unit == null || m_Unit.ProVo == null || m_Bar == null) return;
        // An HpMax of 0 or below yields an empty bar instead of dividing by zero. For example, Hp
        // 30 of 120 gives an x-scale of 0.25, and overheal is clamped to 1.
        float rate = m_Unit.ProVo.HpMax > 0 ? Mathf.Clamp01((float)m_Unit.ProVo.Hp / m_Unit.ProVo.HpMax) : 0f;
        m_Bar.localScale = new Vector3(rate, 1f, 1f);
        Refresh();
    }

    protected virtual void Refresh()
    {
        if (m_Root == null) return;
        bool full = m_Unit != null && m_Unit.ProVo != null && m_Unit.ProVo.Hp >= m_Unit.ProVo.HpMax;
        // UnFlush hides the bar while health is full, and AlwaysHide or Visible false hide it
        // regardless of health.
        bool show = m_Visible && m_Type != HpBarType.AlwaysHide && !(m_Type == HpBarType.UnFlush && full);
        m_Root.SetActive(show);
    }

    public HpBarType Type
    {
        get { return m_Type; }
        set { m_Type = value; Refresh(); }
    }

    public bool Visible
    {
        get { return m_Visible; }
        set { m_Visible = value; Refresh(); }
    }

    public int Layer
    {
        get { return m_Layer; }
        set
        {
            m_Layer = value;
            if (m_Root != null) GameObjectUtils.SetAllChildLayer(m_Root, m_Layer);
        }
    }

    public virtual void Impl() { }

    public virtual void Recover()
    {
        if (m_Root != null)
        {
            m_Root.transform.SetParent(Singleton<GameResMgr>.Instance.CacheTransform);
            m_Root.SetActive(false);
        }
        m_Unit = null;
        m_Visible = true;
    }
}
