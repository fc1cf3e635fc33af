/*
 * Fills every public field of this class by reflection from the setting named "Risker_" plus the
 * field name, so any public field added here is expected in the settings. Int fields get the
 * parsed float rounded to the nearest whole number, and float fields take the value as it is. A
 * missing setting logs a warning and leaves that field unchanged, which is zero unless it was set
 * earlier.
 */
using UnityEngine;

/// <summary>
/// 族人属性计算系数（GameSettingLO的"Risker_"配置）
/// </summary>
public class ActorProFactor
{
    public int NatureCount;
    public int BaseHappiness;
    public float MoveSpeed, ViewRange, AtkRange, AtkSpeed;
    public int BattleAbilityMin, BattleAbilityMax, WorkAbilityMin, WorkAbilityMax;
    public int ExploreAbilityMin, ExploreAbilityMax, ResearchAbilityMin, ResearchAbilityMax;

    public float BaseHp, BaseHpFatcor, BaseHpGrowFatcor, HpGrowFatcor, HpFixFatcor;
    public float BaseAtk, BaseAtkFatcor, BaseAtkGrowFatcor, AtkGrowFatcor, AtkFixFatcor;
    public float BaseDef, BaseDefFatcor, BaseDefGrowFatcor, DefGrowFatcor, DefFixFatcor;
    public float ExploreSpeedBase, ExploreSpeedFatcor, ExploreSpeedBaseGrowFatcor, ExploreSpeedGrowFatcor, ExploreSpeedFixFatcor;
    public float WorkSpeedBase, WorkSpeedFatcor, WorkSpeedBaseGrowFatcor, WorkSpeedGrowFatcor, WorkSpeedFixFatcor;
    public float ResearchSpeedBase, ResearchSpeedFatcor, ResearchSpeedBaseGrowFatcor, ResearchSpeedGrowFatcor, ResearchSpeedFixFatcor;

    public void Init()
    {
        // 每个字段读取同名配置 "Risker_字段名"
        var fields = typeof(ActorProFactor).GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            var lo = Common.GameSettingLO.Get("Risker_" + fields[i].Name);
            if (lo == null)
            {
                Singleton<LogMgr>.Instance.LogWarning("缺少配置:", "Risker_" + fields[i].Name);
                continue;
            }
            // The invariant culture keeps the decimal point the same on every locale.
            float value = float.Parse(lo.Content, System.Globalization.CultureInfo.InvariantCulture);
            // Mathf.RoundToInt rounds halves to even, so 2.6 stores 3 and 2.5 stores 2.
            if (fields[i].FieldType == typeof(int))
                fields[i].SetValue(this, Mathf.RoundToInt(value));
            else
                fields[i].SetValue(this, value);
        }
    }
}
