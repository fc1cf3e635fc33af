/*
 * Shows one town as a row in the friendship list, choosing one of three states on each Refresh. An
 * unlocked town shows friendship progress. A locked town with an explore task shows a see-battle
 * button. Any other locked town shows an explore button, which builds ExplorePanelArgs, closes
 * FriendshipPanel and opens ExplorePanel. When that panel confirms, ExploreSelectHandler asks
 * VisitorModel to create a battle for this town. ExploreStart events for this town rerun Refresh
 * so the row switches state, and FriendShipUpdate events redraw the friendship text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class FriendshipItemSubPanel : SubPanel
{
    RawImage m_TownTexture;
    Text m_NameText;
    Text m_DescText;
    Text m_LevelText;
    AdvancedText m_FriendshipValueText;
    AdvancedText m_FriendshipDescText;

    GameButton m_ExploreBtn;
    GameButton m_SeeBattleBtn;
    GameButton m_ContactingBtn;
    GameButton m_SelectBtn;
    

    Int64 m_BuildId;
    Visitor.TownConfigLO m_Lo;

    protected override void Init()
    {
        base.Init();

        m_TownTexture = opLogicBase.GetComponent<RawImage>("Texture");
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_DescText = opLogicBase.GetComponent<Text>("DescText");
        m_LevelText = opLogicBase.GetComponent<Text>("VisitorLvValue");

        m_FriendshipValueText = opLogicBase.GetComponent<AdvancedText>("FriendshipValueText");
        m_FriendshipDescText = opLogicBase.GetComponent<AdvancedText>("FriendshipDescText");

        m_ExploreBtn = opLogicBase.GetComponent<GameButton>("ExploreBtn");
        m_SeeBattleBtn = opLogicBase.GetComponent<GameButton>("SeeBattleBtn");
        m_ContactingBtn = opLogicBase.GetComponent<GameButton>("ContactingBtn");
        m_SelectBtn = opLogicBase.GetComponent<GameButton>("SelectBtn");

        // The contacting and select buttons stay hidden; nothing in this class shows them.
        m_ContactingBtn.gameObject.SetActive(false);
        m_SelectBtn.gameObject.SetActive(false);
    }

    public override void Open(params System.Object[] arg)
    {
        m_Lo = arg[0] as Visitor.TownConfigLO;

        base.Open(arg);
    }
   
    public override void Refresh()
    {
        Texture texture = GameResMgr.Instance.GetTexture(m_Lo.Texture, TextureSubFolderName.Towns);
        m_TownTexture.texture = texture;

        m_NameText.text = m_Lo.Name;
        m_LevelText.text = m_Lo.Level.ToString();
        m_DescText.text = m_Lo.Desc;


        // The three branches set all four widgets every time, so a reused row never keeps
        // visibility from a previous town.
        if (VisitorModel.Instance.IsUnlock(m_Lo.id))
        {
            m_FriendshipValueText.gameObject.SetActive(true);
            m_FriendshipDescText.gameObject.SetActive(true);
            m_ExploreBtn.gameObject.SetActive(false);
            m_SeeBattleBtn.gameObject.SetActive(false);

            FriendshipUpdateHandler(null, m_Lo.id);
        }
        else
        {

            if (VisitorModel.Instance.HasExploreTask(m_Lo.id))
            {
                m_FriendshipValueText.gameObject.SetActive(false);
                m_FriendshipDescText.gameObject.SetActive(false);
                m_ExploreBtn.gameObject.SetActive(false);
                m_SeeBattleBtn.gameObject.SetActive(true);
            }
            else
            {
                m_FriendshipValueText.gameObject.SetActive(false);
                m_FriendshipDescText.gameObject.SetActive(false);
                m_ExploreBtn.gameObject.SetActive(true);
                m_SeeBattleBtn.gameObject.SetActive(false);
            }
        }

       
    }

    void FriendshipUpdateHandler(IEventListener<VisitorModelEventType> target, System.Object args)
    {
        Int32 visitorId = (Int32)args;
        if (m_Lo.id.Equals(visitorId))
        {
            TownVo vo = VisitorModel.Instance.GetTownVo(m_Lo.id);
            int total = VisitorModel.Instance.GetFriendshipTotal(vo.Friendship);

            // Clamps the shown value, e.g. friendship 120 with a total of 100 is displayed as
            // "100/100".
            int cur = vo.Friendship <= total ? vo.Friendship : total;

            m_FriendshipValueText.text = cur + "/" + total;

            string desc = VisitorModel.Instance.GetFriendshipDesc(vo.Friendship);
            // An empty description falls back to the literal "Unknow".
            m_FriendshipDescText.text = (desc.Length > 0 )? desc : "Unknow";
        }
    }


    void ExploreUpdateHandler(IEventListener<VisitorModelEventType> target, System.Object args)
    {
        Int32 visitorId = (Int32)args;
        // Events for other towns are ignored; a matching one redraws the whole row.
        if (m_Lo.id.Equals(visitorId))
        {
            Refresh();
        }
    }

    protected override void AddEvent()
    {
        VisitorModel.Instance.AddEventListener(VisitorModelEventType.FriendShipUpdate, FriendshipUpdateHandler);
        VisitorModel.Instance.AddEventListener(VisitorModelEventType.ExploreStart, ExploreUpdateHandler);

        UIEventListener.Get(m_ExploreBtn.gameObject).onClick = SelectFightersBtnHandler;
        UIEventListener.Get(m_SeeBattleBtn.gameObject).onClick = SeeBattleBtnHandler;
    }

    protected override void RemoveEvent()
    {
        VisitorModel.Instance.RemoveEventListener(VisitorModelEventType.FriendShipUpdate, FriendshipUpdateHandler);
        VisitorModel.Instance.RemoveEventListener(VisitorModelEventType.ExploreStart, ExploreUpdateHandler);

        UIEventListener.Get(m_ExploreBtn.gameObject).onClick = null;
        UIEventListener.Get(m_SeeBattleBtn.gameObject).onClick = null;

        base.RemoveEvent();

    }
    void SelectFightersBtnHandler(PointerEventData eData)
    {
        // The town id goes in as CallbackArgs and comes back in ExploreSelectHandler, where it is
        // unboxed as Int32.
        ExplorePanelArgs args = new ExplorePanelArgs();
        args.Title = LaMgr.GetLa("ExplorePanel_TitleText_ToVisitor");
        args.Distance = m_Lo.Distance;
        args.Callback = ExploreSelectHandler;
        args.CallbackArgs = m_Lo.id;

        TownVo townVo = VisitorModel.Instance.GetTownVo(m_Lo.id);
        // Without town data, Progress keeps its default of 0.
        if (townVo != null)
        {
            args.Progress = GetProgress(townVo);
        }

        //關閉好友界面
        UIManager.Instance.Close(typeof(FriendshipPanel));

        //開啟冒險界面
        UIManager.Instance.Open(typeof(ExplorePanel), LayerType.PopPanel, args);
    }

    void SeeBattleBtnHandler(PointerEventData eData)
    {
        //關閉好友界面
        UIManager.Instance.Close(typeof(FriendshipPanel));

        //開啟實況轉播
        TownVo townVo = VisitorModel.Instance.GetTownVo(m_Lo.id);

        // FriendshipPanel is already closed at this point, so with no town data or config the
        // player is left with neither panel.
        if(townVo != null && townVo.ConfigVo != null)
            UIManager.Instance.Open(typeof(BattleViewePanel), LayerType.PopPanel, townVo.ConfigVo.Index);
    }

    
    float GetProgress(TownVo vo)
    {
        // A town with no event list reports zero progress.
        if(vo.Events == null)
         {
             return 0;
         }

         int enemyTotalCount = 0;
         for ( int i = 0; i < vo.Events.Count; i++ )
         {
             BattleEventVo battle = vo.Events[i];
             enemyTotalCount += battle.Enemies.Count;
         }

         // Writes the kill count back into the TownVo as a side effect. For example, MaxEnemy 20
         // with 15 enemies left gives Killed 5 and a progress of 0.25; an empty event list gives
         // 1.
         vo.Killed = vo.MaxEnemy - enemyTotalCount;
 
         return (float)vo.Killed/vo.MaxEnemy;
    }


    void ExploreSelectHandler(List<Int64> fighters, object args)
    {
        //開始探索
        if (fighters != null && fighters.Count > 0 )
        {
            Int32 visitorId = (Int32)args;
            VisitorModel.Instance.CreateBattle(visitorId, fighters);
        }
    }

    public Visitor.TownConfigLO Lo
    {
        get { return m_Lo; }
    }
}
