/// <summary>
/// Events raised for push rewards; Update is the only member.
/// </summary>
public enum PushRewardModelEventType
{
    Update,
}
