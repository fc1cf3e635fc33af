/// <summary>
/// 触控处理器基类，子类只重写关心的操作
/// </summary>
public abstract class BaseInputHandler : IInputHandler
{
    /// <summary>
    /// Every hook here is empty, so a subclass overrides only the events it handles. The left-drag
    /// hook defaults to false.
    /// </summary>
    public virtual void StartHandler() { }
    public virtual void ExitHandler() { }
    public virtual void OnUpdate(float deltaTime) { }
    public virtual void OnMouseLeftDown() { }
    // 返回true表示已处理拖动，摄像机不跟随
    public virtual bool OnMouseLeftKeepDown() { return false; }
    public virtual void OnMouseLeftUp() { }
    public virtual void OnMouseLeftUpAnyWhere() { }
    public virtual void OnMouseRightDown() { }
    public virtual void OnMouseRightKeepDown() { }
    public virtual void OnMouseRightUp() { }
    public virtual void OnMouseRightUpAnyWhere() { }
}
