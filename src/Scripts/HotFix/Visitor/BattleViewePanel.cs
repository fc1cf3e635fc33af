/*
 * Watches one live battle, chosen by the stage index given to Open. Open fetches that battle's
 * parser and subscribes to its progress, log and finished events. It also focuses the battlefield
 * camera on the stage and fills every text at once. Close undoes the subscriptions and the camera
 * focus. The repatriate button asks for confirmation and then passes the stored index to
 * BattleManager.Repatriate.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 实况转播：战场摄像机对准进行中的战斗，显示成员、进度和战斗日志，可撤回队伍
/// </summary>
public class BattleViewePanel : Panel
{
    GameObject m_CloseBtn;
    GameObject m_CloseBg;
    GameObject m_RepatriateBtn;

    Text m_MemberValueText;
    Text m_ProgressValueText;
    Text m_LogText;

    /// <summary>
    /// Stage index taken from args[0]; it selects the parser and the camera focus, and it is handed
    /// to the repatriate confirmation.
    /// </summary>
    int m_Index;
    IBattleParser m_Parser;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_RepatriateBtn = opLogicBase.GetGameObject("RepatriateBtn");

        m_MemberValueText = opLogicBase.GetComponent<Text>("MemberValueText");
        m_ProgressValueText = opLogicBase.GetComponent<Text>("ProgressValueText");
        m_LogText = opLogicBase.GetComponent<Text>("LogText");
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // Listeners on any earlier parser are dropped first, so opening again without a close does
        // not leave handlers attached to two battles.
        RemoveParserEvents();
        // args must be non-null and hold an int at index 0, otherwise this cast throws.
        m_Index = (int)args[0];
        m_Parser = Singleton<BattleManager>.Instance.GetParser(m_Index);
        m_Parser.AddEventListener(BattleEventType.ProgressUpdate, ProgressUpdateHandler);
        m_Parser.AddEventListener(BattleEventType.LogUpdate, LogUpdateHandler);
        m_Parser.AddEventListener(BattleEventType.Finished, BattleFinishedHandler);
        Singleton<BattleManager>.Instance.SetFocusToStage(m_Index);

        m_MemberValueText.text = ActorProUtils.GetActorsName(m_Parser.Config.Fighters);
        // The handlers are called directly with a null target, so current progress and log show
        // before the first event arrives.
        ProgressUpdateHandler(null);
        LogUpdateHandler(null);
    }

    void ProgressUpdateHandler(IEventListener<BattleEventType> target, object args = null)
    {
        // Progress is multiplied by 100 and floored, so 0.456 shows as "45%".
        m_ProgressValueText.text = Mathf.FloorToInt(m_Parser.Progress * 100) + "%";
    }

    void LogUpdateHandler(IEventListener<BattleEventType> target, object args = null)
    {
        // The whole log is rebuilt on each update, one entry per line.
        m_LogText.text = string.Join("\n", m_Parser.Config.Logs);
    }

    void BattleFinishedHandler(IEventListener<BattleEventType> target, object args = null)
    {
        // Closing from here runs Close, which unhooks this parser and clears the stage focus.
        Singleton<UIManager>.Instance.Close(GetType());
    }

    void RemoveParserEvents()
    {
        if (m_Parser != null)
        {
            m_Parser.RemoveEventListener(BattleEventType.ProgressUpdate, ProgressUpdateHandler);
            m_Parser.RemoveEventListener(BattleEventType.LogUpdate, LogUpdateHandler);
            m_Parser.RemoveEventListener(BattleEventType.Finished, BattleFinishedHandler);
            m_Parser = null;
        }
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_RepatriateBtn, "Click_MapDown").onClick = RepatriateClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_RepatriateBtn, "Click_MapDown").onClick = null;
    }

    void RepatriateClickHandler(PointerEventData data)
    {
        // The index goes to the sure handler as its argument and comes back as args[0].
        AlertPanel.Alert(AlertPanelType.YesOrNo, LaMgr.GetLa("BattleViewePanel_RepatriateAlert"), TextAnchor.MiddleCenter).AddSureHandler(SureRepatriateHandler, m_Index);
    }

    void SureRepatriateHandler(object[] args)
    {
        // Repatriates the stage that was stored when the alert opened.
        Singleton<BattleManager>.Instance.Repatriate((int)args[0]);
    }

    void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
        RemoveParserEvents();
        // Undoes the SetFocusToStage call made in Open.
        Singleton<BattleManager>.Instance.ClearStageFocus();
    }
}
