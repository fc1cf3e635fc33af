/*
 * Shows the log manager's messages in one text block when opened, and closes itself when the
 * background or close button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LogConsolePanel : Panel
{
    private Text m_LogText;
    private GameObject m_BlackBg;
    private GameObject m_CloseBtn;

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_LogText = opLogicBase.GetComponent<Text>("LogText");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_BlackBg = opLogicBase.GetGameObject("BackgroundArea");
    }

    public override void Open(object[] args)
    {
        base.Open(args);
        var logList = Singleton<LogMgr>.Instance.GetLogs();
        var content = "";
        // Each entry goes in front of the text built so far, so the list shows in reverse. For
        // example, entries a, b, c give c, b, a on separate lines, ending with a trailing newline.
        for(int i = 0; i < logList.Count; i++)
        {
            content = logList[i] + "\n" + content;
        }
        m_LogText.text = content;
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(m_BlackBg, "Click_MapDown").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        UIEventListener.Get(m_BlackBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
    }

    private void CloseClickHandler(PointerEventData eData)
    {
        // GetType() passes this panel's runtime type, so the same call also closes any subclass.
        Singleton<UIManager>.Instance.Close(GetType(), false);
    }

}
