/// <summary>
/// 物品子类型（武器种类）
/// </summary>
public enum ItemMinorType
{
    Null,
    MeleeWeapon,
    GunWeapon,
    BombWeapon,
}
