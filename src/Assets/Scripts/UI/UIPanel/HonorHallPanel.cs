/*
 * Shows the saved best-run record for each game mode. Init looks up one Text per entry in
 * ValueNodes. Open adds a tab for each mode that has a record, in ascending config Id order, and
 * selects the first. Selecting a tab builds one string per entry from that mode's UserRecordVo and
 * writes the strings to the texts by index.
 */
using System.Collections.Generic;
using Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 荣誉殿堂：按游戏模式分页显示最佳记录
/// </summary>
public class HonorHallPanel : Panel
{
    // 记录项对应的节点名
    private static readonly string[] ValueNodes =
    {
        "TownNameText", "LevelValueText", "PassDayValueText", "BuildValueText", "ResidentValueText",
        "VisitValueText", "GoldValueText", "ResearchValueText", "ResearchRewardValueText",
        "KillEnemyValueText", "ResidentConsumeValueText", "VisitorConsumeValueText",
    };

    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    /// <summary>
    /// This array runs parallel to ValueNodes: m_ValueTexts[i] shows values[i] from
    /// ToggleSelectHandler, so both lists must keep the same order and length.
    /// </summary>
    private Text[] m_ValueTexts;
    private ToggleGroups<HonorHallToggleItem> m_Toggle;

    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_ValueTexts = new Text[ValueNodes.Length];
        for (int i = 0; i < ValueNodes.Length; i++)
        {
            m_ValueTexts[i] = opLogicBase.GetComponent<Text>(ValueNodes[i]);
        }

        GameObject item = opLogicBase.GetGameObject("ToggleItem");
        item.SetActive(false);
        m_Toggle = new ToggleGroups<HonorHallToggleItem>();
        m_Toggle.Init(opLogicBase.GetComponent<Transform>("ToggleBtns"), item);
        m_Toggle.AddSelectHandler(ToggleSelectHandler);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // 只列出有记录的模式，按配置顺序
        var ids = new List<int>(GameModeConfigLO.Dictionary.Keys);
        // Sorted so the tabs follow config Id order.
        ids.Sort();
        m_Toggle.Clear();
        for (int i = 0; i < ids.Count; i++)
        {
            GameModeType type = GameModeConfigLO.Get(ids[i]).ModeType;
            // Modes without a record get no tab, so the select handler's record lookup finds a
            // record for every tab added here.
            if (Singleton<UserCacheMananger>.Instance.GetUserRecordVo(type) != null)
            {
                m_Toggle.AddElm(type);
            }
        }
        m_Toggle.SetSelectElm(0);
    }

    private void ToggleSelectHandler(HonorHallToggleItem item)
    {
        UserRecordVo vo = Singleton<UserCacheMananger>.Instance.GetUserRecordVo(item.PageType);
        // Entries are built in ValueNodes order. For example, Resident 8 with ResidentMax 10 shows
        // 8/10, and the resident consume entry joins a count with a formatted gold value.
        string[] values =
        {
            vo.Name, "Lv." + vo.Level, vo.PassDay.ToString(), vo.BuildAmount.ToString(), vo.Resident + "/" + vo.ResidentMax,
            vo.VisitAmount.ToString(), StringUtils.GetSimpleValue(vo.Gold), StringUtils.GetSimpleValue(vo.Research),
            StringUtils.GetSimpleValue(vo.ResearchReward), vo.KillEnemy.ToString(),
            vo.RiskerConsumeAmount + "/" + StringUtils.GetSimpleValue(vo.RiskerConsumeGold), StringUtils.GetSimpleValue(vo.VisitorConsumeGold),
        };
        // The loop runs over m_ValueTexts, so values needs at least as many entries as ValueNodes,
        // or the indexing throws.
        for (int i = 0; i < m_ValueTexts.Length; i++)
        {
            m_ValueTexts[i].text = values[i];
        }
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        base.RemoveEvent();
    }

    private void CloseClickHandler(PointerEventData pData)
    {
        Singleton<UIManager>.Instance.Close(GetType());
    }

    public override bool IsPauseTime { get { return true; } }
}
