/// <summary>
/// 性别
/// </summary>
public enum SexType
{
    Norm,
    Male,
    Female,
}
