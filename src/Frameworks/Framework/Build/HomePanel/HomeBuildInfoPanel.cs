/*
 * Shows a popup for one home building: its pooled building model, name, description, daily upkeep,
 * area size, the global tax rate and the resident bound to it. Open reads the building id from
 * args[0] and fetches its BuildProxy, then Refresh fills every field. AddEvent subscribes to
 * tax-rate changes, building removal and this building's worker-binding change, so those parts
 * redraw while the panel is open. Choosing a worker closes this panel and opens a selection panel,
 * whose callback assigns the home and reopens this panel. Close returns both pooled skins and
 * drops the proxy, so each Open starts from a fresh lookup by id.
 */
using System;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.Tilemaps;
using UnityEngine.EventSystems;

public class HomeBuildInfoPanel : Panel
{
    /// <summary>
    /// Kept apart from m_Proxy because BuildRemoveHandler and SelectCallback look the building up
    /// by id, and SelectCallback runs after Close has set m_Proxy to null.
    /// </summary>
    private long m_BuildId;
    private BuildProxy m_Proxy;

    /// <summary>
    /// Taken from the pool on the first Refresh after an Open and handed back in Close; null
    /// whenever the panel is closed.
    /// </summary>
    private BuildSkin m_BuildSkin;
    private Transform m_BuildSkinContainer;
    private Transform m_ActorContainer;

    private Text m_TitleText;

    private Text m_BuildDescText;
    private Text m_ActorNameText;
    private Text m_ActorLevelText;
    /// <summary>
    /// The Canvas on the level label lets it sort at LayerSort + 2, one above the resident model at
    /// LayerSort + 1, so the label draws on top of the model.
    /// </summary>
    private Canvas m_ActorLevelTextCanvas;
    private Text m_MaintainValueText;
    private Text m_WorkAreaText;
    private Text m_TaxValueText;

    private GameButton m_TaxUpperBtn;
    private GameButton m_TaxLowerBtn;

    /// <summary>
    /// Non-null only while a bound worker resolves to a unit on the map; otherwise it is handed
    /// back to the pool.
    /// </summary>
    private ResidentActorSkin m_ActorSkin;

    private GameObject m_AddWorkerImage;
    private GameButton m_SelectActorBtn;

    private GameObject m_CloseBtn;
    private GameObject m_CloseBg;

    /// <summary>
    /// Resolves every child widget by name once; the level label's Text and Canvas come from the
    /// same "AssignerLevelText" object.
    /// </summary>
    public override void Init(Type uiType)
    {
        base.Init(uiType);
        m_TitleText = opLogicBase.GetComponent<Text>("TitleText");
        m_BuildSkinContainer = opLogicBase.GetGameObject("BuildSpriteContainer").transform;
        m_BuildDescText = opLogicBase.GetComponent<Text>("BuildDesText");
        m_ActorContainer = opLogicBase.GetGameObject("ActorContainer").transform;
        m_SelectActorBtn = opLogicBase.GetComponent<GameButton>("AssignerBg");
        m_AddWorkerImage = opLogicBase.GetGameObject("AddAssignerImage");
        m_ActorNameText = opLogicBase.GetComponent<Text>("AssignerNameText");
        m_ActorLevelText = opLogicBase.GetComponent<Text>("AssignerLevelText");
        m_ActorLevelTextCanvas = opLogicBase.GetComponent<Canvas>("AssignerLevelText");

        m_MaintainValueText = opLogicBase.GetComponent<Text>("MaintainValueText");
        m_WorkAreaText = opLogicBase.GetComponent<Text>("WorkAreaValueText");
        m_TaxValueText = opLogicBase.GetComponent<Text>("TaxValueText");
        m_TaxUpperBtn = opLogicBase.GetComponent<GameButton>("TaxUpperBtn");
        m_TaxLowerBtn = opLogicBase.GetComponent<GameButton>("TaxLowerBtn");

        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
    }

    /// <summary>
    /// args[0] must hold a boxed long: unboxing a boxed int with (long) throws
    /// InvalidCastException. The proxy is set before base.Open and Refresh because Refresh and
    /// AddEvent both dereference m_Proxy.
    /// </summary>
    public override void Open(object[] args = null)
    {
        m_BuildId = (long)args[0];

        m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        base.Open(args);
        Refresh();
    }

