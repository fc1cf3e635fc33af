/*
 * Reads the boss stat ranges and fixed combat values from the Boss_ settings once, in Init. Each
 * getter afterwards returns a fresh random value inside its range. Init must run before any
 * getter, because the ranges stay at zero until then. Every draw uses the shared seeded generator
 * in RandomUtils, so two calls to the same getter usually differ, and each call also moves the
 * sequence that other code draws from.
 */
using Common;

/// <summary>
/// BOSS属性因子（GameSettingLO Boss_*）
/// </summary>
public class BossProFactor
{
    private float m_BaseHpMin;
    private float m_BaseHpMax;
    private float m_BaseAtkMin;
    private float m_BaseAtkMax;
    private float m_BaseDefMin;
    private float m_BaseDefMax;
    private float m_HpGrowMin;
    private float m_HpGrowMax;
    private float m_AtkGrowMin;
    private float m_AtkGrowMax;
    private float m_DefGrowMin;
    private float m_DefGrowMax;

    public float MoveSpeed { get; private set; }
    public float AtkSpeed { get; private set; }
    public float AtkRange { get; private set; }
    public float ViewRange { get; private set; }

    public void Init()
    {
        m_BaseHpMin = GetValue("Boss_BaseHpMin");
        m_BaseHpMax = GetValue("Boss_BaseHpMax");
        m_BaseAtkMin = GetValue("Boss_BaseAtkMin");
        m_BaseAtkMax = GetValue("Boss_BaseAtkMax");
        m_BaseDefMin = GetValue("Boss_BaseDefMin");
        m_BaseDefMax = GetValue("Boss_BaseDefMax");

        m_HpGrowMin = GetValue("Boss_HpGrowMin");
        m_HpGrowMax = GetValue("Boss_HpGrowMax");
        m_AtkGrowMin = GetValue("Boss_AtkGrowMin");
        m_AtkGrowMax = GetValue("Boss_AtkGrowMax");
        m_DefGrowMin = GetValue("Boss_DefGrowMin");
        m_DefGrowMax = GetValue("Boss_DefGrowMax");

        MoveSpeed = GetValue("Boss_MoveSpeed");
        AtkSpeed = GetValue("Boss_AtkSpeed");
        AtkRange = GetValue("Boss_AttackRange");
        ViewRange = GetValue("Boss_ViewRange");
    }

    private float GetValue(string key)
    {
        // There is no null check, so every Boss_ key read in Init must exist and hold a number.
        // Parsing with the invariant culture reads "1.5" the same under any locale.
        return float.Parse(GameSettingLO.Get(key).Content, System.Globalization.CultureInfo.InvariantCulture);
    }

    // 基础值
    public float GetBaseHp() { return RandomUtils.GetRandom(m_BaseHpMin, m_BaseHpMax); }
    /// <summary>
    /// Each call draws again. For example, with a min of 100 and a max of 150, a draw of 0.4 gives
    /// 120.
    /// </summary>
    public float GetBaseAtk() { return RandomUtils.GetRandom(m_BaseAtkMin, m_BaseAtkMax); }
    public float GetBaseDef() { return RandomUtils.GetRandom(m_BaseDefMin, m_BaseDefMax); }

    // 成长系数
    public float GetHpGrow() { return RandomUtils.GetRandom(m_HpGrowMin, m_HpGrowMax); }
    public float GetAtkGrow() { return RandomUtils.GetRandom(m_AtkGrowMin, m_AtkGrowMax); }
    public float GetDefGrow() { return RandomUtils.GetRandom(m_DefGrowMin, m_DefGrowMax); }
}
