/// <summary>
/// 个性标记
/// </summary>
public enum NatureFlagType
{
    Null,
    HateMelee,
    HateGun,
    HateBomb,
}
