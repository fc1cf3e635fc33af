/// <summary>
/// Visitor model event kinds covering exploration, friendship, visitor groups and visit completion.
/// </summary>
public enum VisitorModelEventType
{
    ExploreStart,
    ExploreComplete,
    FriendShipUpdate,
    AddVisitorGroup,
    RemoveVisitorGroup,
    VisitComplete,
}
