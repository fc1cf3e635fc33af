/*
 * Displays one entry in the build preview list: the building's name, a pooled preview skin of its
 * prefab, a gray effect and lock text when it is locked, and a built-over-limit counter when
 * limits apply. Open stores the config and sort settings, Refresh draws from them, and Hide
 * returns the skin to the pool. A click on a locked building asks to unlock it. A click on an
 * unlocked building starts the road, dismantle, move or repair mode, or else begins a placement
 * preview unless the build limit is reached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildPreviewItemSubPanel : SubPanel
{
    /// <summary>
    /// Config of the building shown; set in Open and read by Refresh, ClickHandler and the Lo
    /// property.
    /// </summary>
    private Map.BuildConfigLO m_Lo;
    private string m_SortLayerName;
    private int m_SortingOrder;

    private Text m_NameText;
    private Text m_LimitText;
    public ImageGrayFx m_GrayFx;
    private Transform m_BuildSkinContainer;
    private BuildSkin m_Skin;

    protected override void Init()
    {
        base.Init();
        m_GrayFx = m_DisplayObject.GetComponent<ImageGrayFx>();
        m_NameText = opLogicBase.GetComponent<Text>("BuildNameText");
        m_LimitText = opLogicBase.GetComponent<Text>("BuildLimitText");
        m_BuildSkinContainer = opLogicBase.GetGameObject("BuildSkinContainer").transform;
    }

    public override void Open(params object[] arg)
    {
        // Expects args as [building config, sorting layer name, sorting order]; BuildPreviewPanel
        // passes the config, "UI" and LayerSort + 1. The fields are assigned before base.Open so
        // they are already set for whatever base.Open runs.
        m_Lo = (Map.BuildConfigLO)arg[0];
        m_SortLayerName = (string)arg[1];
        m_SortingOrder = (int)arg[2];

        base.Open(arg);
    }

    public override void Refresh()
    {
        // Resetting the name first keeps the lock text appended further down from piling up across
        // repeated refreshes.
        m_NameText.text = m_Lo.Name;

        // A skin from an earlier refresh goes back to the pool and a fresh one is taken, so one
        // item does not hold two skins.
        if (m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }

        if (m_Skin == null)
        {
            m_Skin = Singleton<PoolManager>.Instance.Impl<BuildSkin>();
        }

        SkinVo vo = new SkinVo()
        {
            PrefabName = m_Lo.PrefabName
        };
        m_Skin.Init(vo, PrefabSubFolderName.Builds, m_BuildSkinContainer);
        m_Skin.Layer = 5;
        m_Skin.SortLayerName = m_SortLayerName;
        m_Skin.SortingOrder = m_SortingOrder;
        m_Skin.Direction = DirectionType.RightDown;
        m_Skin.Scale = 160;
        m_Skin.IsUnderMask = true;

        // Unlocked: full color, and the counter shows built amount over limit, e.g. "2/5", but
        // only when the game mode enables build limits and the limit is above zero.
        if (Model<BuildModel, BuildModelEventType>.Instance.IsUnlockBuild(m_Lo.id))
        {
            m_Skin.IsGray = false;
            m_GrayFx.enabled = false;

            int limit = Model<BuildModel, BuildModelEventType>.Instance.GetBuildAmountLimit(m_Lo.id);
            if (Model<UserModel, UserModelEventType>.Instance.GameModeLo.BuildLimit && limit > 0)
            {
                m_LimitText.gameObject.SetActive(true);
                m_LimitText.text = Model<BuildModel, BuildModelEventType>.Instance.GetBuildAmount(m_Lo.id) + "/" + limit;
            }
            else
            {
                m_LimitText.gameObject.SetActive(false);
            }
        }
        else
        {
            // Locked: the skin and panel image are grayed, the localized lock description is
            // appended to the name in color #FF3300, and the counter is hidden.
            m_Skin.IsGray = true;
            m_GrayFx.enabled = true;
            m_NameText.text += ColorUtils.SetTextColor(LaMgr.GetLa("BuildPreviewPanel_LockDesc"), "#FF3300");

            m_LimitText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The stored values feed the next Refresh, and the live skin, if any, is updated at once so it
    /// follows the panel's sort order.
    /// </summary>
    public void UpdateSortHandler(string sortLayerName, int sortingOrder)
    {
        m_SortLayerName = sortLayerName;
        m_SortingOrder = sortingOrder;

        if (m_Skin != null)
        {
            m_Skin.SortLayerName = m_SortLayerName;
            m_Skin.SortingOrder = m_SortingOrder;
        }
    }

    protected override void AddEvent()
    {
        base.AddEvent();
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = ClickHandler;
    }

    protected override void RemoveEvent()
    {
        UIEventListener.Get(DisplayObject, "Click_MapDown").onClick = null;
        base.RemoveEvent();
    }

    private void ClickHandler(PointerEventData data)
    {
        // A locked building prompts a yes/no alert with its name and simplified research cost
        // filled in; confirming passes the build id to SureUnlockBuildHandler.
        if (!Model<BuildModel, BuildModelEventType>.Instance.IsUnlockBuild(m_Lo.id))
        {
            string la = LaMgr.GetLa("BuildModel_Alert_UnlockBuild");
            la = StringUtils.ReplaceStr(la, "%name%", m_Lo.Name);
            la = StringUtils.ReplaceStr(la, "%value%", StringUtils.GetSimpleValue(m_Lo.ResearchCost));

            AlertPanel.Alert(AlertPanelType.YesOrNo, la).AddSureHandler(SureUnlockBuildHandler, m_Lo.id);
        }
        else
        {
            switch (m_Lo.Type)
            {
                case BuildType.Road:
                    Singleton<BuildRoadManager>.Instance.StartBuildRoad();
                    break;
                case BuildType.Dismantle:
                    Singleton<DismantleManager>.Instance.StartDismantle();
                    break;
                case BuildType.Move:
                    Singleton<BuildMoveManager>.Instance.StartMoveHandler();
                    break;
                case BuildType.Repair:
                    Singleton<RepairManager>.Instance.StartRepair();
                    break;
                default:
                    // Ordinary buildings are blocked when limits are on, the limit is above zero
                    // and the built amount has reached it, e.g. limit 5 with 5 built shows the
                    // limit pop-up; otherwise placement preview starts for this id.
                    int limit = Model<BuildModel, BuildModelEventType>.Instance.GetBuildAmountLimit(m_Lo.id);
                    if (Model<UserModel, UserModelEventType>.Instance.GameModeLo.BuildLimit && limit > 0 && limit <= Model<BuildModel, BuildModelEventType>.Instance.GetBuildAmount(m_Lo.id))
                    {
                        Singleton<PopMgr>.Instance.Show(LaMgr.GetLa("BuildModel_Pop_AmountLimit"));
                    }
                    else
                    {
                        Singleton<BuildPreviewManager>.Instance.PreviewBuild(m_Lo.id);
                    }
                    break;
            }
        }
    }

    private void SureUnlockBuildHandler(object[] args)
    {
        int buildId = (int)args[0];
        Model<BuildModel, BuildModelEventType>.Instance.UnlockBuild(buildId);
    }

    public Map.BuildConfigLO Lo
    {
        get
        {
            return m_Lo;
        }
    }

    public override void Hide()
    {
        // Returning the skin here means a reopened item gets a new one from Refresh.
        if (m_Skin != null)
        {
            Singleton<PoolManager>.Instance.Recover(m_Skin);
            m_Skin = null;
        }
        base.Hide();
    }
}
