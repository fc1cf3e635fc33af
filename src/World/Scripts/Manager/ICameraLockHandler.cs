/// <summary>
/// 摄像机锁定判断
/// </summary>
public interface ICameraLockHandler
{
    /// <summary>
    /// Camera movement, scene clicks and UI clicks each have their own lock.
    /// </summary>
    bool IsLockCamera { get; }
    bool IsLockSceneClick { get; }
    bool IsLockUiClick { get; }
}
