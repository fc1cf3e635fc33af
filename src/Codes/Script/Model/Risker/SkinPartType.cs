/// <summary>
/// 换装部件类型
/// </summary>
public enum SkinPartType
{
    Coat,
    /// <summary>
    /// Unlike SkinType, the coat is split into body and both arms here.
    /// </summary>
    LArmCoat,
    RArmCoat,
    HairBack,
    HairFront,
    Headwear,
    Brow,
    Eyes,
    Mouth,
    LWeapon,
    RWeapon,
}
