/// <summary>
/// 触控处理器（InputManager按模式切换）
/// </summary>
public interface IInputHandler
{
    void StartHandler();
    void ExitHandler();
    void OnUpdate(float deltaTime);
    void OnMouseLeftDown();
    /// <summary>
    /// This is the only hook with a result; BaseInputHandler answers false by default.
    /// </summary>
    bool OnMouseLeftKeepDown();
    void OnMouseLeftUp();
    void OnMouseLeftUpAnyWhere();
    void OnMouseRightDown();
    void OnMouseRightKeepDown();
    void OnMouseRightUp();
    void OnMouseRightUpAnyWhere();
}
