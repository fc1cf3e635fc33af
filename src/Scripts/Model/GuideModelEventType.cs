/// <summary>
/// Names the guide model's single event, Update.
/// </summary>
public enum GuideModelEventType
{
    Update,
}
