/// <summary>
/// Time part categories, with Update as the only member.
/// </summary>
public enum TimePartType
{
    Update,
}
