/*
 * Debug access dialog. Each opening clears the input field. The login button opens DebugPanel on
 * the pop layer only when the typed text equals a fixed string, then closes the dialog whatever
 * was typed. The background area and the close button only close it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Purchasing;

/// <summary> 调试界面登录 </summary>
public class DebugLoginPanel : Panel
{
    GameObject m_CloseBg;
    GameObject m_CloseBtn;

    GameButton m_SureBtn;
    InputField m_InputText;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_SureBtn = opLogicBase.GetComponent<GameButton>("LoginBtn");
        m_InputText = opLogicBase.GetComponent<InputField>("InputField");
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // Cleared on each opening so that text typed earlier doesn't remain.
        m_InputText.text = "";
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
    }
    // ======================================================== 事件 =================================================
    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = CloseClickHandler;
        UIEventListener.Get(m_SureBtn.gameObject, "Click_MapDown").onClick = TryToLoginHandler;
    }

    protected override void RemoveEvent()
    {
        // Handlers are detached before base.RemoveEvent, the reverse of the order used in
        // AddEvent.
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SureBtn.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }
    void CloseClickHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }
    void TryToLoginHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        if (m_InputText.text.Equals("678678gogo"))
        {
            Singleton<UIManager>.Instance.Open(typeof(DebugPanel), LayerType.PopPanel);
        }

        // Called with null because the pointer data is unused. The dialog closes whether or not
        // the text matched.
        CloseClickHandler(null);
    }
    // ======================================================== 事件 ================================================= 
}
