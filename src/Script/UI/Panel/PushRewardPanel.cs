/*
 * Lists the currently valid push rewards in two scroll views, one for one-time rewards and one for
 * repeatable ones. Open clears both views and refills them from the id lists that PushRewardModel
 * returns for each trigger type. While the panel's events are registered, each Update event from
 * PushRewardModel carries a parser. That parser adds its id to the matching view if valid and not
 * yet present, or removes it if invalid. Each item shows the reward's icon, plays a scale-in
 * animation and sends its id back to PushRewardModel when clicked.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Player;

public class PushRewardItemSubPanel : SubPanel
{
    private int m_PushRewardId;
    private GameObject m_Item;
    private UIAnimationScale m_ItemScaler;
    private RawImage m_Icon;

    protected override void Init()
    {
        base.Init();

        m_Item = opLogicBase.GetGameObject("PushItem");
        m_ItemScaler = m_Item.GetComponent<UIAnimationScale>();
        m_Icon = opLogicBase.GetComponent<RawImage>("Icon");
    }

    public override void Open(params object[] arg)
    {
        // The id arrives as arg[0] and drives both the config lookup and the click.
        m_PushRewardId = (int)arg[0];
        PushRewardConfigLO lo = PushRewardConfigLO.Get(m_PushRewardId);
        // The icon is set before base.Open and before the scale animation, so the item appears
        // with its texture already in place.
        m_Icon.texture = Singleton<GameResMgr>.Instance.GetTexture(lo.Texture, TextureSubFolderName.PushRewards);

        base.Open(arg);

        m_ItemScaler.DoOpen(null);
    }

    protected override void AddEvent()
    {
        UIEventListener.Get(m_Item, "Click_MapDown").onClick = ClickBtnHandler;
    }

    protected override void RemoveEvent()
    {

        // Listeners are cleared before the base teardown runs.
        UIEventListener.Get(m_Item, "Click_MapDown").onClick = null;

        base.RemoveEvent();
    }

    private void ClickBtnHandler(PointerEventData pData)
    {
        Model<PushRewardModel, PushRewardModelEventType>.Instance.ClickItemHandler(m_PushRewardId);
    }

    public int PushRewardId
    {
        get { return m_PushRewardId;  }
    }
}

public class PushRewardPanel : Panel
{
    private ScrollView<PushRewardItemSubPanel> m_OnceScrollView;
    private ScrollView<PushRewardItemSubPanel> m_MultiScrollView;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        ScrollRect oneSv = opLogicBase.GetComponent<ScrollRect>("OnceScrollView");
        GameObject onePushGo = opLogicBase.GetGameObject("OncePush");

        m_OnceScrollView = new ScrollView<PushRewardItemSubPanel>();
        m_OnceScrollView.Init(oneSv, onePushGo);

        ScrollRect multiSv = opLogicBase.GetComponent<ScrollRect>("MultiScrollView");
        GameObject multiPushGo = opLogicBase.GetGameObject("MultiPush");

        m_MultiScrollView = new ScrollView<PushRewardItemSubPanel>();
        m_MultiScrollView.Init(multiSv, multiPushGo);
    }

    public override void Open(object[] args = null)
    {
        base.Open(args);

        // Both views are emptied first so reopening the panel doesn't duplicate items.
        m_OnceScrollView.Clear();
        m_MultiScrollView.Clear();

        List<int> list = Model<PushRewardModel, PushRewardModelEventType>.Instance.GetValidParsers(PushRewardType.Once);
        // A null list is treated like an empty one and leaves the view empty.
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                m_OnceScrollView.AddElm(list[i]);
            }
        }

        List<int> list2 = Model<PushRewardModel, PushRewardModelEventType>.Instance.GetValidParsers(PushRewardType.Multi);
        if (list2 != null)
        {
            for (int i = 0; i < list2.Count; i++)
            {
                m_MultiScrollView.AddElm(list2[i]);
            }
        }
    }

    private void EventUpdateHandler(IEventListener<PushRewardModelEventType> target, object args)
    {
        // The event argument must be an IPushRewardParser; trigger types other than Once and Multi
        // are ignored.
        IPushRewardParser parser = (IPushRewardParser)args;
        switch (parser.Lo.TriggerType)
        {
            case PushRewardType.Once:
                UpdateScrollView(m_OnceScrollView, parser);
                break;
            case PushRewardType.Multi:
                UpdateScrollView(m_MultiScrollView, parser);
                break;
        }
    }

    private void UpdateScrollView(ScrollView<PushRewardItemSubPanel> scrollView, IPushRewardParser parser)
    {
        // A valid reward is added at most once per view, matched by id through a linear scan.
        if (parser.IsValid)
        {
            bool isFind = false;
            for(int i = 0; i < scrollView.Count; i++)
            {
                if(scrollView.GetElm(i).PushRewardId == parser.Id)
                {
                    isFind = true;
                    break;
                }
            }

            if (!isFind)
            {
                scrollView.AddElm(parser.Id);
            }
        }
        else
        {
            int index = -1;
            for (int i = 0; i < scrollView.Count; i++)
            {
                if (scrollView.GetElm(i).PushRewardId == parser.Id)
                {
                    index = i;
                    break;
                }
            }

            // Only the first item with this id is removed; an id not in the view changes nothing.
            if (index >= 0)
            {
                scrollView.RemoveAt(index);
            }
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        // Live updates only arrive between AddEvent and RemoveEvent; changes outside that window
        // show up at the next Open refill.
        Model<PushRewardModel, PushRewardModelEventType>.Instance.AddEventListener(PushRewardModelEventType.Update, EventUpdateHandler);
    }

    protected override void RemoveEvent()
    {
        Model<PushRewardModel, PushRewardModelEventType>.Instance.RemoveEventListener(PushRewardModelEventType.Update, EventUpdateHandler);
        base.RemoveEvent();
    }
}
