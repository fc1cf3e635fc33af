/// <summary>
/// 换装类型（随机外观的维度）
/// </summary>
public enum SkinType
{
    Coat,
    HairBack,
    HairFront,
    Headwear,
    Brow,
    Eyes,
}
