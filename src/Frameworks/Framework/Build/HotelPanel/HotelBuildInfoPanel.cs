/*
 * Shows a popup for a hotel building: its pooled building model, description, daily upkeep, area
 * size as "N x N", and the town the hotel is linked to with that town's friendship progress. Open
 * reads the building id from args[0], fetches the proxy, and Refresh draws everything. The proxy's
 * HotelConnectionUpdate event and the global RemoveBuild event keep the panel current. Choosing a
 * town closes this panel and opens the town selector; its callback sets or clears the hotel's job
 * task and then reopens this panel by id.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;

public class HotelBuildInfoPanel : Panel
{
    /// <summary>
    /// Kept apart from m_Proxy because SelectCallback runs after Close has set m_Proxy to null.
    /// </summary>
    private long m_BuildId;
    private BuildProxy m_Proxy;

    private BuildSkin m_BuildSkin;
    private Transform m_BuildSkinContainer;

    private RawImage m_TownTexture;
    private Text m_BuildDescText;
    private Text m_TownNameText;

    private Text m_MaintainValueText;
    private Text m_WorkAreaText;
    private Text m_FriendshipValueText;
    private Text m_FriendshipDescText;

    private RawImage m_AddImage;
    private GameButton m_SelectTownBtn;
    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;

    public override void Init(Type uiType)
    {
        base.Init(uiType);

        m_BuildSkinContainer = opLogicBase.GetGameObject("BuildSpriteContainer").transform;
        m_BuildDescText = opLogicBase.GetComponent<Text>("BuildDesText");
        m_TownTexture = opLogicBase.GetComponent<RawImage>("Texture");
        m_SelectTownBtn = opLogicBase.GetComponent<GameButton>("TownImage");
        m_AddImage = opLogicBase.GetComponent<RawImage>("AddImage");
        m_TownNameText = opLogicBase.GetComponent<Text>("NameText");
        m_MaintainValueText = opLogicBase.GetComponent<Text>("MaintainValueText");
        m_WorkAreaText = opLogicBase.GetComponent<Text>("WorkAreaValueText");
        m_FriendshipValueText = opLogicBase.GetComponent<Text>("FriendshipValueText");
        m_FriendshipDescText = opLogicBase.GetComponent<Text>("FriendshipDescText");

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
    }

    public override void Open(object[] args = null)
    {
        // args[0] must be a boxed long, which is why SelectCallback passes m_BuildId (a long) when
        // it reopens the panel.
        m_BuildId = (long)args[0];

        m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        // Set up the same way as the home panel's model: pooled once per open, on UI layer 5,
        // sorted at LayerSort + 1.
        if (m_BuildSkin == null)
        {
            m_BuildSkin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
            SkinVo skinVo = new SkinVo
            {
                PrefabName = m_Proxy.Lo.PrefabName,
            };
            m_BuildSkin.Init(skinVo, PrefabSubFolderName.Builds, m_BuildSkinContainer);
            m_BuildSkin.Scale = 130;
            m_BuildSkin.Layer = 5;
            m_BuildSkin.SortLayerName = "UI";
            m_BuildSkin.SortingOrder = LayerSort + 1;
            m_BuildSkin.Visible = true;
        }

        m_MaintainValueText.text = StringUtils.GetSimpleValue(Model<BuildModel, BuildModelEventType>.Instance.GetMaintainCost(m_Proxy.Level)) + "/" + LaMgr.GetLa("Common_DayDesc");
        m_BuildDescText.text = m_Proxy.Lo.Desc;
        int size = Model<BuildModel, BuildModelEventType>.Instance.GetHomeAffectSize();
        // The area is always shown as a square with no upper cap. For example, 3 gives "3x3".
        m_WorkAreaText.text = size + "x" + size;
        // Called with nulls because the handler ignores its arguments; this draws the current town
        // link.
        TownContactUpdateHandler(null, null);
    }

    protected override void SortUpdateHandler()
    {
        base.SortUpdateHandler();
        if (m_BuildSkin != null)
        {
            m_BuildSkin.SortLayerName = "UI";
            m_BuildSkin.SortingOrder = LayerSort + 1;
        }
    }

    protected override void AddEvent()
    {
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        // Listens on this hotel's proxy, so only changes to this hotel's connection trigger a
        // redraw.
        m_Proxy.AddEventListener(BuildUpdateType.HotelConnectionUpdate, TownContactUpdateHandler);

        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_SelectTownBtn.gameObject, "Click_MapDown").onClick = SelectTownClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        m_Proxy.RemoveEventListener(BuildUpdateType.HotelConnectionUpdate, TownContactUpdateHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SelectTownBtn.gameObject, "Click_MapDown").onClick = null;
    }

    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target, object args = null)
    {
        // RemoveBuild is raised for any building; the panel closes only when this hotel's id is
        // gone from the model.
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_BuildId))
            Singleton<UIManager>.Instance.Close(this.GetType());
    }

    private void TownContactUpdateHandler(IEventListener<BuildUpdateType> target, object args = null)
    {
        // A positive JobTask is treated as the linked town's config id. The friendship text shows
        // the current value over the total returned for that value, and both texts take the same
        // quality colour.
        if (m_Proxy.Vo.JobTask > 0)
        {
            Visitor.TownConfigLO lo = Visitor.TownConfigLO.Get(m_Proxy.Vo.JobTask);
            TownVo vo = Model<VisitorModel, VisitorModelEventType>.Instance.GetTownVo(lo.id);
            Texture iconTexture = Singleton<GameResMgr>.Instance.GetTexture(lo.Texture, TextureSubFolderName.Towns);

            m_TownTexture.texture = iconTexture;
            m_TownNameText.text = lo.Name;
            m_FriendshipValueText.text = vo.Friendship + "/" + Model<VisitorModel, VisitorModelEventType>.Instance.GetFriendshipTotal(vo.Friendship);
            m_FriendshipDescText.text = Model<VisitorModel, VisitorModelEventType>.Instance.GetFriendshipDesc(vo.Friendship);
            Color color = Model<VisitorModel, VisitorModelEventType>.Instance.GetFriendshipQualityColor(vo.Friendship);
            m_FriendshipValueText.color = color;
            m_FriendshipDescText.color = color;

            m_AddImage.gameObject.SetActive(false);
            m_FriendshipDescText.gameObject.SetActive(true);
            m_TownTexture.gameObject.SetActive(true);
        }
        else
        {
            // Unlinked state: no texture, a fixed "0/0" in the quality-0 colour, the description
            // hidden and the add icon shown.
            m_TownTexture.texture = null;
            m_TownNameText.text = LaMgr.GetLa("HotelBuildInfoPanel_Unassigned");
            m_FriendshipValueText.text = "0/0";
            Color color = QualityUtils.GetColor(0);
            m_FriendshipValueText.color = color;
            m_FriendshipDescText.color = color;

            m_AddImage.gameObject.SetActive(true);
            m_FriendshipDescText.gameObject.SetActive(false);
            m_TownTexture.gameObject.SetActive(false);
        }
    }

    private void SelectTownClickHandler(PointerEventData data)
    {
        // The building id and an Action<int> callback are passed to TownSelectPanel, and this
        // panel closes right after it opens.
        Singleton<UIManager>.Instance.Open(typeof(TownSelectPanel), m_Proxy.Id, new Action<int>(SelectCallback));
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    private void SelectCallback(int selectTown)
    {
        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        // Picking the town that is already linked clears the link, and any other pick replaces it.
        // For example, with JobTask 3, choosing 3 clears it, while choosing 5 sets it to 5.
        if (!proxy.Vo.JobTask.Equals(selectTown))
            proxy.SetJobTask(selectTown);
        else
            proxy.ClearJobTask();
        // Unlike the home panel, this always reopens the panel, as a StatePanel, without first
        // checking whether one is already open.
        Singleton<UIManager>.Instance.Open(this.GetType(), LayerType.StatePanel, m_BuildId);
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    public override void Close(bool isDestroy)
    {
        // The pooled model goes back to the pool and the proxy is dropped, so the next Open looks
        // the building up again by id.
        base.Close(isDestroy);

        if (m_BuildSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_BuildSkin);
            m_BuildSkin = null;
        }

        m_Proxy = null;
    }

    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
