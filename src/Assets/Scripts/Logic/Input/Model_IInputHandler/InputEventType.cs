/// <summary>
/// Names the one input event kind, Update.
/// </summary>
public enum InputEventType
{
    Update,
}
