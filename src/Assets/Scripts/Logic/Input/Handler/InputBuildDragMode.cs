/// <summary>
/// 拖动时移动的对象：摄像机或跟随鼠标的建筑
/// </summary>
public enum InputBuildDragMode
{
    Camera,
    Mouse,
}
