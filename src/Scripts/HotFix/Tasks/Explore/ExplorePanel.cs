/*
 * Lets the player pick up to four adventurers for an exploration and previews the team's figures
 * before starting. Open takes an ExplorePanelArgs, clears the selection and rebuilds the list. The
 * list is filled only if a Rally building exists; otherwise a description text is shown. Each row
 * click goes through ActorItemClickHandler, which updates m_SelectedList, the row highlight and
 * the start button, and then recomputes member count, average explore ability, cost and travel
 * time. Start validates the choice against gold and the team limit, passes the chosen ids and
 * CallbackArgs to the caller's callback, and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExplorePanel : Panel
{
    /// <summary>
    /// Maximum number of adventurers in one team; it is also the denominator shown in the member
    /// count.
    /// </summary>
    const int RiskerLimit = 4;

    GameButton m_StartBtn;
    BtnGrayFx m_StartBtnGrayFx;

    GameObject m_CloseBtn;
    GameObject m_CloseBg;

    Text m_TitleText;
    Text m_MemberInfoValueText;
    Text m_SpeedInfoValueText;
    Text m_CostInfoValueText;
    Text m_TimeInfoValueText;
    Text m_ProgressInfoValueText;
    Text m_DescText;

    ScrollView<ExploreActorSelectSubPanel> m_ScrollView;

    /// <summary>
    /// Ids of the picked adventurers in click order. Every Update method and the start check read
    /// this list, and Open clears it.
    /// </summary>
    List<long> m_SelectedList = new List<long>();

    ExplorePanelArgs m_Args;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_TitleText = opLogicBase.GetComponent<Text>("TitleText");
        m_MemberInfoValueText = opLogicBase.GetComponent<Text>("MemberInfoValueText");
        m_SpeedInfoValueText = opLogicBase.GetComponent<Text>("SpeedInfoValueText");
        m_CostInfoValueText = opLogicBase.GetComponent<Text>("CostInfoValueText");
        m_TimeInfoValueText = opLogicBase.GetComponent<Text>("TimeInfoValueText");
        m_ProgressInfoValueText = opLogicBase.GetComponent<Text>("ProgressInfoValueText");
        m_DescText = opLogicBase.GetComponent<Text>("DescText");


        m_StartBtn = opLogicBase.GetComponent<GameButton>("StartBtn");
        // The start button and its gray effect live on the same StartBtn object.
        m_StartBtnGrayFx = opLogicBase.GetComponent<BtnGrayFx>("StartBtn");

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");

        ScrollRect scView = opLogicBase.GetComponent<ScrollRect>("ScrollView");

        var actorItemObj = opLogicBase.GetGameObject("ActorInfo");
        actorItemObj.SetActive(false);

        m_ScrollView = new ScrollView<ExploreActorSelectSubPanel>();
        m_ScrollView.Init(scView, actorItemObj);
        // Every row click in the scroll view is routed to ActorItemClickHandler.
        m_ScrollView.AddClickHandler(ActorItemClickHandler);

    }
    public override void Open(System.Object[] args = null)
    {
        base.Open(args);

        // Callers must pass an array whose first element is an ExplorePanelArgs; the default null
        // array cannot be used here.
        m_Args = (ExplorePanelArgs)args[0];

        m_TitleText.text = m_Args.Title;


        // Cleared before Refresh so that the member, ability, cost and time fields show the
        // empty-team state.
        m_SelectedList.Clear();


        Refresh();


    }

    void Refresh()
    {
        // The list is always emptied first, so without a Rally building it stays empty.
        m_ScrollView.Clear();
        
        //是否開放任務所
        if (BuildModel.Instance.HasBuild(BuildType.Rally))
        {
            var list = ActorProUtils.GetValidBattleActorList();
            if (list != null && list.Count > 0)
            {
                for (int i = 0, max = list.Count; i < max; i++)
                {
                    // Each entry becomes the argument of a row's Open, which casts it to RiskerVo.
                    m_ScrollView.AddElm(list[i]);
                }
            }

            m_DescText.gameObject.SetActive(false);
        }
        else
        {
            m_DescText.gameObject.SetActive(true);
        }

        UpdateMemberInfo();
        UpdateExploreAbilityInfo();
        UpdateCostInfo();
        UpdateTimeInfo();
        // Progress depends only on the args, so it is set here and not again on row clicks.
        UpdateProgressInfo();
    }

    void ActorItemClickHandler(ExploreActorSelectSubPanel item)
    {
        // Deselecting skips the home, order and limit checks below.
        if (m_SelectedList.Contains(item.Vo.Id))
        {
            m_SelectedList.Remove(item.Vo.Id);
            item.IsSelect = false;
        }
        else
        {
            //判斷該冒險者是否有綁房間
            if (item.Vo.Home <= 0)
            {
                // %name% is replaced with the adventurer's name coloured in the green quality
                // colour; the same pattern is used for the next message.
                string text = LaMgr.GetLa("Explore_Pop_ResidentNeedHome");
                text = StringUtils.ReplaceStr(text, "%name%", ColorUtils.SetTextColor(item.Vo.Name, QualityUtils.GetColor(QualityType.Green)));
                PopMgr.Instance.Show(text);
                return;
            }

            //檢查是否有檢查是否有指派任務之冒險者
            if (item.Vo.BattleIndex > 0)
            {
                string text = LaMgr.GetLa("Explore_Pop_ResidentHasOrder");
                text = StringUtils.ReplaceStr(text, "%name%", ColorUtils.SetTextColor(item.Vo.Name, QualityUtils.GetColor(QualityType.Green)));
                PopMgr.Instance.Show(text);
                return;
            }

            //冒險人數量上限
            if (m_SelectedList.Count < RiskerLimit)
            {
                m_SelectedList.Add(item.Vo.Id);
                item.IsSelect = true;
            }
            else
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_FigterAmountLimit"));
                return;
            }
        }

        // Reached only after an add or a remove. An empty team grays out and disables the start
        // button.
        if (m_SelectedList.Count <= 0)
        {
            m_StartBtnGrayFx.enabled = true;
            m_StartBtn.enabled = false;
        }
        else
        {
            m_StartBtnGrayFx.enabled = false;
            m_StartBtn.enabled = true;
        }

        UpdateMemberInfo();
        UpdateExploreAbilityInfo();
        UpdateCostInfo();
        UpdateTimeInfo();
    }

    void UpdateMemberInfo()
    {
        m_MemberInfoValueText.text = m_SelectedList.Count + "/" + RiskerLimit;
    }

    void UpdateExploreAbilityInfo()
    {
        int ability = 0;
        if (m_SelectedList.Count > 0)
        {
            int tally = 0;
            for (int i = 0, max = m_SelectedList.Count; i < max; i++)
            {
                RiskerVo vo = RiskerModel.Instance.GetRiskerVo(m_SelectedList[i]);
                tally += vo.ProVo.ExploreAbility;
            }

            // Floored average, e.g. abilities 10 and 11 give 21 / 2 = 10.5, shown as 10; an empty
            // team shows 0.
            ability = Mathf.FloorToInt(tally / (float)m_SelectedList.Count);
        }
        m_SpeedInfoValueText.text = ability.ToString();
    }

    void UpdateCostInfo()
    {
        int cost = 0;
        if (m_SelectedList.Count > 0)
        {
            for (int i = 0, max = m_SelectedList.Count; i < max; i++)
            {
                // Sums each member's level-based TaskCost for display; the gold check at start
                // uses BattleManager.GetBattleCost instead.
                var lo = Actor.ActorLevelConfigLO.Get(RiskerModel.Instance.GetRiskerVo(m_SelectedList[i]).Level);
                cost += lo.TaskCost;
            }
        }

        m_CostInfoValueText.text = cost.ToString();
    }

    void UpdateTimeInfo()
    {
        // With no members, the model's default MoveSpeed is used; otherwise the members' average
        // speed is used.
        float factor = RiskerModel.Instance.ProFactor.MoveSpeed;

        if (m_SelectedList.Count > 0)
        {
            float tally = 0f;
            for (int i = 0, max = m_SelectedList.Count; i < max; i++)
            {
                RiskerVo vo = RiskerModel.Instance.GetRiskerVo(m_SelectedList[i]);
                tally += vo.ProVo.MoveSpeed;
            }

            factor = tally / m_SelectedList.Count;
        }

        // For example, distance 300 with member speeds 4 and 6 gives an average of 5, so 60
        // seconds.
        float sec = m_Args.Distance / factor;

        m_TimeInfoValueText.text = TimeUtils.ConvertSecondToHms(sec);
    }

    void UpdateProgressInfo()
    {
        // Progress is scaled by 100 and floored, e.g. 0.256 is shown as "25%".
        m_ProgressInfoValueText.text = Mathf.FloorToInt(m_Args.Progress * 100f) + "%";
    }

    protected override void AddEvent()
    {
        base.AddEvent();

        // Clicking the close button or the background area closes the panel.
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_StartBtn.gameObject).onClick = StartClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();

        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = null;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = null;
        UIEventListener.Get(m_StartBtn.gameObject).onClick = null;
    }

    void CloseClickHandler(PointerEventData eData)
    {
        UIManager.Instance.Close(GetType());
    }

    void StartClickHandler(PointerEventData eData)
    {
        // Checks run in order: an empty team, then gold, then the team limit; the first failure
        // shows its popup and keeps the panel open.
        if (m_SelectedList.Count <= 0)
        {
            PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_NoUnit"));
        }
        else
        {
            int battleCost = BattleManager.Instance.GetBattleCost(m_SelectedList);
            if (Model<WalletModel, WalletModelEvent>.Instance.Gold < battleCost)
            {
                PopMgr.Instance.Show(LaMgr.GetLa("Common_Pop_NotEnoughGold"));
            }
            else
            {
                // The team limit is looked up by the number of enabled map parts. Starting adds
                // one team, e.g. with 2 teams out and a TeamLimit of 2, 3 > 2 is refused.
                Map.ExploreRuleLO lo = Map.ExploreRuleLO.Get(MapManager.Instance.MapPartEnableAmount);
                if (BattleManager.Instance.GetBattleCount() + 1 > lo.TeamLimit)
                {
                    PopMgr.Instance.Show(LaMgr.GetLa("Explore_Pop_TeamAmountLimit"));
                }
                else
                {
                    // A null callback still closes the panel once all checks have passed.
                    if (m_Args != null && m_Args.Callback != null)
                    {
                        m_Args.Callback(m_SelectedList, m_Args.CallbackArgs);
                    }

                    UIManager.Instance.Close(GetType());
                }

            }
        }

    }


    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
