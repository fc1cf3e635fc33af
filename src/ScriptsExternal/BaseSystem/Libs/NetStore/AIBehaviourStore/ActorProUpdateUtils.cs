/// <summary>
/// Integer bounds for the actor's energy, health, satiation, recreation and happiness values, each
/// running from 0 to 100.
/// </summary>
public class ActorProLimitType {
    /// 最小精力
    public const int EnergyMinValue = 0;
    
    /// 最大精力
    public const int EnergyMaxValue = 100;
    
    /// 最小健康
    public const int HealthMinValue = 0;
    
    /// 最大健康
    public const int HealthMaxValue = 100;
    
    /// 最小饱腹
    public const int SatiationMinValue = 0;
    
    /// 最大饱腹
    public const int SatiationMaxValue = 100;
    
    /// 最小休闲
    public const int RecreationMinValue = 0;
    
    /// 最大休闲
    public const int RecreationMaxValue = 100;
    
    /// 最小快乐
    public const int HappinessMinValue = 0;
    
    /// 最大快乐
    public const int HappinessMaxValue = 100;
}
