/// <summary>
/// 场景阶段
/// </summary>
public interface IStage
{
    void Enter(string name, System.Action callback);
    void Exit();
}
