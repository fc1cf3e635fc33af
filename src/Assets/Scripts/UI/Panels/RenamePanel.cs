/*
 * Lets the player rename one resident. Init caches the close, cancel and confirm controls and the
 * name field. Open reads the resident Id from args and fills the field with the resident's current
 * name, or leaves it empty if the resident is no longer on the map. Confirming trims the input and
 * rejects a blank name with a popup. Otherwise it writes the name to the resident if it still
 * exists, then closes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 居民改名，args[0]: 居民Id
/// </summary>
public class RenamePanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private GameObject m_CancelBtnGo;
    private GameObject m_SureBtnGo;
    private InputField m_NameInput;
    private long m_ActorId;

    public override void Init(Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CancelBtnGo = opLogicBase.GetGameObject("CancelBtn");
        m_SureBtnGo = opLogicBase.GetGameObject("SureBtn");
        m_NameInput = opLogicBase.GetComponent<InputField>("NameInputField");
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);
        // args[0] must be a boxed long; a null args array or a boxed int makes this line throw.
        m_ActorId = (long)args[0];
        RiskerActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(m_ActorId);
        m_NameInput.text = actor != null ? actor.Name : "";
    }

    private void SureClickHandler(PointerEventData pData)
    {
        // Trimming first means input of only spaces counts as empty and is rejected below.
        string name = m_NameInput.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("RenamePanel_Pop_NameEmpty"));
            return;
        }
        // 居民可能已被驱逐或死亡
        RiskerActor actor = Singleton<MapManager>.Instance.GetUnit<RiskerActor>(m_ActorId);
        if (actor != null)
        {
            actor.Name = name;
        }
        // Closing reuses the close-button handler, passing null because that handler reads no
        // event data.
        CloseClickHandler(null);
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CancelBtnGo, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = SureClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        UIEventListener.Get(m_CancelBtnGo, "Close_Page").onClick = null;
        UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }
}
