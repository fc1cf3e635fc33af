/*
 * Lets the player pick a display language and applies it by moving to the login stage. Items are
 * created once from the language settings table and then reused. The current choice lives in
 * m_SelectLaType, and Refresh highlights the matching item. Confirming saves the setting and
 * switches stage; cancelling or closing discards the choice.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Common;
using UnityEngine.EventSystems;

public class LanguagePanel : Panel {
    private List<LanguageSubPanel> m_ItemList = new List<LanguageSubPanel>();


    private Text m_TitleText;
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private GameObject m_CancelBtnGo;
    private GameObject m_SureBtnGo;
    private Transform m_ItemContainer;
    private GameObject m_ItemOriginalGo;

    private LanguageType m_SelectLaType;

    public override void Init(System.Type uiType) {
        base.Init(uiType);
        m_TitleText = opLogicBase.GetComponent<Text>("TitleText");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CancelBtnGo = opLogicBase.GetGameObject("CancelBtn");
        m_SureBtnGo = opLogicBase.GetGameObject("SureBtn");
        m_ItemContainer = opLogicBase.GetGameObject("Infos").transform;
        m_ItemOriginalGo = opLogicBase.GetGameObject("LaItem");
        m_ItemOriginalGo.SetActive(false);
    }

    public override void Open(object[] args = null) {
        base.Open(args);
        // Each open starts from the active language, so a choice left unconfirmed last time is
        // dropped.
        m_SelectLaType = LaMgr.LanguageType;
        Refresh();
    }

    private void Refresh() {
        // Items are built only on the first Refresh; later calls just show them and update the
        // highlight.
        if (m_ItemList.Count <= 0) {
            var enumerator = Language.LanguageSettingLO.Dictionary.GetEnumerator();
            GameObject itemInstantiate;
            LanguageSubPanel subPanel;
            while (enumerator.MoveNext()) {
                itemInstantiate = GameObject.Instantiate(m_ItemOriginalGo);
                itemInstantiate.transform.SetParent(m_ItemContainer);
                // Scale and position are reset after SetParent, which keeps world space values, so
                // the copy fits the container's layout.
                itemInstantiate.transform.localScale = Vector3.one;
                itemInstantiate.transform.localPosition = Vector3.zero;
                itemInstantiate.SetActive(true);
                subPanel = new LanguageSubPanel();
                subPanel.SetDisplayObject(itemInstantiate);
                // Each item gets its settings row and this panel's SelectHandler as its click
                // callback.
                subPanel.Open(enumerator.Current.Value, new System.Action<LanguageSubPanel>(SelectHandler));
                m_ItemList.Add(subPanel);
            }

            enumerator.Dispose();
        }

        for (int i = 0; i < m_ItemList.Count; i++) {
            var subPanel = m_ItemList[i];
            subPanel.Show();
            subPanel.IsSelect = subPanel.LanguageType == m_SelectLaType;
        }
    }

    private void SelectHandler(LanguageSubPanel item) {
        // Clicking the already selected item does nothing; otherwise only the highlight changes
        // until the player confirms.
        if (m_SelectLaType != item.LanguageType) {
            m_SelectLaType = item.LanguageType;
            Refresh();
        }
    }

    protected override void AddEvent() {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CancelBtnGo, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_SureBtnGo, "Close_Page").onClick = ClickSureBtnHandler;
    }

    protected override void RemoveEvent() {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        UIEventListener.Get(m_CancelBtnGo, "Close_Page").onClick = null;
        UIEventListener.Get(m_SureBtnGo, "Close_Page").onClick = null;
        base.RemoveEvent();
    }

    private void ClickSureBtnHandler(PointerEventData eData) {
        // The panel closes first in every case. The language is switched only when it differs and
        // the current stage is not Game; during the Game stage the choice is dropped. Switching
        // stores and saves the setting, updates LaMgr and moves to the Login stage.
        CloseClickHandler(null);
        
        //玩家选择了不一样的语言类型，并且当前不在游戏阶段,切换语言
        if (m_SelectLaType != LaMgr.LanguageType && Singleton<StageManager>.Instance.CurStageType != StageType.Game) {
            Singleton<UserCacheMananger>.Instance.GetSetting().LanguageType = m_SelectLaType;
            Singleton<UserCacheMananger>.Instance.SaveSetting();
            LaMgr.LanguageType = m_SelectLaType;
            Singleton<StageManager>.Instance.ChangeStage(StageType.Login);
        }
    }

    private void CloseClickHandler(PointerEventData pData) {
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    protected override void CloseAnimationDoneHandler() {
        // Items are only hidden, not destroyed, so the next Open reuses them.
        for (int i = 0; i < m_ItemList.Count; i++) {
            m_ItemList[i].Hide();
        }

        base.CloseAnimationDoneHandler();
    }

    /// <summary>
    /// Always true, so this panel asks for game time to pause while it is open.
    /// </summary>
    public override bool IsPauseTime { get { return true; } }
}
