/*
 * Starts a new game from a town name and a chosen game mode. Init builds a toggle group of mode
 * tabs. Open fills the name field with a localized default, adds one tab per configured mode in
 * ascending Id order and selects the first tab. Selecting a tab loads that mode's config and shows
 * either its description or its unlock hint. It also enables the start button only when the mode
 * is unlocked. Starting checks the unlock again, rejects a blank name, closes the panel and passes
 * the name and mode to GameLogicManager.NewGame.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 新游戏：输入城镇名，选择游戏模式后开局
/// </summary>
public class GameStartPanel : Panel
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private InputField m_NameInput;
    private Text m_DescText;
    private GameButton m_StartBtn;
    private BtnGrayFx m_StartBtnGrayFx;
    private ToggleGroups<HonorHallToggleItem> m_Toggle;
    private GameModeConfigLO m_ModeLo;

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_NameInput = opLogicBase.GetComponent<InputField>("NameInputField");
        m_DescText = opLogicBase.GetComponent<Text>("ModeDescText");
        m_StartBtn = opLogicBase.GetComponent<GameButton>("StartBtn");
        m_StartBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("StartBtn");

        GameObject item = opLogicBase.GetGameObject("ToggleItem");
        item.SetActive(false);
        m_Toggle = new ToggleGroups<HonorHallToggleItem>();
        m_Toggle.Init(opLogicBase.GetComponent<Transform>("ToggleBtns"), item);
        m_Toggle.AddSelectHandler(ToggleSelectHandler);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);
        m_NameInput.text = LaMgr.GetLa("GameStartPanel_DefaultName");

        // 按配置顺序列出所有模式
        var ids = new List<int>(GameModeConfigLO.Dictionary.Keys);
        // Dictionary key order is not guaranteed, so sorting fixes the tab order by config Id.
        ids.Sort();
        // Clearing first stops tabs piling up when the panel is opened again.
        m_Toggle.Clear();
        for (int i = 0; i < ids.Count; i++)
        {
            m_Toggle.AddElm(GameModeConfigLO.Get(ids[i]).ModeType);
        }
        m_Toggle.SetSelectElm(0);
    }

    /// <summary>
    /// 没有前置条件，或前置模式已通关（存活天数达到其通关天数）
    /// </summary>
    private bool IsUnlock(GameModeConfigLO lo)
    {
        GameModeType needType;
        // A null condition, or text that does not parse as a GameModeType, counts as having no
        // prerequisite.
        if (lo.UnlockCondition == null || !System.Enum.TryParse(lo.UnlockCondition, out needType))
        {
            return true;
        }
        var records = Singleton<UserCacheMananger>.Instance.GetSetting().GameDayRecords;
        GameModeConfigLO needLo = Model<UserModel, UserModelEventType>.Instance.GetGameModeLo(needType);
        // Example: if the prerequisite mode has PassCondition 30, this mode unlocks once that
        // mode's recorded days reach 30. A record of 29, no record at all, or a missing config for
        // that mode keeps it locked.
        return records.ContainsKey(needType) && needLo != null && records[needType] >= needLo.PassCondition;
    }

    private void ToggleSelectHandler(HonorHallToggleItem item)
    {
        m_ModeLo = Model<UserModel, UserModelEventType>.Instance.GetGameModeLo(item.PageType);
        bool isUnlock = IsUnlock(m_ModeLo);
        m_DescText.text = isUnlock ? m_ModeLo.Desc : m_ModeLo.UnlockDesc;
        // Disabling the GameButton and enabling BtnGrayFx are paired, so a locked mode both looks
        // and acts inactive.
        m_StartBtn.enabled = isUnlock;
        m_StartBtnGrayFx.enabled = !isUnlock;
    }

    private void StartClickHandler(PointerEventData pData)
    {
        if (m_ModeLo == null || !IsUnlock(m_ModeLo))
        {
            return;
        }
        string name = m_NameInput.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("GameStartPanel_Pop_NameEmpty"));
            return;
        }
        // The panel closes before NewGame is called, so it is already closed when the stage
        // changes.
        CloseClickHandler(null);
        Singleton<GameLogicManager>.Instance.NewGame(name, m_ModeLo.ModeType);
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_StartBtn.gameObject, "Click_MapDown").onClick = StartClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        UIEventListener.Get(m_StartBtn.gameObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override bool IsPauseTime { get { return true; } }
}
