/// <summary>
/// Events a player-buff model raises: buff lifecycle, timer ticks and speed effects.
/// </summary>
public enum PlayerBuffModelEventType
{
    Add,
    Remove,
    TimeUpdate,
    Finished,
    ResidentSpeedAffect,
    VisitorSpeedAffect,
}
