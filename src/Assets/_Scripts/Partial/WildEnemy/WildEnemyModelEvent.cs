/// <summary>
/// Event kinds for the wild enemy model: update, add, remove and kill-wave update.
/// </summary>
public enum WildEnemyModelEvent
{
    Update,
    Add,
    Remove,
    KillWaveUpdate,
}
