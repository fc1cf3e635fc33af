/// <summary>
/// 性格对想法的修正方式
/// </summary>
public enum NatureFixType
{
    // 修正已有的想法
    FixIdea,
    // 添加想法
    AddIdea,
    // 修正属性
    FixPro,
    // 修正奖励
    FixReward,
}
