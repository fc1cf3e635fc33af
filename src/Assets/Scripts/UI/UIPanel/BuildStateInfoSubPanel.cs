/*
 * Shows the name and cost of whatever the active build-mode tool is acting on. It listens for the
 * BuildModel preview-cost event. Each time that event fires, Refresh picks the manager that
 * matches InputManager's current input type and copies that manager's Name and Cost into the two
 * texts.
 */
using UnityEngine.UI;

/// <summary>
/// 建造/道路/拆除/移动/修理状态下显示当前对象名称和花费
/// </summary>
public class BuildStateInfoSubPanel : SubPanel
{
    private Text m_NameText;
    private Text m_CostText;

    protected override void Init()
    {
        base.Init();
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_CostText = opLogicBase.GetComponent<Text>("CostText");
    }

    protected override void AddEvent()
    {
        // The same handler is removed in RemoveEvent, so each open adds one listener and each
        // close takes it away.
        Model<BuildModel, BuildModelEventType>.Instance.AddEventListener(BuildModelEventType.PreviewCostUpdate, PreviewCostUpdateHandler);
    }

    protected override void RemoveEvent()
    {
        Model<BuildModel, BuildModelEventType>.Instance.RemoveEventListener(BuildModelEventType.PreviewCostUpdate, PreviewCostUpdateHandler);
    }

    private void PreviewCostUpdateHandler(IEventListener<BuildModelEventType> target, object args)
    {
        Refresh();
    }

    public override void Refresh()
    {
        // Any input type not matched below leaves name null and cost 0, so the name text is empty
        // and the cost text shows formatted zero.
        string name = null;
        int cost = 0;
        switch (Singleton<InputManager>.Instance.Type)
        {
            case InputType.BuildPreview:
                name = BuildPreviewManager.Instance.Name;
                cost = BuildPreviewManager.Instance.Cost;
                break;
            case InputType.RoadPreview:
                name = BuildRoadManager.Instance.Name;
                cost = BuildRoadManager.Instance.Cost;
                break;
            case InputType.WallPreview:
                name = BuildWallManager.Instance.Name;
                cost = BuildWallManager.Instance.Cost;
                break;
            case InputType.DismantlePreview:
                name = DismantleManager.Instance.Name;
                cost = DismantleManager.Instance.Cost;
                break;
            case InputType.BuildMove:
                name = BuildMoveManager.Instance.Name;
                cost = BuildMoveManager.Instance.Cost;
                break;
            case InputType.Repair:
                name = RepairManager.Instance.Name;
                cost = RepairManager.Instance.Cost;
                break;
        }
        // A null name, whether from a manager or from an unmatched type, is replaced by an empty
        // string.
        m_NameText.text = name ?? string.Empty;
        m_CostText.text = StringUtils.GetSimpleValue(cost);
    }
}
