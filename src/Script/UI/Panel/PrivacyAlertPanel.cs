/*
 * Asks the player to accept the privacy terms before continuing. A checkbox image's active state
 * is itself the agreement flag: clicking the select area toggles it, and the confirm button
 * refuses with a localized pop message while it is off. When it is on, the setting is marked as
 * agreed and saved through UserCacheMananger, and the panel closes through UIManager. Clicking the
 * text opens PrivacyPolicyPanel on the pop layer.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrivacyAlertPanel : Panel
{
    private GameObject m_SureBtnGo;
    private GameObject m_SelectImg; 
    private GameObject m_SelectClickArea;
    private GameObject m_ClickTextGo;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_SureBtnGo = opLogicBase.GetGameObject("SureBtn");
        m_SelectImg = opLogicBase.GetGameObject("EnableSelectImg");
        m_SelectClickArea = opLogicBase.GetGameObject("SelecArea");
        m_ClickTextGo = opLogicBase.GetGameObject("EnableText");

    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        Refresh();
    }

    private void Refresh()
    {

    }

    protected override void AddEvent()
    {
        base.AddEvent();

        UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = SureClickHandler;

        UIEventListener.Get(m_SelectClickArea, "Click_MapDown").onClick = SelectChangeClickHandler;
        UIEventListener.Get(m_ClickTextGo, "Click_MapDown").onClick = ClickPrivacyPolicyTextHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        UIEventListener.Get(m_SureBtnGo, "Click_MapDown").onClick = null;

        UIEventListener.Get(m_SelectClickArea, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_ClickTextGo, "Click_MapDown").onClick = null;
    }

    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
    }

    private void ClickPrivacyPolicyTextHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Open(typeof(PrivacyPolicyPanel), LayerType.PopPanel);
    }

    private void SelectChangeClickHandler(PointerEventData eData)
    {
        // The image's visibility is the only record of whether the box is ticked; SureClickHandler
        // reads it back.
        m_SelectImg.SetActive(!m_SelectImg.activeSelf);
    }

    private void SureClickHandler(PointerEventData eData)
    {
        if (!m_SelectImg.activeSelf)
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("PrivacyAlertPanel_PopText"));
            return;
        }
        
        SettingVo settingVo = Singleton<UserCacheMananger>.Instance.GetSetting();
        // With no settings object the flag isn't stored, but the panel still closes below.
        if(settingVo != null)
        {
            settingVo.IsAgreePrivacyAgreement = true;
            Singleton<UserCacheMananger>.Instance.SaveSetting(false);
        }

        CloseClickHandler(null);
    }

    private void CloseClickHandler(PointerEventData eData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    /// <summary>
    /// Overridden to true while this panel is open.
    /// </summary>
    public override bool IsPauseTime { get { return true; } }
}
