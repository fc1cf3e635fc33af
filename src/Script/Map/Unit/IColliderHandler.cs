/// <summary>
/// 范围检测碰撞器
/// </summary>
public interface IColliderHandler
{
    bool Enabled { get; set; }
    void Destroy();
}
