/*
 * Lists town configs as FriendshipItemSubPanel rows in a modal panel that pauses time. Refresh
 * clears the list and re-adds every town whose prerequisite town is unlocked or that has none. It
 * runs on Open and again on each ExploreComplete event, so rows appear as towns unlock. The close
 * button and the background area both close the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FriendshipPanel : Panel
{
    GameObject m_CloseBtn;
    GameObject m_CloseBg;

    ScrollView<FriendshipItemSubPanel> m_ScrollView;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        ScrollRect scView = opLogicBase.GetComponent<ScrollRect>("ScrollView");

        var itemObj = opLogicBase.GetGameObject("TownItem");
        // The TownItem object is hidden and handed to the scroll view together with the
        // ScrollRect.
        itemObj.SetActive(false);

        m_ScrollView = new ScrollView<FriendshipItemSubPanel>();
        m_ScrollView.Init(scView, itemObj);
    }

  
    public override void Open(System.Object[] args = null)
    {
        base.Open(args);

        Refresh();
    }

    void Refresh()
    {
        m_ScrollView.Clear();
        // Rows appear in the dictionary's enumeration order.
        Dictionary<Int32, Visitor.TownConfigLO>.Enumerator ite = Visitor.TownConfigLO.Dictionary.GetEnumerator();
        while (ite.MoveNext())
        {
            // A NeedTown of 0 or less means the town has no prerequisite and is always listed.
            if (ite.Current.Value.NeedTown > 0)
            {
                if (false == VisitorModel.Instance.IsUnlock(ite.Current.Value.NeedTown))
                {
                    continue;
                }
            }

            m_ScrollView.AddElm(ite.Current.Value);
        }
        ite.Dispose();
    }

  
    void ExploreCompleteHandler(IEventListener<VisitorModelEventType> target, System.Object args)
    {
        Refresh();
    }

    protected override void AddEvent()
    {
        VisitorModel.Instance.AddEventListener(VisitorModelEventType.ExploreComplete, ExploreCompleteHandler);

        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        VisitorModel.Instance.RemoveEventListener(VisitorModelEventType.ExploreComplete, ExploreCompleteHandler);

        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
    }

    void CloseHandler(PointerEventData data)
    {
        UIManager.Instance.Close(GetType());
    }

    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
