/*
 * Loads fixed building stats for one key prefix from the settings in Init and returns them
 * unchanged, with no randomness. A setting that is absent reads as 0, so a building that does not
 * attack can leave out its attack keys.
 */
using Common;

/// <summary>
/// 建筑属性因子（GameSettingLO {key}_*，key 为 Build/Wall/ArrowTower/GunTower/CannonTower）
/// 建筑属性按等级固定，不随机
/// </summary>
public class BuildProFactor
{
    private float m_BaseHp;
    private float m_BaseAtk;
    private float m_BaseDef;
    private float m_HpGrow;
    private float m_AtkGrow;
    private float m_DefGrow;

    public float AtkRange { get; private set; }
    public float AtkSpeed { get; private set; }
    public float Sputter { get; private set; }  // 溅射范围

    /// <summary>
    /// The prefix is joined with each suffix, so "Wall" reads "Wall_BaseHp" and so on. Call this
    /// once per building type before using the getters.
    /// </summary>
    public void Init(string key)
    {
        m_BaseHp = GetValue(key + "_BaseHp");
        m_BaseAtk = GetValue(key + "_BaseAtk");
        m_BaseDef = GetValue(key + "_BaseDef");
        m_HpGrow = GetValue(key + "_HpGrow");
        m_AtkGrow = GetValue(key + "_AtkGrow");
        m_DefGrow = GetValue(key + "_DefGrow");
        AtkRange = GetValue(key + "_AtkRange");
        AtkSpeed = GetValue(key + "_AtkSpeed");
        Sputter = GetValue(key + "_Sputter");
    }

    // 不攻击的建筑可以不配攻击相关的项
    private float GetValue(string key)
    {
        GameSettingLO lo = GameSettingLO.Get(key);
        return lo != null ? float.Parse(lo.Content, System.Globalization.CultureInfo.InvariantCulture) : 0f;
    }

    public float GetBaseHp() { return m_BaseHp; }
    public float GetBaseAtk() { return m_BaseAtk; }
    public float GetBaseDef() { return m_BaseDef; }
    public float GetHpGrow() { return m_HpGrow; }
    public float GetAtkGrow() { return m_AtkGrow; }
    public float GetDefGrow() { return m_DefGrow; }
}
