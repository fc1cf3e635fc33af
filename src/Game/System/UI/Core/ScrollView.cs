/*
 * Maintains a pooled list of SubPanel items, each a copy of a template GameObject placed under a
 * ScrollRect's content, with optional separator objects between items. Init must run first. AddElm
 * reuses or creates a panel, opens it with the given arguments and rebuilds the layout. RemoveAt
 * and Clear hide items but keep them in the pool for later reuse. The first m_Count entries of
 * m_ElmList are the visible items in display order, and the rest are hidden spares. Item clicks
 * are routed through one shared listener to the handler set with AddClickHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollView<T> where T : SubPanel, new()
{
    private ScrollRect m_ScrollRect;
    private RectTransform m_RectTransform;
    private GameObject m_OriginalGo;
    private GameObject m_SplitGo;
    /// <summary>
    /// A value of zero or less means no cap on the number of visible items.
    /// </summary>
    private int m_Limit;

    private Action<T> m_ClickHandler;

    /// <summary>
    /// Holds live items first, then pooled items. The list only grows, because removed panels are
    /// moved to the end.
    /// </summary>
    private List<T> m_ElmList = new List<T>();
    private List<GameObject> m_SplitList = new List<GameObject>();
    private int m_Count;

    public void Init(ScrollRect scrollRect, GameObject originalGo,GameObject splitGo = null, int limit = -1)
    {
        m_ScrollRect = scrollRect;
        m_RectTransform = m_ScrollRect.content;
        m_OriginalGo = originalGo;
        m_SplitGo = splitGo;
        m_Limit = limit;
        m_Count = 0;
        // The template is hidden so that only its copies appear in the list.
        m_OriginalGo.SetActive(false);
    }

    public T AddElm(params object[] arg)
    {
        // When the cap is reached, the oldest item is dropped first. Example: with limit 3 and
        // list [A,B,C], RemoveAt(0) gives [B,C,A] and a count of 2, so index 2 reuses A.
        if (m_Limit > 0 && m_Count >= m_Limit)
        {
            RemoveAt(0);
        }

        // A separator is shown ahead of every item except the first, using the index of the new
        // item.
        if (m_SplitGo != null && Count > 0)
        {
            GameObject splitGo = GetSplitGo(Count);
            splitGo.SetActive(true);
            
        }
        T ret = GetCacheSubPanel(Count);
        ret.Open(arg);
        ret.Show();
        // Set before the count is incremented, so it is the item's zero-based position.
        ret.ScrollIndex = Count;
        ++m_Count;
        // The layout is rebuilt now so that sizes and scroll positions read right after the add
        // reflect the new item.
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
        return ret;
    }

    public T GetElm(int index)
    {
        // Indexes at or past Count are treated as empty and return null. Pooled spares are never
        // returned.
        if (index >= Count)
        {
            return default(T);
        }

        return m_ElmList[index];
    }

    public void RemoveAt(int index)
    {
        if (index >= Count)
        {
            return;
        }
        // The last item has no separator after it, so separators are only moved when the removed
        // item is not last.
        if (m_SplitGo != null && index != Count - 1)
        {
            GameObject go = m_SplitList[index];
            m_SplitList.RemoveAt(index);
            go.SetActive(false);
            m_SplitList.Add(go);
        }

        T panel = m_ElmList[index];
        m_ElmList.RemoveAt(index);
        panel.DisplayObject.SetActive(false);
        // Moving the hidden object to the last sibling keeps the visible objects' transform order
        // matching the list order.
        panel.DisplayObject.transform.SetAsLastSibling();
        // The listener is detached so the hidden panel cannot forward clicks. GetCacheSubPanel
        // attaches it again when the panel is reused.
        UIEventListener.Get(panel.ClickRespondObject, "Click_MapDown").onClick = null;
        m_ElmList.Add(panel);
        --m_Count;
    }

    public void Clear()
    {
        // Only the live range is hidden. List order and the pooled objects are left in place, so
        // the next AddElm starts reusing from index 0.
        for (int i = 0; i < m_Count; i++)
        {
            T panel = m_ElmList[i];
            GameObject go = panel.DisplayObject;
            if (go.activeSelf)
            {
                panel.Hide();
                UIEventListener.Get(panel.ClickRespondObject, "Click_MapDown").onClick = null;
            }
        }
        for (int i = 0; i < m_SplitList.Count; i++)
        {
            GameObject go = m_SplitList[i];
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
        }
        m_Count = 0;
    }

    public void Show()
    {
        for (int i = 0; i < Count; i++)
        {
            m_ElmList[i].Show();
        }
    }

    public void Hide()
    {
        for (int i = 0; i < Count; i++)
        {
            m_ElmList[i].Hide();
        }
    }

    /// <summary>
    /// 重设ScrollRect的最终位置
    /// </summary>
    public void ResetVerticalPosition()
    {
        m_ScrollRect.verticalNormalizedPosition = 1;
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
    }

    /// <summary>
    /// 重设ScrollRect的横向位置
    /// </summary>
    public void ResetHorizontalPosition()
    {
        m_ScrollRect.horizontalNormalizedPosition = 1;
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
    }

    #region 滚动视图元素处理
    /// <summary>
    /// Only one handler is kept, and a new one replaces the old. It is bound to panels as they are
    /// fetched in AddElm, so panels added before this call do not forward clicks.
    /// </summary>
    public void AddClickHandler(Action<T> handler)
    {
        m_ClickHandler = handler;
    }

    public void RemoveClickHandler()
    {
        m_ClickHandler = null;
    }

    /// <summary>
    /// Finds the clicked panel by comparing its click object with the pressed object, and stops at
    /// the first match.
    /// </summary>
    private void ItemClickHandler(PointerEventData eData)
    {
        if (m_ClickHandler != null && m_ElmList.Count > 0)
        {
            for (int i = m_ElmList.Count, index = 0; index < i; index++)
            {
                T elm = m_ElmList[index];
                if (elm.ClickRespondObject == eData.pointerPress)
                {
                    m_ClickHandler(elm);
                    break;
                }
            }
        }
    }

    private T GetCacheSubPanel(int index)
    {
        // Creates template copies until the index exists, so one call may create several copies.
        while (index >= m_ElmList.Count)
        {
            GameObject go = GameObject.Instantiate(m_OriginalGo);
            go.transform.SetParent(m_RectTransform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            T panel = new T();
            panel.SetDisplayObject(go);
            m_ElmList.Add(panel);
        }
        T element = m_ElmList[index];
        if (m_ClickHandler != null)
        {
            // The click is wired only when a handler exists at fetch time.
            UIEventListener.Get(element.ClickRespondObject, "Click_MapDown").onClick = ItemClickHandler;
        }
        return element;
    }
    private GameObject GetSplitGo(int index)
    {
        // Grows the separator pool in the same way, parenting each copy under the content with
        // unit scale.
        while (index >= m_SplitList.Count)
        {
            GameObject go = GameObject.Instantiate(m_SplitGo);
            go.transform.SetParent(m_RectTransform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            m_SplitList.Add(go);
        }
        return m_SplitList[index];
    }
    #endregion

    public int Count
    {
        get { return m_Count; }
    }
   
    //get ScrollSize
    public float Width
    {
        get { return m_RectTransform.sizeDelta.x; }
    }
    public float Height
    {
        get { return m_RectTransform.sizeDelta.y; }
    }
    
    /// <summary>
    /// 滚动面板
    /// </summary>
    public void RollTo(float x, float y)
    {
        // This moves the content transform directly and bypasses the ScrollRect's own positioning.
        m_RectTransform.transform.localPosition = new Vector3(x,y);
        LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
    }
    
    public Rect ViewSize
    {
        get
        {
            // Returns Rect.zero before Init or when no viewport is assigned.
            if (m_ScrollRect != null && m_ScrollRect.viewport != null)
            {
                return m_ScrollRect.viewport.rect;
            }
            return Rect.zero;
        }
    }

    public Rect ContentSize
    {
        get
        {
            if (m_ScrollRect != null && m_ScrollRect.content != null)
            {
                return m_ScrollRect.content.rect;
            }
            return Rect.zero;
        }
    }
    #region 滚动条设置
    
    public void ScrollToLeft()
    {
        HorizontalNormalizedPosition = 0f;
    }
    
    public void ScrollToRight()
    { 
        HorizontalNormalizedPosition = 1f;
    }
    
    /// <summary>
    /// 垂直滚动条位置置于最顶部
    /// </summary>
    public void ScrollToTop()
    {
        VerticalNormalizedPosition = 1f;
    }
    
    /// <summary>
    /// 垂直滚动条位置置于最底部
    /// </summary>
    public void ScrollToBottom()
    {
        VerticalNormalizedPosition = 0f;
    }

    public float HorizontalNormalizedPosition
    {
        get
        {
            if (m_ScrollRect != null)
            {
                return m_ScrollRect.horizontalNormalizedPosition;
            }
            return 0f;
        }
        set
        {
            if (m_ScrollRect != null)
            {
                // The layout is rebuilt before the position is set, so the normalized value
                // applies to the current content size rather than a stale one.
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
                m_ScrollRect.horizontalNormalizedPosition = value;
            }
        }
    }
    
    public float VerticalNormalizedPosition
    {
        get
        {
            if (m_ScrollRect != null)
            {
                return m_ScrollRect.verticalNormalizedPosition;
            }
            return 0f;
        }
        set
        {
            if (m_ScrollRect != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
                m_ScrollRect.verticalNormalizedPosition = value;
            }
        }
    }

    public Vector2 NormalizedPosition
    {
        get
        {
            if (m_ScrollRect != null)
            {
                return m_ScrollRect.normalizedPosition;
            }
            return Vector2.zero;
        }
        set
        {
            if (m_ScrollRect != null)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(m_RectTransform);
                m_ScrollRect.normalizedPosition = value;
            }
        }
    }
    #endregion

    /// <summary>
    /// GameObject
    /// </summary>
    public GameObject GameObject
    {
        get 
        {
            return m_ScrollRect.gameObject;
        }
    }
}
