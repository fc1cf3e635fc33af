/*
 * Wraps a node that already exists instead of cloning a prefab. SetDisplayObject builds the lookup
 * before calling Init, so Init overrides can already find child nodes. Show activates the node,
 * adds events once and refreshes on every call. Hide removes the events before deactivating the
 * node. Open only shows.
 */
using UnityEngine;

/// <summary>
/// 子界面基类：挂在已有节点上（SetDisplayObject），由所属界面或ScrollView/ToggleGroups驱动
/// </summary>
public class SubPanel
{
    protected GameObject m_DisplayObject;
    protected int m_ScrollIndex;
    private bool m_IsEventAdded;

    protected opLogicBase opLogicBase { get; private set; }

    public void SetDisplayObject(GameObject go)
    {
        m_DisplayObject = go;
        opLogicBase = new opLogicBase(go);
        Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void Open(params object[] arg)
    {
        Show();
    }

    /// <summary>
    /// 显示：激活节点，注册事件并刷新
    /// </summary>
    public virtual void Show()
    {
        m_DisplayObject.SetActive(true);
        if (!m_IsEventAdded)
        {
            m_IsEventAdded = true;
            AddEvent();
        }
        // Refresh runs on every Show, not just the first, so the shown data is rebuilt each time.
        Refresh();
    }

    public virtual void Hide()
    {
        if (m_IsEventAdded)
        {
            m_IsEventAdded = false;
            RemoveEvent();
        }
        m_DisplayObject.SetActive(false);
    }

    public virtual void Refresh()
    {
    }

    protected virtual void AddEvent()
    {
    }

    protected virtual void RemoveEvent()
    {
    }

    public GameObject DisplayObject
    {
        get { return m_DisplayObject; }
    }

    /// <summary>
    /// 响应点击的节点
    /// </summary>
    public virtual GameObject ClickRespondObject
    {
        get { return m_DisplayObject; }
    }

    public virtual int ScrollIndex
    {
        get { return m_ScrollIndex; }
        set { m_ScrollIndex = value; }
    }
}