    private void Refresh()
    {
        // Created only once per open. Layer 5 is Unity's built-in UI layer, and sorting at
        // LayerSort + 1 places the model just above this panel's own layer.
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

        m_TitleText.text = m_Proxy.Lo.Name;
        // Upkeep is looked up by building level, formatted by StringUtils, then followed by "/"
        // and the localized per-day text.
        m_MaintainValueText.text = StringUtils.GetSimpleValue(Model<BuildModel, BuildModelEventType>.Instance.GetMaintainCost(m_Proxy.Level)) + "/" + LaMgr.GetLa("Common_DayDesc");
        m_BuildDescText.text = m_Proxy.Lo.Desc;

        int size = Model<BuildModel, BuildModelEventType>.Instance.GetHomeAffectSize();
        // Sizes below 99 are shown as a number; 99 or more shows the localized no-limit text. For
        // example, 5 gives "5" and 99 gives the no-limit text.
        m_WorkAreaText.text = size < 99 ? size.ToString() : LaMgr.GetLa("BuildInfoPanel_NoLimit");
        // The handlers ignore their sender and args, so calling them with nulls just draws the
        // current tax rate and worker.
        TaxRateUpdateHandler(null, null);
        BindWorkerUpdateHandler(null, null);
    }

    /// <summary>
    /// Runs when the panel's LayerSort changes and reapplies the offsets used elsewhere: both
    /// models at +1 and the level label at +2.
    /// </summary>
    protected override void SortUpdateHandler()
    {
        base.SortUpdateHandler();
        if (m_BuildSkin != null)
        {
            m_BuildSkin.SortLayerName = "UI";
            m_BuildSkin.SortingOrder = LayerSort + 1;
        }

        if (m_ActorSkin != null)
        {
            m_ActorSkin.SortLayerName = "UI";
            m_ActorSkin.SortingOrder = LayerSort + 1;
        }

        if (m_ActorLevelTextCanvas != null)
        {
            m_ActorLevelTextCanvas.sortingLayerName = "UI";
            m_ActorLevelTextCanvas.sortingOrder = LayerSort + 2;
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        Model<UserModel, UserModelEventType>.Instance.AddEventListener(UserModelEventType.TaxRateUpdate, TaxRateUpdateHandler);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        // Listens on this building's proxy, not the model, so only changes to this building's
        // worker trigger a redraw.
        m_Proxy.AddEventListener(BuildUpdateType.BindWorkerUpdate, BindWorkerUpdateHandler);

        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_SelectActorBtn.gameObject, "Click_MapDown").onClick = SelectActorClickHandler;
        UIEventListener.Get(m_TaxUpperBtn.gameObject, "Click_MapDown").onClick = TaxUpperClickHandler;
        UIEventListener.Get(m_TaxLowerBtn.gameObject, "Click_MapDown").onClick = TaxLowerClickHandler;
    }

    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<UserModel, UserModelEventType>.Instance.RemoveEventListener(UserModelEventType.TaxRateUpdate, TaxRateUpdateHandler);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        m_Proxy.RemoveEventListener(BuildUpdateType.BindWorkerUpdate, BindWorkerUpdateHandler);
        UIEventListener.Get(m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_SelectActorBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_TaxUpperBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(m_TaxLowerBtn.gameObject, "Click_MapDown").onClick = null;
    }

