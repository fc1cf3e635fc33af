/*
 * Shows one building's details in a popup: its preview skin, name, description, daily maintenance
 * cost, bound worker and export state, plus a tabbed list of the products it can make. Open reads
 * the building id from args[0] and looks up its BuildProxy. InitProduceStore then groups the
 * building's product ids by ProduceType into m_ProduceStore, and Refresh builds one toggle per
 * type; selecting a toggle fills the scroll view through RefreshProduceType. Clicking a product
 * starts or stops it as the building's job, or offers to unlock it, while model and proxy events
 * redraw the worker and export parts or close the panel. Close returns the pooled skins and drops
 * the proxy, so each later use needs a fresh Open with an id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using Map;
using Actor;

public class BuildInfoPanel : Panel
{
    /// <summary>
    /// Id passed to Open, kept apart from m_Proxy so BuildRemoveHandler and SelectCallback can look
    /// the building up again in BuildModel.
    /// </summary>
    private long m_BuildId;

    /// <summary>
    /// Proxy for the shown building, fetched in Open and set to null in Close; most methods read
    /// its Lo and Vo.
    /// </summary>
    private BuildProxy m_Proxy;

    /// <summary>
    /// Pooled building preview, created in Refresh only while null and returned to the pool in
    /// Close.
    /// </summary>
    private BuildSkin m_BuildSkin;

    private Transform m_BuildSkinContainer;

    private Transform m_ActorContainer;

    private Text m_TitleText;

    private Text m_BuildDescText;

    private Text m_ActorNameText;

    private Text m_ActorLevelText;

    /// <summary>
    /// Canvas on the worker level text, kept so its sorting order can sit at LayerSort + 2, one
    /// step above the actor skin, and the text stays on top.
    /// </summary>
    private Canvas m_ActorLevelTextCanvas;

    private Text m_MaintainValueText;

    private GameButton m_SellBtn;

    private Text m_SellBtnText;

    private Text m_SellStateText;

    /// <summary>
    /// Pooled skin of the bound worker; it is taken when a worker is bound and given back when none
    /// is bound or on Close.
    /// </summary>
    private ResidentActorSkin m_ActorSkin;

    private GameObject m_SexMale;

    private GameObject m_SexFemale;

    private GameObject m_AddWorkerImage;

    private GameButton m_SelectActorBtn;

    private GameObject m_CloseBtn;

    private GameObject m_CloseBg;

    private ScrollView<ProduceItemSubPanel> m_ScrollView;

    private GridLayoutGroup m_ProduceLayout;

    /// <summary>
    /// Products of this building grouped by ProduceType; InitProduceStore rebuilds it on each Open,
    /// and it feeds both the toggle tabs and the product list.
    /// </summary>
    private Dictionary<ProduceType, List<ProduceConfigLO>> m_ProduceStore = new Dictionary<ProduceType, List<ProduceConfigLO>>();

    /// <summary>
    /// Tab row with one BuildToggleItemSubPanel per key of m_ProduceStore; its select handler
    /// drives RefreshProduceType.
    /// </summary>
    private ToggleGroups<BuildToggleItemSubPanel> m_Toggle;

    /// <summary>
    /// Looks up each widget by child name once per panel instance, so Open and Refresh only fill
    /// data into them.
    /// </summary>
    public override void Init(Type uiType)
    {
        base.Init(uiType);
        this.m_TitleText = base.opLogicBase.GetComponent<Text>("TitleText");
        this.m_BuildSkinContainer = base.opLogicBase.GetGameObject("BuildSpriteContainer").transform;
        this.m_BuildDescText = base.opLogicBase.GetComponent<Text>("BuildDesText");
        this.m_ActorContainer = base.opLogicBase.GetGameObject("ActorContainer").transform;
        this.m_SelectActorBtn = base.opLogicBase.GetComponent<GameButton>("AssignerBg");
        this.m_AddWorkerImage = base.opLogicBase.GetGameObject("AddAssignerImage");
        this.m_ActorNameText = base.opLogicBase.GetComponent<Text>("AssignerNameText");
        this.m_ActorLevelText = base.opLogicBase.GetComponent<Text>("AssignerLevelText");
        this.m_ActorLevelTextCanvas = base.opLogicBase.GetComponent<Canvas>("AssignerLevelText");
        this.m_MaintainValueText = base.opLogicBase.GetComponent<Text>("MaintainValueText");
        this.m_ProduceLayout = base.opLogicBase.GetComponent<GridLayoutGroup>("ProduceItemContainer");
        this.m_SexMale = base.opLogicBase.GetGameObject("MaleIcon");
        this.m_SexFemale = base.opLogicBase.GetGameObject("FemaleIcon");
        this.m_SellBtn = base.opLogicBase.GetComponent<GameButton>("SellBtn");
        this.m_SellBtnText = base.opLogicBase.GetComponent<Text>("SellBtnText");
        this.m_SellStateText = base.opLogicBase.GetComponent<Text>("SellStateText");
        this.m_CloseBtn = base.opLogicBase.GetGameObject("CloseBtn");
        this.m_CloseBg = base.opLogicBase.GetGameObject("BackgroundArea");

        Transform toggleContainer = base.opLogicBase.GetComponent<Transform>("ToggleBtns");
        GameObject toggleItem = base.opLogicBase.GetGameObject("ToggleItem");
        // The toggle template is hidden so that only the clones made by ToggleGroups are seen.
        toggleItem.SetActive(false);
        this.m_Toggle = new ToggleGroups<BuildToggleItemSubPanel>();
        this.m_Toggle.Init(toggleContainer, toggleItem);
        this.m_Toggle.AddSelectHandler(this.ToggleSelectHandler);

        ScrollRect scollView = base.opLogicBase.GetComponent<ScrollRect>("ScrollView");
        GameObject produceItem = base.opLogicBase.GetGameObject("ProduceItem");
        // The produce item template is hidden for the same reason; ScrollView clones it for each
        // listed product.
        produceItem.SetActive(false);
        this.m_ScrollView = new ScrollView<ProduceItemSubPanel>();
        this.m_ScrollView.Init(scollView, produceItem, null, -1);
    }

    /// <summary>
    /// args[0] must be a boxed long building id; a null args or another type throws here.
    /// </summary>
    public override void Open(object[] args = null)
    {
        this.m_BuildId = (long)args[0];
        // m_Proxy is set before base.Open so it is ready for anything base.Open runs, and
        // InitProduceStore must come before Refresh because Refresh builds the tabs from
        // m_ProduceStore.
        this.m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(this.m_BuildId);
        base.Open(args);
        this.InitProduceStore();
        this.Refresh();
    }

    /// <summary>
    /// Fills every part of the panel from the proxy and the model.
    /// </summary>
    private void Refresh()
    {
        // The building skin is made only on the first Refresh after Close, at scale 200 on Unity's
        // UI layer (5), sorted one above the panel in the UI sorting layer.
        if (this.m_BuildSkin == null)
        {
            this.m_BuildSkin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
            SkinVo skinVo = new SkinVo();
            skinVo.PrefabName = this.m_Proxy.Lo.PrefabName;
            this.m_BuildSkin.Init(skinVo, PrefabSubFolderName.Builds, this.m_BuildSkinContainer);
            this.m_BuildSkin.Scale = 200f;
            this.m_BuildSkin.Layer = 5;
            this.m_BuildSkin.SortLayerName = "UI";
            this.m_BuildSkin.SortingOrder = LayerSort + 1;
            this.m_BuildSkin.Visible = true;
        }
        this.m_TitleText.text = this.m_Proxy.Lo.Name;

        // Tabs are rebuilt only when the building has products; with none, the tab row stays
        // empty.
        if (this.m_ProduceStore.Count > 0)
        {
            this.m_Toggle.Clear();
            int index = 0;
            int selecetIndex = 0;
            // Picks the tab to select, which is the type of the current job when JobTask is
            // positive, else the first tab. Example: keys [A, B, C] with the job of type B give
            // selecetIndex 1, and a job whose type is not a key leaves 0.
            ProduceConfigLO selectProduce = this.m_Proxy.Vo.JobTask > 0 ? ProduceConfigLO.Get(this.m_Proxy.Vo.JobTask) : null;
            foreach (var type in this.m_ProduceStore.Keys)
            {
                if (selectProduce != null && selectProduce.Type == type)
                {
                    selecetIndex = index;
                }
                this.m_Toggle.AddElm(new object[] { type });
                index ++;
            }
            this.m_Toggle.SetSelectElm(selecetIndex);
        }
        this.m_BuildDescText.text = this.m_Proxy.Lo.Desc;
        // The maintenance cost is taken from the model for the building's level and shown as a
        // short value, then "/" and the localized per-day word.
        this.m_MaintainValueText.text = StringUtils.GetSimpleValue(Model<BuildModel, BuildModelEventType>.Instance.GetMaintainCost(this.m_Proxy.Level), false, false) + "/" + LaMgr.GetLa("Common_DayDesc");

        // The worker and export handlers are called directly with null sender and args so they
        // draw their sections the same way their change events do.
        this.BindWorkerUpdateHandler(null, null);
        this.ExportUpdateHandler(null, null);
    }

    /// <summary>
    /// Re-applies LayerSort after the panel's sort order changes: both skins one above the panel
    /// and the level text canvas two above, so the level stays over the actor skin.
    /// </summary>
    protected override void SortUpdateHandler()
    {
        base.SortUpdateHandler();
        if (this.m_BuildSkin != null)
        {
            this.m_BuildSkin.SortLayerName = "UI";
            this.m_BuildSkin.SortingOrder = LayerSort + 1;
        }
        if (this.m_ActorSkin != null)
        {
            this.m_ActorSkin.SortLayerName = "UI";
            this.m_ActorSkin.SortingOrder = LayerSort + 1;
        }
        if (this.m_ActorLevelTextCanvas != null)
        {
            m_ActorLevelTextCanvas.sortingLayerName = "UI";
            m_ActorLevelTextCanvas.sortingOrder = LayerSort + 2;
        }
    }

    /// <summary>
    /// Rebuilds the product list for one type. A product is listed when it is unlocked, has no
    /// parent (Parent &lt;= 0), or its parent is unlocked. When unlockProduce is 0 or more, the row
    /// to scroll to is that product; otherwise it is the current job's row.
    /// </summary>
    private void RefreshProduceType(ProduceType type, int unlockProduce = -1)
    {
        this.m_ScrollView.Clear();
        int selectIndex = -1;
        if (this.m_ProduceStore.ContainsKey(type))
        {
            List<ProduceConfigLO> produces = this.m_ProduceStore[type];
            for (int i = 0, produceCount = produces.Count; i < produceCount; i ++)
            {
                ProduceConfigLO produce = produces[i];
                bool isEnable = Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(produce.id) || produce.Parent <= 0 || Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(produce.Parent);
                if (isEnable)
                {
                    if (unlockProduce >= 0)
                    {
                        if (unlockProduce == produce.id)
                        {
                            selectIndex = i;
                        }
                    }
                    else if (this.m_Proxy.Vo.JobTask == produce.id)
                    {
                        selectIndex = i;
                    }
                    // Each row gets the proxy, its config, whether it is the current job, and
                    // ClickProduceBtn as its click callback.
                    this.m_ScrollView.AddElm(new object[] { this.m_Proxy, produce, this.m_Proxy.Vo.JobTask == produce.id, (Action<ProduceItemSubPanel>)ClickProduceBtn });
                }
            }
        }
        // The list starts at the top and only scrolls when the chosen row would fall below the
        // visible area.
        this.m_ScrollView.ResetVerticalPosition();

        if (selectIndex >= 0)
        {
            Vector2 cellSize = this.m_ProduceLayout.cellSize;
            Vector2 spacing = this.m_ProduceLayout.spacing;
            // Estimated bottom edge of the chosen row, counting one row past it: (index + 2) rows
            // of cell height plus spacing. Example: index 4, cell 100, spacing 10 gives 660.
            float newItemY = (selectIndex + 2) * (cellSize.y + spacing.y);
            if (newItemY > this.m_ScrollView.ViewSize.height)
            {
                float newRate = newItemY - this.m_ScrollView.ViewSize.height;
                // Turns the overflow into a vertical normalized position, where 1 is the top and 0
                // the bottom. Example: newItemY 660, view 400 and content 1000 give an overflow of
                // 260 and 1 - 260 / 600 ≈ 0.567; the clamp keeps the result in 0..1.
                float moveRate = 1f - newRate / (this.m_ScrollView.ContentSize.height - this.m_ScrollView.ViewSize.height);
                moveRate = Mathf.Clamp(moveRate, 0f, 1f);
                m_ScrollView.VerticalNormalizedPosition = moveRate;
                Singleton<LogMgr>.Instance.LogWarning(new object[] { "MovePos:", newRate, "  MoveRate:", moveRate });
            }
        }
    }

    /// <summary>
    /// On an unlocked product that is not the current job, it clears the producing flag on every
    /// listed row, marks this row and sets the job, and clicking the current job again clears it.
    /// On a locked product it opens a yes/no alert with the research cost and name filled in, and
    /// only the confirm button unlocks.
    /// </summary>
    private void ClickProduceBtn(ProduceItemSubPanel produceItem)
    {
        if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockProduce(produceItem.Lo.id))
        {
            if (this.m_Proxy.Vo.JobTask != produceItem.Lo.id)
            {
                int count = this.m_ScrollView.Count;
                for (int i = 0; i < count; i++)
                {
                    var item = this.m_ScrollView.GetElm(i);
                    if (item.IsProducing)
                    {
                        item.IsProducing = false;
                    }
                }
                produceItem.IsProducing = true;
                this.m_Proxy.SetJobTask(produceItem.Lo.id);
            }
            else
            {
                produceItem.IsProducing = false;
                this.m_Proxy.ClearJobTask();
            }
        }
        else
        {
            string alert = LaMgr.GetLa("BuildModel_Alert_UnlockProduce");
            alert = StringUtils.ReplaceStr(alert, "%value%", StringUtils.GetSimpleValue(produceItem.Lo.ResearchCost, false, false));
            alert = StringUtils.ReplaceStr(alert, "%name%", produceItem.Lo.Name);
            AlertPanel alertPanel = AlertPanel.Alert(AlertPanelType.YesOrNo, alert, TextAnchor.MiddleCenter);
            alertPanel.AddSureHandler(SureUnlockProduce, new object[] { produceItem.Lo.id });
        }
    }

    private void SureUnlockProduce(object[] args)
    {
        // args[0] is the boxed int product id that ClickProduceBtn passed to the alert.
        int produceId = (int)args[0];
        Model<BuildModel, BuildModelEventType>.Instance.UnlockProduce(produceId);
    }

    /// <summary>
    /// Groups the building's product ids by type, creating each list on the first id of that type.
    /// Example: ids 1 (type A), 2 (B), 3 (A) give A → [1, 3] and B → [2]. Null or empty Produces
    /// leaves the store empty, and Refresh then builds no tabs.
    /// </summary>
    private void InitProduceStore()
    {
        this.m_ProduceStore.Clear();
        if (this.m_Proxy.Lo.Produces != null && this.m_Proxy.Lo.Produces.Count > 0)
        {
            int count = this.m_Proxy.Lo.Produces.Count;
            for (int i = 0; i < count; i ++)
            {
                int id = this.m_Proxy.Lo.Produces[i];
                ProduceConfigLO lo = ProduceConfigLO.Get(id);
                if (!this.m_ProduceStore.ContainsKey(lo.Type))
                {
                    this.m_ProduceStore.Add(lo.Type, new List<ProduceConfigLO>());
                }
                this.m_ProduceStore[lo.Type].Add(lo);
            }
        }
    }

    private void ToggleSelectHandler(BuildToggleItemSubPanel item)
    {
        RefreshProduceType(item.Type);
    }

    /// <summary>
    /// Only flips the flag; the labels are redrawn by ExportUpdateHandler, which listens for the
    /// proxy's ExportUpdate event.
    /// </summary>
    private void ClickSellBtnHandler(UnityEngine.EventSystems.PointerEventData pData)
    {
        if (this.m_Proxy != null)
        {
            this.m_Proxy.IsExport = !this.m_Proxy.IsExport;
        }
    }


    /// <summary>
    /// Listens for building removal and product unlocks on the model and for worker and export
    /// changes on this building's proxy, so m_Proxy must already be set. The close button and the
    /// background click both close the panel.
    /// </summary>
    protected override void AddEvent()
    {
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.ProduceUnlockUpdate, ProduceUnlockHandler);
        this.m_Proxy.AddEventListener(BuildUpdateType.BindWorkerUpdate, this.BindWorkerUpdateHandler);
        this.m_Proxy.AddEventListener(BuildUpdateType.ExportUpdate, this.ExportUpdateHandler);
        UIEventListener.Get(this.m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(this.m_CloseBg, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(this.m_SellBtn.gameObject, "Click_MapDown").onClick = this.ClickSellBtnHandler;
        UIEventListener.Get(this.m_SelectActorBtn.gameObject, "Click_MapDown").onClick = this.SelectActorClickHandler;
    }

    /// <summary>
    /// Detaches the same listeners, so m_Proxy must still be set when this runs.
    /// </summary>
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.ProduceUnlockUpdate, ProduceUnlockHandler);
        this.m_Proxy.RemoveEventListener(BuildUpdateType.BindWorkerUpdate, this.BindWorkerUpdateHandler);
        this.m_Proxy.RemoveEventListener(BuildUpdateType.ExportUpdate, this.ExportUpdateHandler);
        UIEventListener.Get(this.m_CloseBtn, "Click_MapDown").onClick = null;
        UIEventListener.Get(this.m_CloseBg, "Click_MapDown").onClick = null;
        UIEventListener.Get(this.m_SellBtn.gameObject, "Click_MapDown").onClick = null;
        UIEventListener.Get(this.m_SelectActorBtn.gameObject, "Click_MapDown").onClick = null;
    }

    /// <summary>
    /// RemoveBuild is handled for whichever building was removed, so the panel closes only when its
    /// own id is gone from the model.
    /// </summary>
    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target, object args)
    {
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(this.m_BuildId))
        {
            Singleton<UIManager>.Instance.Close(this.GetType(), false);
        }
    }

    private void ProduceUnlockHandler(IEventListener<BuildModelEventType> target, object args)
    {
        // args is the boxed int id of the unlocked product; passing it on makes the new product
        // the row scrolled into view.
        int produceId = (int)args;
        ProduceConfigLO lo = ProduceConfigLO.Get(produceId);
        //判断当前界面是否需要更新
        if (this.m_ProduceStore.ContainsKey(lo.Type))
        {
            RefreshProduceType(lo.Type, produceId);
        }
    }

    /// <summary>
    /// With a bound worker (id above 0), it shows that actor's skin, name, level and sex icon. With
    /// none, it returns the skin to the pool, hides the level and sex icons, and shows the add
    /// image with the unassigned text. The actor skin object is kept across calls and only
    /// re-inited with the current actor's skin data.
    /// </summary>
    private void BindWorkerUpdateHandler(IEventListener<BuildUpdateType> target, object args) 
    {
        if (this.m_Proxy.BindWorker > 0)
        {
            ResidentActor actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(this.m_Proxy.BindWorker);
            if (this.m_ActorSkin == null)
            {
                this.m_ActorSkin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();
            }
            this.m_ActorSkin.Init(actor.GetSkinVo() as ResidentSkinVo, PrefabSubFolderName.ActorSkinRoots, this.m_ActorContainer);
            this.m_ActorSkin.Scale = 35;
            this.m_ActorSkin.Layer = 5;
            this.m_ActorSkin.SortLayerName = "UI";
            this.m_ActorSkin.SortingOrder = LayerSort + 1;
            this.m_ActorSkin.Visible = true;

            this.m_ActorNameText.text = actor.Name;
            this.m_ActorLevelText.text = "Lv." + actor.Level;

            this.m_ActorLevelTextCanvas.sortingLayerName = "UI";
            this.m_ActorLevelTextCanvas.sortingOrder = LayerSort + 2;

            this.m_ActorLevelText.gameObject.SetActive(true);
            this.m_AddWorkerImage.gameObject.SetActive(false);

            // A sex value other than these two leaves both icons as they were.
            switch (actor.ResidentVo.Sex)
            {
                case SexType.Male:
                    this.m_SexMale.gameObject.SetActive(true);
                    this.m_SexFemale.gameObject.SetActive(false);
                    break;
                case SexType.Female:
                    this.m_SexMale.gameObject.SetActive(false);
                    this.m_SexFemale.gameObject.SetActive(true);
                    break;
            }
        }
        else
        {
            if (this.m_ActorSkin != null)
            {
                Singleton<PoolManager>.Instance.Recover(this.m_ActorSkin);
                this.m_ActorSkin = null;
            }
            this.m_SexMale.gameObject.SetActive(false);
            this.m_SexFemale.gameObject.SetActive(false);
            this.m_ActorLevelText.gameObject.SetActive(false);
            this.m_AddWorkerImage.gameObject.SetActive(true);
            this.m_ActorNameText.text = LaMgr.GetLa("Behaviour_Unassigned");
        }
    }

    /// <summary>
    /// Research buildings hide the sell button and show a researching state. Every other type shows
    /// the button, with a state label matching IsExport and a button label offering the opposite
    /// action.
    /// </summary>
    private void ExportUpdateHandler(IEventListener<BuildUpdateType> target, object args) 
    {
        if (this.m_Proxy != null)
        {
            if (this.m_Proxy.Lo.Type != BuildType.Research)
            {
                this.m_SellBtn.gameObject.SetActive(true);
                if (this.m_Proxy.IsExport)
                {
                    this.m_SellStateText.text = LaMgr.GetLa("BuildInfoPanel_State_Export");
                    this.m_SellBtnText.text = LaMgr.GetLa("BuildInfoPanel_BtnState_StopExport");
                }
                else
                {
                    this.m_SellStateText.text = LaMgr.GetLa("BuildInfoPanel_State_HomeSale");
                    this.m_SellBtnText.text = LaMgr.GetLa("BuildInfoPanel_BtnState_StartExport");
                }
            }
            else
            {
                this.m_SellBtn.gameObject.SetActive(false);
                this.m_SellStateText.text = LaMgr.GetLa("BuildInfoPanel_State_Researching");
            }
        }
    }

    /// <summary>
    /// Opens the worker picker limited to one choice, with the current worker preselected, then
    /// closes this panel; SelectCallback reopens it afterwards.
    /// </summary>
    private void SelectActorClickHandler(UnityEngine.EventSystems.PointerEventData data) 
    {
        WorkerSelectArgs selectArgs = new WorkerSelectArgs();
        selectArgs.BuildId = this.m_Proxy.Id;
        selectArgs.Limit = 1;
        selectArgs.Callback = SelectCallback;
        if (this.m_Proxy.BindWorker > 0)
        {
            selectArgs.SelectedList.Add(this.m_Proxy.BindWorker);
        }
        Singleton<UIManager>.Instance.Open(typeof(WorkerSelectPanel), LayerType.PopPanel, new object[] { selectArgs });
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }
    private List<long> GetValidRiskerList() 
    {
        List<long> validsRiskers = new List<long>();
        List<long> riskerList = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        if (riskerList != null && riskerList.Count > 0)
        {
            for (int i = 0; i < riskerList.Count; i ++)
            {
                RiskerVo riskerVo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(riskerList[i]);
                if (this.m_Proxy.Lo.Type == BuildType.Home)
                {
                    if (riskerVo.Home <= 0)
                    {
                        validsRiskers.Add(riskerVo.Id);
                    }
                }
                else
                {
                    if (riskerVo.Home > 0)
                    {
                        validsRiskers.Add(riskerVo.Id);
                    }
                }
            }
        }

        return validsRiskers;
    }

    /// <summary>
    /// Runs after this panel was closed, so it looks the building up again by m_BuildId instead of
    /// using m_Proxy. A null or empty selection assigns worker 0, the value that
    /// BindWorkerUpdateHandler treats as no worker. The panel is reopened only if it is not already
    /// open.
    /// </summary>
    private void SelectCallback(List<long> selectActors) 
    {
        BuildProxy buildProxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        if (selectActors != null && selectActors.Count > 0)
        {
            Model<BuildModel, BuildModelEventType>.Instance.AssignProduceWork(buildProxy.Id, selectActors[0]);
        }
        else
        {
            Model<BuildModel, BuildModelEventType>.Instance.AssignProduceWork(buildProxy.Id, 0);
        }
        if (Singleton<UIManager>.Instance.GetPanel(this.GetType()) == null)
        {
            Singleton<UIManager>.Instance.Open(this.GetType(), LayerType.PopPanel, new object[] { buildProxy.Id });
        }
    }

    private void CloseHandler(UnityEngine.EventSystems.PointerEventData data) 
    {
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }

    /// <summary>
    /// Clears both lists and returns both pooled skins, so the next Refresh makes a new building
    /// skin because the field is null again.
    /// </summary>
    public override void Close(bool isDestroy)
    {
        base.Close(isDestroy);
        if (this.m_ScrollView != null)
        {
            this.m_ScrollView.Clear();
        }
        if (this.m_Toggle != null)
        {
            this.m_Toggle.Clear();
        }
        if (this.m_BuildSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(this.m_BuildSkin);
            this.m_BuildSkin = null;
        }
        if (this.m_ActorSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(this.m_ActorSkin);
            this.m_ActorSkin = null;
        }
        this.m_Proxy = null;
    }

    /// <summary>
    /// True only while the panel holds a proxy whose building has a worker bound.
    /// </summary>
    public bool IsAssignWorker()
    {
        return this.m_Proxy != null && this.m_Proxy.BindWorker > 0;
    }
    public override bool IsPauseTime
    {
        get
        {
            return true;
        }
    }
}
