/*
 * Resident skin data: SkinType ids for regular and equipment-overridden parts, a tint colour
 * defaulting to white, and a weapon type defaulting to melee.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 居民皮肤数据
/// </summary>
public class ResidentSkinVo : SkinVo
{
    // 通用换装
    public Dictionary<SkinType, int> Skins = new Dictionary<SkinType, int>();
    // 装备带来的互斥换装
    public Dictionary<SkinType, int> OverlySkins = new Dictionary<SkinType, int>();
    public Color SkinColor = Color.white;
    public ItemMinorType WeaponType = ItemMinorType.MeleeWeapon;
}
