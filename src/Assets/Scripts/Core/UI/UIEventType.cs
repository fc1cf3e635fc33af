/// <summary>
/// Names the UI events for opening, closing and an animation update.
/// </summary>
public enum UIEventType
{
    Open,
    Close,
    AnimationUpdate,
}