    private void TaxRateUpdateHandler(IEventListener<UserModelEventType> target, object args)
    {
        // TaxRate is a fraction, floored to a whole percent. For example, 0.155 × 100 = 15.5,
        // which floors to "15%".
        this.m_TaxValueText.text = Mathf.FloorToInt(Model<UserModel, UserModelEventType>.Instance.TaxRate * 100) + "%";
    }

    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target, object args)
    {
        // RemoveBuild is raised for any building, so the panel closes only when its own id is no
        // longer in the model.
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_BuildId))
            Singleton<UIManager>.Instance.Close(this.GetType());
    }

    private void BindWorkerUpdateHandler(IEventListener<BuildUpdateType> target, object args)
    {
        // The worker is shown only if the id is positive and still resolves to an IActor on the
        // map; an unbound building or a missing unit both fall through to the unassigned state
        // below.
        if (m_Proxy.BindWorker > 0)
        {
            IActor actor = Singleton<MapManager>.Instance.GetUnit<IActor>(m_Proxy.BindWorker);
            if (actor != null)
            {
                if (m_ActorSkin == null)
                {
                    m_ActorSkin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();
                }
                // An existing pooled skin is reused and re-initialised with the new actor's skin
                // data, so switching workers does not take a second object from the pool.
                m_ActorSkin.Init(actor.GetSkinVo() as ResidentSkinVo, PrefabSubFolderName.ActorSkinRoots, this.m_ActorContainer);
                m_ActorSkin.Scale = 35;
                m_ActorSkin.Layer = 5;
                m_ActorSkin.SortLayerName = "UI";
                m_ActorSkin.SortingOrder = LayerSort + 1;
                m_ActorSkin.Visible = true;

                m_ActorNameText.text = actor.Name;
                m_ActorLevelText.text = "Lv." + actor.Level;

                m_ActorLevelTextCanvas.sortingLayerName = "UI";
                m_ActorLevelTextCanvas.sortingOrder = LayerSort + 2;

                m_ActorLevelText.gameObject.SetActive(true);
                m_AddWorkerImage.gameObject.SetActive(false);

                // Returning here keeps the unassigned branch below from undoing the display just
                // set up.
                return;
            }
        }

        if (m_ActorSkin != null)
        {
            // The skin goes back to the pool before the field is cleared; otherwise the old
            // resident model would stay in the container.
            Singleton<PoolManager>.Instance.Recover(m_ActorSkin);
            m_ActorSkin = null;
        }

        m_ActorLevelText.gameObject.SetActive(false);
        m_AddWorkerImage.gameObject.SetActive(true);
        m_ActorNameText.text = LaMgr.GetLa("BuildInfoPanel_Unassigned");
    }

    private void TaxUpperClickHandler(PointerEventData data)
    {
        // The displayed rate is not touched here; it redraws through TaxRateUpdateHandler when
        // UserModel raises TaxRateUpdate.
        Model<UserModel, UserModelEventType>.Instance.UpperTaxRate();
    }

    private void TaxLowerClickHandler(PointerEventData data)
    {
        Model<UserModel, UserModelEventType>.Instance.LowerTaxRate();
    }

    /// <summary>
    /// Builds a single-choice request with the current worker preselected, opens the selector as a
    /// PopPanel and then closes this panel. Close hands back the skins and clears m_Proxy, so the
    /// callback has to work from m_BuildId.
    /// </summary>
    private void SelectActorClickHandler(PointerEventData data)
    {
        WorkerSelectArgs args = new WorkerSelectArgs();
        args.BuildId = m_Proxy.Id;
        args.Limit = 1;
        args.Callback = SelectCallback;
        if (m_Proxy.BindWorker > 0)
            args.SelectedList.Add(m_Proxy.BindWorker);
        Singleton<UIManager>.Instance.Open(typeof(WorkerSelectPanel), LayerType.PopPanel, args);
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    private List<long> GetValidRiskerList()
    {
        List<long> validRisker = new List<long>();
        List<long> dataList = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        if (dataList != null && dataList.Count > 0)
        {
            for (int i = 0; i < dataList.Count; ++i)
            {
                RiskerVo vo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(dataList[i]);
                if (m_Proxy.Lo.Type == BuildType.Home)
                {
                    if (vo.Home <= 0)
                        validRisker.Add(vo.Id);
                }
                else
                {
                    if (vo.Home > 0)
                        validRisker.Add(vo.Id);
                }
            }
        }
        return validRisker;
    }

    /// <summary>
    /// The first selected id becomes the home's worker, and a null or empty list assigns 0 to
    /// unbind it. The proxy is fetched again by id because m_Proxy was cleared when this panel
    /// closed. The panel is reopened only if UIManager has no panel of this type.
    /// </summary>
    private void SelectCallback(List<long> selectActors)
    {
        BuildProxy proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        if (selectActors != null && selectActors.Count > 0)
        {
            Model<BuildModel, BuildModelEventType>.Instance.AssignHome(proxy.Id, selectActors[0]);
        }
        else
        {
            Model<BuildModel, BuildModelEventType>.Instance.AssignHome(proxy.Id, 0);
        }

        if (Singleton<UIManager>.Instance.GetPanel(this.GetType()) == null)
        {
            Singleton<UIManager>.Instance.Open(this.GetType(), LayerType.PopPanel, proxy.Id);
        }
    }

    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(this.GetType());
    }

    /// <summary>
    /// After the base close, both pooled skins go back to the pool and the proxy is dropped, so a
    /// later Open rebuilds them for whichever building it is given.
    /// </summary>
    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);

        if (m_BuildSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_BuildSkin);
            m_BuildSkin = null;
        }

        if (m_ActorSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ActorSkin);
            m_ActorSkin = null;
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
