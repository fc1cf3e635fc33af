/*
 * Panel opened with a building id and an Action<int>. It lists every town config that VisitorModel
 * reports as unlocked and flags the one equal to the building's JobTask. Clicking an item closes
 * the panel, then invokes the callback with that town's id. The scroll view is built once in Init
 * from a hidden template and is cleared on each refresh and after the close animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 酒店选择接待的城镇：列出已建交的城镇，选中后回调城镇编号
/// </summary>
public class TownSelectPanel : Panel
{
    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;
    private ScrollView<TownSelectItemSubPanel> m_ScrollView;

    private long m_BuildId;
    private Action<int> m_Callback;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        var scrollView = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        var itemObj = opLogicBase.GetGameObject("TownItem");
        // The template is hidden so that it does not appear as a town itself.
        itemObj.SetActive(false);
        m_ScrollView = new ScrollView<TownSelectItemSubPanel>();
        m_ScrollView.Init(scrollView, itemObj);
    }

    public override void Open(object[] args = null)
    {
        // args[0] must be a boxed long and args[1] an Action<int>. A null args or other types
        // throw here.
        m_BuildId = (long)args[0];
        m_Callback = (Action<int>)args[1];

        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        // Clearing first keeps repeated refreshes from stacking duplicate items.
        m_ScrollView.Clear();
        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        Action<TownSelectItemSubPanel> clickHandler = TownClickHandler;
        Dictionary<int, Visitor.TownConfigLO>.Enumerator ite = Visitor.TownConfigLO.Dictionary.GetEnumerator();
        while (ite.MoveNext())
        {
            Visitor.TownConfigLO lo = ite.Current.Value;
            if (VisitorModel.Instance.IsUnlock(lo.id))
                m_ScrollView.AddElm(lo, proxy.Vo.JobTask == lo.id, clickHandler);
        }
        // The struct enumerator is driven by hand, so it is disposed explicitly.
        ite.Dispose();
    }

    private void TownClickHandler(TownSelectItemSubPanel item)
    {
        // The callback is copied before Close, so the call still goes out even if closing changes
        // m_Callback.
        Action<int> callback = m_Callback;
        Singleton<UIManager>.Instance.Close(GetType());
        if (callback != null)
            callback(item.Lo.id);
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    protected override void CloseAnimationDoneHandler()
    {
        // Items are cleared only after the close animation, so the list stays visible while the
        // panel animates out.
        m_ScrollView.Clear();
        base.CloseAnimationDoneHandler();
    }

    public override bool IsPauseTime { get { return true; } }
}
