/*
 * Shows a building's name and its remaining dismantle time. The building is read through the long
 * id given as the first Open argument. While the panel is open, UpdateManager calls OnUpdate,
 * which rewrites the text only when the rounded-up seconds change. The panel closes through
 * UIManager when a close node is clicked, or when a removal event leaves this id missing. Close
 * also drops the proxy.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 拆除中的建筑：显示拆除剩余时间，拆除完成（建筑移除）时关闭
/// </summary>
public class DismantleTimePanel : Panel, IUpdate
{
    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;
    private Text m_NameText;
    private Text m_TimeText;

    private long m_BuildId;
    private BuildProxy m_Proxy;
    private int m_LogTime = -1;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_TimeText = opLogicBase.GetComponent<Text>("TimeText");
    }

    public override void Open(object[] args = null)
    {
        // args[0] must be a boxed long; null args or any other type throws before anything is
        // shown.
        m_BuildId = (long)args[0];
        // GetBuild's result is used without a null check, so the id must exist when the panel
        // opens.
        m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        m_NameText.text = m_Proxy.Lo.Name;
        // Resetting to -1 clears the value left from an earlier opening, so the text is redrawn
        // for this building.
        m_LogTime = -1;

        base.Open(args);
        // OnUpdate(0) fills in the time at once instead of waiting for the first frame.
        OnUpdate(0);
    }

    public void OnUpdate(float deltaTime)
    {
        // Seconds left are rounded up; e.g. 12.3 seconds shows as 13.
        int leftTime = Mathf.CeilToInt(m_Proxy.EndTime - Singleton<TimerHeap>.Instance.Timestamp);
        if (m_LogTime.Equals(leftTime)) return;

        m_LogTime = leftTime;
        m_TimeText.text = TimeUtils.ConvertSecondToHms(leftTime);
    }

    protected override void AddEvent()
    {
        Singleton<UpdateManager>.Instance.AddHandler(this);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    protected override void RemoveEvent()
    {
        Singleton<UpdateManager>.Instance.RemoveHandler(this);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
    }

    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target, object args = null)
    {
        // RemoveBuild may concern any building, so the panel checks that its own id is gone before
        // closing.
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_BuildId))
            Singleton<UIManager>.Instance.Close(GetType());
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
        m_Proxy = null;
    }
}
