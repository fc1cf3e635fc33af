/*
 * Builds localized equipment text: slot names, multi-line tooltips and "label:value" lines for
 * stat bonuses. An instance tooltip stacks the quality-colored name, the level, one line per
 * bonus, durability and the description. Bonus labels come from ActorProUtils.GetTypeName, so a
 * stat type it does not map shows only its value.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipUtils
{
    public static string GetTypeName(ItemType type)
    {
        switch (type)
        {
            case ItemType.Weapon: return LaMgr.GetLa("Equip_Weapon");
            case ItemType.Hat: return LaMgr.GetLa("Equip_Hat");
            case ItemType.Coat: return LaMgr.GetLa("Equip_Coat");
            case ItemType.Glove: return LaMgr.GetLa("Equip_Glove");
            case ItemType.Shoe: return LaMgr.GetLa("Equip_Shoe");
            case ItemType.Necklace: return LaMgr.GetLa("Equip_Necklace");
            case ItemType.Ring: return LaMgr.GetLa("Equip_Ring");

            default: return "";
        }
    }

    /// <summary>
    /// Takes name, level, bonuses, max durability and description from the config in Lo, and
    /// current durability from the instance in Vo.
    /// </summary>
    public static string GetEquipTooltip(ItemVoData item)
    {
        if(item == null) { return null; }

        string tips = QualityUtils.OverlyQualityColor(item.Lo.Name, item.Lo.Quality) +"\n";
        tips += LaMgr.GetLa("Common_LevelDesc") + ":Lv." + item.Lo.Level + "\n";
        // This check is needed because GetEquipProDescList returns null for an empty dictionary,
        // and the loop would then fail on Count.
        if(item.Lo.Pro != null && item.Lo.Pro.Count > 0)
        {
            var conds = GetEquipProDescList(item.Lo);
            for (int i = 0; i < conds.Count; i++)
            {
                tips += conds[i] + "\n";
            }
        }
	// The line shows current/max durability plus a percentage rounded up by CeilToInt.
	int durability = Mathf.CeilToInt(item.Vo.Durability / item.Lo.Durability * 100f);
	tips += LaMgr.GetLa("Common_DurabilityDesc") + ":" + item.Vo.Durability + "/"+ item.Lo.Durability + "("+ durability +"%)\n";
	tips += item.Lo.Desc;
        return tips;
    }
    
    /// <summary>
    /// Config-only tooltip with no level or durability lines, since there is no instance to read
    /// them from.
    /// </summary>
    public static string GetEquipTooltip(Items.ItemConfigLO item)
    {
        if(item == null) { return null; }

        string tips = QualityUtils.OverlyQualityColor(item.Name, item.Quality) + "\n";
        if(item.Pro != null && item.Pro.Count > 0)
        {
            var conds = GetEquipProDescList(item);
            for (int i = 0; i < conds.Count; i++)
            {
                tips += conds[i] + "\n";
            }
        }
        tips += item.Desc;
        return tips;
    }


    public static List<string> GetEquipProDescList(Items.ItemConfigLO item)
    {
        if(item == null || item.Pro == null || item.Pro.Count <= 0) { return null; }

        return GetEquipProDescList(item.Pro);
    }

    /// <summary>
    /// Adds one line per entry in dictionary enumeration order, each as the stat label, a colon and
    /// the integer bonus. Null or empty input returns null rather than an empty list.
    /// </summary>
    public static List<string> GetEquipProDescList(Dictionary<ActorProType,int> dic)
    {
        if(dic == null || dic.Count <= 0) { return null; }

        List<string> conds = new List<string>();
        foreach (var kv in dic)
        {
            string tn = ActorProUtils.GetTypeName(kv.Key);
            int v = kv.Value;

            conds.Add(tn + ":" + v);
        }
        return conds;
    }
}
