/*
 * Shows a fixed list of three file slots in a scroll view, each built from the hidden "FileItem"
 * template and opened with its slot index and the panel's save-or-load mode. The mode comes from
 * the first open argument and is kept so the list can be rebuilt with the same mode whenever the
 * user model raises its file update event. The background area and the close button both close
 * this panel, and the panel reports that it pauses time while open.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UserFilePanel : Panel 
{
    private GameObject m_CloseBg;
    private GameObject m_CloseBtn;
    private ScrollView<UserFileItemSubPanel> m_ScrollView;

    private UserFilePanelType m_Type;
    // 初始化面板
    public override void Init(System.Type uiType)
    {
        base.Init(uiType);
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        ScrollRect scrollRect = opLogicBase.GetComponent<ScrollRect>("ScrollView");
        GameObject originalGo = opLogicBase.GetGameObject("FileItem");
        originalGo.SetActive(false);
        m_ScrollView = new ScrollView<UserFileItemSubPanel>();
        m_ScrollView.Init(scrollRect, originalGo);
    }

    public override void Open(object[] args)
    {
        base.Open(args);
        // args[0] must be a UserFilePanelType; an empty argument array throws here.
        m_Type = (UserFilePanelType)args[0];
        m_ScrollView.Clear();
        // Slot indices 0, 1 and 2 become each item's first argument, and the item treats index 0
        // as the auto-save slot.
        for (int i = 0; i < 3; i++)
        {
            m_ScrollView.AddElm(i,m_Type);
        }
    }

    #region event
    void UserFileUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        // Clear only returns the items to the scroll view's pool, so the rebuild reopens the same
        // three slot objects instead of cloning new ones.
        m_ScrollView.Clear();
        for (int i = 0; i < 3; i++)
        {
            m_ScrollView.AddElm(i, m_Type);
        }
    }
    #endregion

    #region 链式调用
    protected override void AddEvent()
    {
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.UserFileUpdate, UserFileUpdateHandler);
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseClickHandler;
        UIEventListener.Get(m_CloseBtn,"Close_Page").onClick = CloseClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.UserFileUpdate, UserFileUpdateHandler);
        UIEventListener.Get(m_CloseBg,"Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBtn,"Click_MapDown").onClick = null;
    }
    #endregion

    void CloseClickHandler(PointerEventData pData)
    {
        UIManager.Instance.Close(typeof(UserFilePanel), false);
    }

    public override bool IsPauseTime
    {
        get { return true; }
    }
}
