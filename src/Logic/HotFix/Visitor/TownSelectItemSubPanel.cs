/*
 * Shows one town config entry as a selectable list row: its texture, name, level, description and
 * friendship progress. Open stores the town, a selected flag and a click callback. Refresh fills
 * the row from those and shows exactly one of two buttons depending on the flag. Friendship text
 * is drawn by the same handler whether it is called from Refresh or from a FriendShipUpdate event,
 * so it stays current while the row is subscribed between AddEvent and RemoveEvent.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class TownSelectItemSubPanel : SubPanel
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

    Boolean m_IsSelect;
    Action<TownSelectItemSubPanel> m_ClickCallback;
    protected override void Init()
    {
        base.Init();

        m_TownTexture = opLogicBase.GetComponent<RawImage>("Texture");
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_LevelText = opLogicBase.GetComponent<Text>("VisitorLvValue");
        m_DescText = opLogicBase.GetComponent<Text>("DescText");
       

        m_FriendshipValueText = opLogicBase.GetComponent<AdvancedText>("FriendshipValueText");
        m_FriendshipDescText = opLogicBase.GetComponent<AdvancedText>("FriendshipDescText");

        m_ExploreBtn = opLogicBase.GetComponent<GameButton>("ExploreBtn");
        m_SeeBattleBtn = opLogicBase.GetComponent<GameButton>("SeeBattleBtn");
        m_ContactingBtn = opLogicBase.GetComponent<GameButton>("ContactingBtn");
        m_SelectBtn = opLogicBase.GetComponent<GameButton>("SelectBtn");


        // The explore and see-battle buttons are hidden once here, and nothing else in this class
        // shows them again.
        m_ExploreBtn.gameObject.SetActive(false);
        m_SeeBattleBtn.gameObject.SetActive(false);
        
    }

    public override void Open(params System.Object[] arg)
    {
        // Expected argument order is town config, then a boxed Boolean selected flag, then the
        // click callback; the Boolean cast throws if arg[1] is null or not a bool.
        m_Lo = arg[0] as Visitor.TownConfigLO;

        m_IsSelect = (Boolean)(arg[1]);

        m_ClickCallback = (Action<TownSelectItemSubPanel>)(arg[2]);

        base.Open(arg);
    }
   
    public override void Refresh()
    {
        Texture texture = GameResMgr.Instance.GetTexture(m_Lo.Texture, TextureSubFolderName.Towns);
        m_TownTexture.texture = texture;

        m_NameText.text = m_Lo.Name;
        m_LevelText.text = m_Lo.Level.ToString();
        m_DescText.text = m_Lo.Desc;


        // A selected town shows the contacting button and an unselected one shows the select
        // button, so only one of the two is ever visible.
        if (m_IsSelect)
        {
            m_ContactingBtn.gameObject.SetActive(true);
            m_SelectBtn.gameObject.SetActive(false);
        }
        else
        {
            m_ContactingBtn.gameObject.SetActive(false);
            m_SelectBtn.gameObject.SetActive(true);
        }

        // Passes this town's own id, so the id check in the handler always matches on the initial
        // draw.
        FriendshipUpdateHandler(null, m_Lo.id);
    }

    void FriendshipUpdateHandler(IEventListener<VisitorModelEventType> target, System.Object args)
    {
        // The payload is unboxed as Int32, so both the event sender and Refresh must pass a boxed
        // Int32 town id.
        Int32 visitorId = (Int32)args;
        if (m_Lo.id.Equals(visitorId))
        {
            TownVo vo = VisitorModel.Instance.GetTownVo(m_Lo.id);
            int total = VisitorModel.Instance.GetFriendshipTotal(vo.Friendship);

            // Clamps the shown value to the total, e.g. friendship 120 with a total of 100 is
            // displayed as "100/100".
            int cur = vo.Friendship <= total ? vo.Friendship : total;

            m_FriendshipValueText.text = cur + "/" + total;

            string desc = VisitorModel.Instance.GetFriendshipDesc(vo.Friendship);
            // An empty description falls back to the literal "Unknow".
            m_FriendshipDescText.text = (desc.Length > 0) ? desc : "Unknow";
        }
    }


    protected override void AddEvent()
    {
        VisitorModel.Instance.AddEventListener(VisitorModelEventType.FriendShipUpdate, FriendshipUpdateHandler);

        // Both buttons share one handler, and the row passes itself to the callback, so the
        // listener can tell which town was clicked through Lo.
        UIEventListener.Get(m_SelectBtn.gameObject).onClick = ClickBtnHandler;
        UIEventListener.Get(m_ContactingBtn.gameObject).onClick = ClickBtnHandler;
    }

    protected override void RemoveEvent()
    {
        VisitorModel.Instance.RemoveEventListener(VisitorModelEventType.FriendShipUpdate, FriendshipUpdateHandler);

        UIEventListener.Get(m_SelectBtn.gameObject).onClick = null;
        UIEventListener.Get(m_ContactingBtn.gameObject).onClick = null;

        base.RemoveEvent();

    }
    void ClickBtnHandler(PointerEventData eData)
    {
        // With no callback supplied, clicks do nothing.
        if(m_ClickCallback != null)
        {
            m_ClickCallback(this);
        }
    }

    public Visitor.TownConfigLO Lo
    {
        get { return m_Lo; }
    }
}
