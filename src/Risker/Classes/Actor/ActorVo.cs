/*
 * Per-actor data record holding identity, progression, position, idle and entry-build state, death
 * flag and nested stat, skin, equipment, package, nature and buff data. BaseProVo, ProVo and the
 * three collections start non-null, while GrowProVo, SkinVo and Equips stay null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 角色数据
/// </summary>
public class ActorVo : BaseVo
{
    public long Id;
    public string Name;
    public UnitType Type;
    public ForceType ForceType;
    public int Level;
    public int Exp;
    public int Gold;
    public Vector3 Position;
    public IdeaStateType IdeaType;
    public float IdleTime;
    public long EntryBuildId;
    public int BattleIndex;
    public bool IsDead;
    public UnitProVo BaseProVo = new UnitProVo();
    public UnitProVo ProVo = new UnitProVo();
    public UnitProVo GrowProVo;
    public SkinVo SkinVo;
    public ItemVo[] Equips;
    public Dictionary<int, ItemVo> Packages = new Dictionary<int, ItemVo>();
    public List<int> Natures = new List<int>();
    public List<BuffVo> Buffs = new List<BuffVo>();
}
