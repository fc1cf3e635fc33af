/// <summary>
/// Event kinds on the BuildModel event channel, one value per kind of change.
/// </summary>
public enum BuildModelEventType
{
    AddBuild,
    RemoveBuild,
    AmountUpdate,
    AssignUpdate,
    CapacityUpdate,
    Dismantle,
    BuildUnlockUpdate,
    ProduceUnlockUpdate,
    PreviewCostUpdate,
}
