/*
 * A ScriptableObject asset describing one tile rule type: a default sprite, an ordered list of
 * neighbour rules, the extra stamina cost of the tile, and a parent part position. GetTile walks
 * the rules in list order against the map. It returns the sprite of the first rule whose neighbour
 * conditions all hold, or the default sprite when none does. Within a TileRule, each Directions
 * entry pairs with the CareTypes entry at the same index.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(fileName = "New Tile Data", menuName = "IsoMap/MapTileData")]
[Serializable]
public class MapTileData : ScriptableObject
{
    [SerializeField]
    private Sprite m_DefaultSprite;

    [SerializeField]
    private List<TileRule> m_Rules;


    [SerializeField]
    private TileRuleType m_RuleType;

    public TileRuleType RuleType
    {
        get
        {
            return m_RuleType;
        }
        set
        {
            m_RuleType = value;
        }
    }


    [SerializeField]
    private float m_ExtraCost;

    /// <summary>
    /// 额外消耗的耐力
    /// </summary>
    public float ExtraCost
    {
        get
        {
            return m_ExtraCost;
        }
        set
        {
            m_ExtraCost = value;
        }
    }


    [SerializeField]
    private Vector2Int m_ParentPath;

    public Vector2Int ParentPart
    {
        get
        {
            return m_ParentPath;
        }
        set
        {
            m_ParentPath = value;
        }
    }








    /// <summary>
    /// Stores the given list object itself, so later changes the caller makes to it show up in this
    /// asset.
    /// </summary>
    public void UpdateRules(List<TileRule> rules)
    {
        m_Rules = rules;
    }

    public void AddRule(TileRule sprite)
    {
        m_Rules.Add(sprite);
    }

    public void RemoveRule(TileRule sprite)
    {
        m_Rules.Remove(sprite);
    }

    public List<TileRule> Rules
    {
        get
        {
            return m_Rules;
        }
        set
        {
            m_Rules = value;
        }
    }

    public Sprite DefaultSprite
    {
        get
        {
            return m_DefaultSprite;
        }
        set
        {
            m_DefaultSprite = value;
        }
    }

    public Sprite GetTile(IMap map , Vector2Int isoPosition)
    {
        // A null or empty rule list skips matching and returns the default sprite.
        if (m_Rules != null && m_Rules.Count > 0)
        {
            return GetTileRules(map , isoPosition);
        }
        else
        {
            return DefaultSprite;
        }
    }

    Sprite GetTileRules(IMap map , Vector2Int isoPosition)
    {
        if (m_Rules != null && m_Rules.Count > 0)
        {
            for (int i = 0, max = m_Rules.Count; i < max; i++)
            {
                bool match = true;
                var rule = m_Rules[i];
                // A rule with no directions keeps match true. It therefore returns its sprite at
                // once, and no rule after it is ever reached.
                if (rule.Directions != null && rule.Directions.Count > 0)
                {
                    for (int j = 0, max2 = rule.Directions.Count; j < max2; j++)
                    {
                        var direction = rule.Directions[j];
                        // CareTypes is indexed in step with Directions, so it must hold at least
                        // as many entries.
                        var careType = rule.CareTypes[j];
                        // The neighbour is found by plain grid addition. Example: tile (3,4) with
                        // direction (1,-1) checks (4,3).
                        var offset = isoPosition + direction;

                        var getTile = map.GetTile(offset.x, offset.y);

                        if (careType == TileRuleCareType.CareSame) // 需要相同
                        {
                            // CareSame fails when the neighbour is missing or has another rule
                            // type.
                            if (getTile == null || !getTile.RuleType.Equals(this.RuleType))
                            {
                                match = false;
                                break;
                            }
                        }

                        if (careType == TileRuleCareType.CareNotSame) // 需要不同
                        {
                            // For CareNotSame a missing neighbour counts as different, so only an
                            // existing neighbour of the same rule type fails it.
                            if (getTile != null)
                            {
                                if (getTile.RuleType.Equals(this.RuleType))
                                {
                                    match = false;
                                    break;
                                }
                            }
                        }

                        if (careType == TileRuleCareType.HasBuild) // 需要被建造
                        {
                            // HasBuild needs an existing neighbour whose node state is
                            // HasBeenBuilt or HasSundries.
                            if (getTile == null ||
                                (!getTile.Node.Type.Equals(AStarNodeState.HasBeenBuilt)
                                    && !getTile.Node.Type.Equals(AStarNodeState.HasSundries))
                                )
                            {
                                match = false;
                                break;
                            }
                        }

                        if (careType == TileRuleCareType.IsBlock) // 需要边缘
                        {
                            // IsBlock checks the neighbour's part IsEdge flag, not the tile's own
                            // IsEdge.
                            if (getTile == null || !getTile.PartVo.IsEdge)
                            {
                                match = false;
                                break;
                            }
                        }
                    }
                }

                // The first matching rule wins, so list order sets priority.
                if (match)
                {
                    return rule.Sprite;
                }
            }
        }

        // Reached when every rule fails at least one condition.
        return DefaultSprite;
    }


}

[Serializable]
public class TileRule
{
    /// <summary>
    /// Offsets from the tile being drawn, in iso grid units.
    /// </summary>
    public List<Vector2Int> Directions;

    /// <summary>
    /// Directions 对应的数据类型
    /// </summary>
    public List<TileRuleCareType> CareTypes;

    public Sprite Sprite;
}
