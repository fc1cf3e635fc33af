/// <summary>
/// 战斗类型
/// </summary>
public enum BattleType
{
    Explore,    // 探索区块
    Cave,       // 洞穴
    ToTown,     // 前往城镇
}

/// <summary>
/// 技能效果
/// </summary>
public enum SkillEffectType
{
    Damage,
    Cure,
    OnShootKill,    // 一击必杀
}

/// <summary>
/// 子弹类型
/// </summary>
public enum BulletType
{
    Default,
    Arrow,
    Gun,
    Bomb,
    HandBomb,
    BulletBottle,
}

public enum BattleMathType
{
    Complete,   // 飘字播放完成
}
