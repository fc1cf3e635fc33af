/// <summary>
/// 场景阶段类型（名字即场景名）
/// </summary>
public enum StageType
{
    Login,
    Game,
}
