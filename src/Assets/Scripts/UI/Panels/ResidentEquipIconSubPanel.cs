/*
 * Shows one resident equipment slot from an ItemVoData, or an empty placeholder when there is
 * none; the weapon subclass also shows an attack value. Open stores the data before base.Open
 * runs. Refresh switches the placeholder against the three texts, then fills in the name in its
 * quality colour, the level and the durability.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 居民装备栏：装备名（品质色）、等级、耐久，没有装备时显示空栏
/// </summary>
public class ResidentEquipIconSubPanel : SubPanel
{
    protected ItemVoData m_Data;
    private Text m_NameText;
    private Text m_LevelText;
    private Text m_DurabilityText;
    private GameObject m_EmptyGo;

    protected override void Init()
    {
        base.Init();
        m_NameText = opLogicBase.GetComponent<Text>("NameText");
        m_LevelText = opLogicBase.GetComponent<Text>("LevelText");
        m_DurabilityText = opLogicBase.GetComponent<Text>("DurabilityText");
        m_EmptyGo = opLogicBase.GetGameObject("EmptyImage");
    }

    public override void Open(params object[] arg)
    {
        // A null argument, or one that is not an ItemVoData, leaves m_Data null, and Refresh shows
        // that as an empty slot.
        m_Data = arg[0] as ItemVoData;
        base.Open(arg);
    }

    public override void Refresh()
    {
        bool hasEquip = m_Data != null;
        m_EmptyGo.SetActive(!hasEquip);
        m_NameText.gameObject.SetActive(hasEquip);
        m_LevelText.gameObject.SetActive(hasEquip);
        m_DurabilityText.gameObject.SetActive(hasEquip);
        if (!hasEquip)
        {
            return;
        }
        m_NameText.text = m_Data.Lo.Name;
        m_NameText.color = QualityUtils.GetColor(m_Data.Lo.Quality);
        m_LevelText.text = m_Data.Lo.Level.ToString();
        // Both durabilities are rounded up, so a Vo value of 12.2 against a Lo value of 50 shows
        // 13/50.
        m_DurabilityText.text = Mathf.CeilToInt(m_Data.Vo.Durability) + "/" + Mathf.CeilToInt(m_Data.Lo.Durability);
    }
}

/// <summary>
/// 居民武器栏：另显示武器的攻击力
/// </summary>
public class ResidentWeaponEquipIconSubPanel : ResidentEquipIconSubPanel
{
    private Text m_AtkText;

    protected override void Init()
    {
        base.Init();
        m_AtkText = opLogicBase.GetComponent<Text>("AtkText");
    }

    public override void Refresh()
    {
        base.Refresh();
        // Atk stays 0 when there is no item or the item has no Pro table.
        int atk = 0;
        if (m_Data != null && m_Data.Lo.Pro != null)
        {
            m_Data.Lo.Pro.TryGetValue(ActorProType.Atk, out atk);
        }
        m_AtkText.text = atk.ToString();
    }
}
