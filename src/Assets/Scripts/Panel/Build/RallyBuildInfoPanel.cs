/*
 * Shows a building's detail popup for rally-type work. RallyBuildInfoPanel displays the building's
 * sprite, name and description plus four worker slots. Each slot is a RallyActorSubPanel showing a
 * bound actor's skin, name and level, or an "unassigned" placeholder. Clicking any slot opens the
 * worker selection panel and closes this one. The choice made there is later applied by
 * SelectCallback, which relieves and assigns rally work in the build model and pops a message
 * naming the actors involved. Slots are refilled whenever the proxy raises BindWorkerUpdate. The
 * panel closes itself when its building is removed and re-applies sorting orders when its
 * LayerSort changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One worker slot of the building panel. It owns a pooled actor skin while it shows a bound actor.
/// </summary>
public class RallyActorSubPanel: SubPanel
{
    #region UI接口变量
    // 角色名称
    private Text m_NameText;

    // 等级
    private Text m_LevelText;
    /// <summary>
    /// This Canvas sits on the level text and is used to lift the text above the actor skin in sort
    /// order.
    /// </summary>
    private Canvas m_LevelTextCanvas;

    // 添加按钮
    private Image m_AddWorkerImage;
    
    // 角色触发区域
    private Transform m_SkinContainer;

    private ResidentActorSkin m_ActorSkin;
    
    // 角色点击按钮
    private GameButton m_ClickBtn;
    #endregion

    private long m_BuildId;

    // 点击回调
    private System.Action m_ClickCallback;
    #region 生命周期性方法
    protected override void Init()
    {
        base.Init();
        m_NameText = opLogicBase.GetComponent<Text> ("ActorName");
        m_LevelText = opLogicBase.GetComponent<Text> ("LevelText");
        m_LevelTextCanvas = opLogicBase.GetComponent<Canvas> ("LevelText");
        m_SkinContainer = opLogicBase.GetComponent<Transform> ("ActorContainer");
        m_AddWorkerImage = opLogicBase.GetComponent<Image> ("AddAssignerImage");
        // The click button is on the slot's own root, so the whole slot is clickable.
        m_ClickBtn = this.DisplayObject.GetComponent<GameButton>();
    }

    public override void Open(params object[] arg)
    {
        // Expects, in order: the actor id (zero or less for an empty slot), the building id, the
        // panel's sorting order and the click callback.
        long actorId = (long)arg[0];
        m_BuildId = (long)arg[1];
        int layerSort = (int)arg[2];
        m_ClickCallback = (System.Action)arg[3];
        // The panel reopens slots on every binding update. The previous open's skin therefore goes
        // back to the pool first, so it is never leaked or left showing a replaced actor.
        if (m_ActorSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ActorSkin);
            m_ActorSkin = null;
        }
        if (actorId > 0)
        {
            var actor = Singleton<MapManager>.Instance.GetUnit<IActor>(actorId);
            if (m_ActorSkin == null)
            {
                m_ActorSkin = Singleton<PoolManager>.Instance.Impl<ResidentActorSkin>();
            }
            // The actor is looked up on the map by id, and its skin data must be a ResidentSkinVo.
            m_ActorSkin.Init((ResidentSkinVo)actor.GetSkinVo(), PrefabSubFolderName.ActorSkinRoots, m_SkinContainer);
            m_ActorSkin.Scale = 35;
            // Layer 5 is Unity's built-in UI layer.
            m_ActorSkin.Layer = 5;
            m_ActorSkin.SortLayerName = "UI";
            // The skin sits one above the panel's order and the level text two above, so the text
            // draws over the skin. Example: layerSort 100 gives the skin 101 and the text 102.
            m_ActorSkin.SortingOrder = layerSort + 1;
            m_ActorSkin.Visible = true;
            m_LevelText.gameObject.SetActive(true);
            m_NameText.text = actor.Name;
            m_LevelText.text = "Lv." + actor.Level;
            m_LevelTextCanvas.sortingLayerName = "UI";
            m_LevelTextCanvas.sortingOrder = layerSort + 2;
            m_AddWorkerImage.gameObject.SetActive(false);
        }
        else
        {
            // An empty slot shows the unassigned label and the add image, and it has no skin
            // because the old one was already recovered above.
            m_NameText.text = LaMgr.GetLa("Behaviour_Unassigned");
            m_LevelText.gameObject.SetActive(false);
            m_AddWorkerImage.gameObject.SetActive(true);
        }
        base.Open(arg);
    }

    /// <summary>
    /// The panel calls this when its LayerSort changes. It keeps the same +1 and +2 offsets that
    /// Open uses.
    /// </summary>
    public void SortUpdateHandler(int sortingOrder)
    {
        if (m_ActorSkin != null)
        {
            m_ActorSkin.SortLayerName = "UI";
            m_ActorSkin.SortingOrder = sortingOrder + 1;
        }

        if (m_LevelTextCanvas != null)
        {
            m_LevelTextCanvas.sortingLayerName = "UI";
            m_LevelTextCanvas.sortingOrder = sortingOrder + 2;
        }
    }
    #endregion

    #region 逻辑交互方法
    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(m_ClickBtn.gameObject).onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        // The click is unbound before the base teardown runs.
        UIEventListener.Get(m_ClickBtn.gameObject).onClick = null;
        base.RemoveEvent();
    }
    #endregion

    #region 界面交互方法

    private void ClickHandler(PointerEventData data)
    {
        m_ClickCallback?.Invoke();
    }
    #endregion

    #region 对象池方法
    public override void Hide()
    {
        // Returns the skin to the pool and drops the callback, so a hidden slot holds no
        // references into the panel.
        if (m_ActorSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_ActorSkin);
            m_ActorSkin = null;
        }

        m_ClickCallback = null;
        m_BuildId = 0;
        base.Hide();
    }
    #endregion
}

/// <summary>
/// 建筑详情界面
/// </summary>
public class RallyBuildInfoPanel : Panel
{
    #region 属性变量
    // 显示的建筑
    private long m_BuildId;
    // 建造的代理类
    private BuildProxy m_Proxy;
    // 建筑显示
    private BuildSkin m_BuildSkin;
    private Transform m_BuildSkinContainer;

    // 建筑的标题
    private Text m_TitleText;
    // 建筑的描述
    private Text m_BuildDescText;

    // 干员面板
    private List<RallyActorSubPanel> m_WorkerList = new List<RallyActorSubPanel>();

    private GameObject m_CloseBtn;

    private GameObject m_CloseBg;
    #endregion

    #region 系统方法
    public override void Init(System.Type uiType)
    {
        base.Init(uiType);

        m_TitleText = opLogicBase.GetComponent<Text>("TitleText");
        m_BuildSkinContainer = opLogicBase.GetGameObject("BuildSpriteContainer").transform;
        m_BuildDescText = opLogicBase.GetComponent<Text>("BuildDesText");
        m_CloseBtn = opLogicBase.GetGameObject("CloseBtn");
        m_CloseBg = opLogicBase.GetGameObject("BackgroundArea");
        // There are four fixed slots, Assigner0 to Assigner3. The selection panel is given the
        // same limit of 4.
        for (int i = 0; i < 4; i++)
        {
            var go = opLogicBase.GetGameObject("Assigner" + i);
            RallyActorSubPanel item = new RallyActorSubPanel();
            item.SetDisplayObject(go);
            m_WorkerList.Add(item);
        }
    }

    public override void Open(object[] args = null)
    {
        // args[0] must be the building id boxed as a long. The proxy is fetched from the build
        // model by that id.
        m_BuildId = (long)args[0];
        m_Proxy = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        base.Open(args);
        Refresh();
        // Asks the guide model to update on the next frame, once this panel's contents have been
        // filled.
        Model<GuideModel, GuideModelEventType>.Instance.UpdateAtNextFrame();
    }

    private void Refresh()
    {
        // The building skin is created once per opening. Close recovers it and nulls the field, so
        // a reopened panel builds a fresh skin for its current building.
        if (m_BuildSkin == null)
        {
            m_BuildSkin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
            var vo = new SkinVo()
            {
                PrefabName = m_Proxy.Lo.PrefabName,
            };
            m_BuildSkin.Init(vo, PrefabSubFolderName.Builds, m_BuildSkinContainer);
            m_BuildSkin.Scale = 130;
            m_BuildSkin.Layer = 5;
            m_BuildSkin.SortLayerName = "UI";
            m_BuildSkin.SortingOrder = LayerSort + 1;
            m_BuildSkin.Visible = true;
        }
        m_TitleText.text = m_Proxy.Lo.Name;
        m_BuildDescText.text = m_Proxy.Lo.Desc;
        // Fills the four slots from the proxy's current bound workers.
        BindWorkerUpdateHandler();
    }

    protected override void SortUpdateHandler()
    {
        base.SortUpdateHandler();
        if (m_BuildSkin != null)
        {
            m_BuildSkin.SortLayerName = "UI";
            m_BuildSkin.SortingOrder = LayerSort + 1;
        }
        if (m_WorkerList.Count > 0)
        {
            for (int i = 0, count = m_WorkerList.Count; i < count; i++)
            {
                // Each slot adds its own +1 and +2 offsets to the panel's LayerSort.
                m_WorkerList[i].SortUpdateHandler(LayerSort);
            }
        }
    }

    /// <summary>
    /// 添加玩家操作事件
    /// </summary>
    protected override void AddEvent()
    {
        // Removal events fire for any building, so the handler checks whether this panel's
        // building is the one gone.
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        m_Proxy.AddEventListener(BuildUpdateType.BindWorkerUpdate, BindWorkerUpdateHandler);
        // The close button and the background area both close the panel.
        UIEventListener.Get(m_CloseBtn, "Close_Page").onClick = CloseHandler;
        UIEventListener.Get(m_CloseBg, "Close_Page").onClick = CloseHandler;
    }

    /// <summary>
    /// 移除玩家操作事件
    /// </summary>
    protected override void RemoveEvent()
    {
        base.RemoveEvent();
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.RemoveBuild, BuildRemoveHandler);
        m_Proxy.RemoveEventListener(BuildUpdateType.BindWorkerUpdate, BindWorkerUpdateHandler);
        UIEventListener.Get(m_CloseBtn).onClick = null;
        UIEventListener.Get(m_CloseBg).onClick = null;
    }
    #endregion

    #region 逻辑交互方法

    /// <summary>
    /// 建筑移除处理
    /// </summary>
    /// <param name="target"></param>
    /// <param name="args"></param>
    private void BuildRemoveHandler(IEventListener<BuildModelEventType> target = null, object args = null)
    {
        // Closes only when this panel's building no longer exists in the model.
        if (!Model<BuildModel, BuildModelEventType>.Instance.HasBuild(m_BuildId))
        {
            Singleton<UIManager>.Instance.Close(this.GetType(), false);
        }
    }
    
    /// <summary>
    /// 绑定的角色更新处理
    /// </summary>
    /// <param name="target"></param>
    /// <param name="args"></param>
    private void BindWorkerUpdateHandler(IEventListener<BuildUpdateType> target = null, object args = null)
    {
        // 刷新绑定素体显示
        List<long> bindWorkers = m_Proxy.BindWorkers;
        for (int i = 0, count = m_WorkerList.Count; i < count; i++)
        {
            var workPanel = m_WorkerList[i];
            // Slot i shows the i-th bound worker, or an empty slot when there are fewer. Example:
            // with two bound workers, slots 0 and 1 show actors and slots 2 and 3 show
            // "unassigned".
            long id = bindWorkers.Count > i ? bindWorkers[i] : 0;
            // Every slot gets the same callback, so clicking any slot opens the selection for the
            // whole building.
            workPanel.Open(id, m_Proxy.Id,  LayerSort, new System.Action(SelectActorClickHandler));
        }
    }

    /// <summary>
    /// 选择角色
    /// </summary>
    private void SelectActorClickHandler()
    {
        WorkerSelectArgs args = new WorkerSelectArgs();
        args.BuildId = m_Proxy.Id;
        args.Limit = 4;
        args.Callback = SelectCallback;
        // The current bound workers are preselected, and the limit of 4 matches the slot count.
        args.SelectedList.AddRange(m_Proxy.BindWorkers);
        Singleton<UIManager>.Instance.Open(typeof(WorkerSelectPanel), LayerType.PopPanel, args);
        // This panel closes right after the selection panel opens. SelectCallback therefore runs
        // with m_Proxy already nulled by Close and has to look the building up again by m_BuildId.
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }

    /// <summary>
    /// 获得符合条件的居民
    /// </summary>
    private List<long> GetValidRiskerList()
    {
        // Collects resident ids that fit this building. A Home building takes residents whose Home
        // is zero or less, and any other building takes residents whose Home is positive.
        List<long> result = new List<long>();
        // 只获取没有工作的居民
        List<long> list = Model<RiskerModel, RiskerModelEvent>.Instance.GetResidentList();
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var vo = Model<RiskerModel, RiskerModelEvent>.Instance.GetRiskerVo(list[i]);
                if (m_Proxy.Lo.Type == BuildType.Home)
                {
                    // 家只获取无家的成员
                    if (vo.Home <= 0)
                    {
                        result.Add(vo.Id);
                    }
                }
                else
                {
                    // 不是家，只获取有家的成员
                    if (vo.Home > 0)
                    {
                        result.Add(vo.Id);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// 人员选择列表回调
    /// </summary>
    /// <param name="selectActors"></param>
    private void SelectCallback(List<long> selectActors)
    {
        // The building is re-fetched by id, because m_Proxy was cleared when this panel closed.
        var build = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_BuildId);
        // A null selection relieves every bound worker and reports all of their names in one
        // message.
        if (selectActors == null)
        {
            // 没有选择任何人
            List<string> relieveNames = null;
            // Walks backward, so the indexes stay valid if relieving removes entries from
            // BindWorkers.
            for (int i = build.Vo.BindWorkers.Count - 1; i >= 0; i--)
            {
                if (relieveNames == null)
                {
                    relieveNames = new List<string>();
                }
                var actor = Singleton<MapManager>.Instance.GetUnit(build.Vo.BindWorkers[i]);
                relieveNames.Add(actor.Name);
                Model<BuildModel, BuildModelEventType>.Instance.RelieveRallyWork(build.Vo.BindWorkers[i]);
            }
            if (relieveNames != null)
            {
                string relieveDesc = LaMgr.GetLa("Worker_Pop_StopWork");
                string names = string.Join(",", relieveNames);
                // Fills the %name% and %build% placeholders with the comma-joined names (for
                // example "A,B") and the building's name.
                relieveDesc = StringUtils.ReplaceStr(relieveDesc, "%name%", names);
                relieveDesc = StringUtils.ReplaceStr(relieveDesc, "%build%", build.Lo.Name);
                Singleton<PopMgr>.Instance.Show(relieveDesc);
            }
        }
        else
        {
            // 先移除不存在的角色
            for (int i = build.Vo.BindWorkers.Count - 1; i >= 0; i--)
            {
                if (!selectActors.Contains(build.Vo.BindWorkers[i]))
                {
                    Model<BuildModel, BuildModelEventType>.Instance.RelieveRallyWork(build.Vo.BindWorkers[i]);
                }
            }
            List<string> addNames = null;
            // 再添加对应的角色
            for (int i = 0, count = selectActors.Count; i < count; i++)
            {
                // Only actors not already bound are assigned and named in the message.
                if (!build.BindWorkers.Contains(selectActors[i]))
                {
                    if (addNames == null)
                    {
                        addNames = new List<string>();
                    }
                    var actor = Singleton<MapManager>.Instance.GetUnit<ResidentActor>(selectActors[i]);
                    addNames.Add(actor.Name);
                    // If the actor already holds rally work, it is relieved before being assigned
                    // to this building.
                    if (actor.AssignWorks != null && actor.AssignWorks.Count > 0)
                    {
                        for (int j = 0; j < actor.AssignWorks.Count; j++)
                        {
                            if (actor.AssignWorks[j].Lo.Type == BuildType.Rally)
                            {
                                Model<BuildModel, BuildModelEventType>.Instance.RelieveRallyWork(actor.Id);
                            }
                        }
                    }
                    Model<BuildModel, BuildModelEventType>.Instance.AssignRallyWork(build.Id, selectActors[i]);
                }
            }
            // A non-null empty selection relieves every bound worker but shows no message, because
            // this branch reports only added names.
            if (addNames != null)
            {
                string addDesc = LaMgr.GetLa("Worker_Pop_StartWork");
                string names = string.Join(",", addNames);
                addDesc = StringUtils.ReplaceStr(addDesc, "%name%", names);
                addDesc = StringUtils.ReplaceStr(addDesc, "%build%", build.Lo.Name);
                Singleton<PopMgr>.Instance.Show(addDesc);
            }
        }
    }
    #endregion

    #region 界面交互方法

    /// <summary>
    /// 关闭按钮处理
    /// </summary>
    private void CloseHandler(PointerEventData data)
    {
        Singleton<UIManager>.Instance.Close(this.GetType(), false);
    }

    #endregion

    #region 对象池方法

    public override void Close(bool isDestroy)
    {
        // m_Proxy is cleared only after base.Close, so it is still set if the base close goes on
        // to RemoveEvent, which unsubscribes through it.
        base.Close(isDestroy);
        if (m_BuildSkin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_BuildSkin);
            m_BuildSkin = null;
        }
        m_Proxy = null;
    }
    #endregion

    /// <summary>
    /// 是否暂停游戏时间
    /// </summary>
    public override bool IsPauseTime
    {
        get { return true; }
    }
}
