/// <summary>
/// 单位属性数据
/// </summary>
public class UnitProVo : BaseVo
{
    // 生存
    public int Energy;
    public int Health;
    public int Satiation;
    public int Recreation;
    public int Happiness;
    // 速度
    public float MoveSpeed;
    public float WorkSpeed;
    public float ResearchSpeed;
    public float ShoppingSpeed;
    // 战斗
    public int Hp;
    /// <summary>
    /// When HpMax is 0 or below, HpParserRect draws an empty bar, and Hp at or above HpMax counts
    /// as full health.
    /// </summary>
    public int HpMax;
    public int Atk;
    public int Def;
    public float AtkSpeed;
    public float AtkRange;
    public float ViewRange;
    public float SputterRange;
    // 能力
    public int BaseBattleAbility;
    public int BaseWorkAbility;
    public int BaseExploreAbility;
    public int BaseResearchAbility;
    /// <summary>
    /// Each Base ability has a counterpart of the same name without the prefix; this class stores
    /// both and computes neither.
    /// </summary>
    public int BattleAbility;
    public int WorkAbility;
    public int ExploreAbility;
    public int ResearchAbility;
}
