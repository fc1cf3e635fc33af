/// <summary>
/// Declares no members, so only the unnamed value zero exists.
/// </summary>
public enum NetRecordModelEventType
{
}
