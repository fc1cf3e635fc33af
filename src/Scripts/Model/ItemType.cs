/// <summary>
/// 物品类型；装备类的值即族人装备栏的下标，须在最前且连续
/// </summary>
public enum ItemType
{
    /// <summary>
    /// Values follow declaration order: Weapon is 0, Hat is 1, and so on.
    /// </summary>
    Weapon,
    Hat,
    Coat,
    Glove,
    Shoe,
    Necklace,
    Ring,
    Material,
    Food,
    Drug,
}
