/*
 * Keeps a pooled list of toggle-like items under a parent transform and allows one selection among
 * them. AddElm reuses or clones the next item, binds its click object to ItemClickHandler, and
 * opens and shows it. A click finds the live item whose display object was pressed and passes it
 * to SetSelectElm. That method clears the previous item's IsSelect, sets the new one and calls the
 * optional select handler. Removed or cleared items stay in the pool for reuse.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 模拟ToggleGroup及Toggle的行为
/// </summary>
/// <typeparam name="T"></typeparam>
public class ToggleGroups<T> where T : SubPanel, IToggleElm, new() 
{
    private RectTransform m_RectTransform;
    private GameObject m_OriginalGo;
    private Action<T> m_SelectHandler;
    
    private T m_SelectedItem;
    private List<T> m_ElmList = new List<T>();
    private int m_Count;

    public void Init(Transform parent,GameObject originalGo)
    {
        // The cast requires the parent to be a RectTransform and throws otherwise.
        m_RectTransform = (RectTransform)parent;
        m_OriginalGo = originalGo;
        m_Count = 0;
    }
    
    public T AddElm(params object[] arg)
    {
        T ret = GetCacheSubPanel(Count);
        ret.Open(arg);
        ret.Show();
        ++m_Count;
        return ret;
    }

    public T GetElm(int index)
    {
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

        T element = m_ElmList[index];
        m_ElmList.RemoveAt(index);
        element.DisplayObject.SetActive(false);
        UIEventListener.Get(element.ClickRespondObject, "Click_MapDown").onClick = null;
        m_ElmList.Add(element);
        --m_Count;
    }

    public void Clear()
    {
        for (int i = 0; i < Count; i++)
        {
            T panel = m_ElmList[i];
            panel.Hide();
            UIEventListener.Get(panel.ClickRespondObject, "Click_MapDown").onClick = null;
        }
        m_Count = 0;
    }

    #region 滚动视图元素处理
    public void AddSelectHandler(Action<T> handler)
    {
        m_SelectHandler = handler;
    }

    public void RemoveSelectHandler()
    {
        m_SelectHandler = null;
    }

    public void SetSelectElm(int index)
    {
        // Out-of-range indices are ignored, leaving the current selection unchanged.
        if (index < 0 || index >= Count)
        {
            return;
        }

        T elm = m_ElmList[index];
        SetSelectElm(elm);
    }

    public void SetSelectElm(T elm)
    {
        // Selecting the item that is already selected still runs the handler again.
        if (m_SelectedItem != null)
        {
            // m_SelectedItem survives Clear and RemoveAt; if that object is reopened from the
            // pool, this line sets its IsSelect to false.
            m_SelectedItem.IsSelect = false;
        }

        elm.IsSelect = true;
        m_SelectedItem = elm;
        if (m_SelectHandler != null)
        {
            m_SelectHandler(elm);
        }
    }
    

    private void ItemClickHandler(PointerEventData pData)
    {
        if (Count > 0)
        {
            for (int i = Count, index = 0; index < i; index++)
            {
                T elm = m_ElmList[index];
                // Matches on DisplayObject rather than ClickRespondObject, and only among the
                // first Count items, so hidden spares are never selected.
                if (elm.DisplayObject == pData.pointerPress)
                {
                    SetSelectElm(elm);
                    break;
                }
            }
        }
    }

    private T GetCacheSubPanel(int index)
    {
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
        // Every fetched item is bound whether or not a select handler is set, since clicks drive
        // the selection itself.
        UIEventListener.Get(element.ClickRespondObject, "Click_MapDown").onClick = ItemClickHandler;
        return element;
    }

    #endregion
    
    public int Count
    {
        get { return m_Count; }
    }
}
