/// <summary>
/// 动作状态
/// </summary>
public enum ActionStateType
{
    None,
    Idle,
    Fight,
}
