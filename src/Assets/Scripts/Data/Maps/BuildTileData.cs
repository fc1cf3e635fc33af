/*
 * Picks the sprite for a building cell on the isometric map from an ordered list of neighbour
 * rules, falling back to a default sprite. GetTile is the entry point, and GetTileRules returns
 * the sprite of the first rule whose neighbour checks all pass, reading neighbours through
 * IMap.GetProxy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Tilemaps;

[System.Serializable]
[CreateAssetMenu(fileName = "New BuildTile Data", menuName = "IsoMap/BuildTileData")]
public class BuildTileData : ScriptableObject
{
    [SerializeField]
    private Sprite m_DefaultSprite;
    /// <summary>
    /// Rules are checked in list order and the first match wins, so a more specific rule must come
    /// before a general one.
    /// </summary>
    [SerializeField]
    private List<TileRule> m_Rules;

    public List<TileRule> Rules
    {
        get { return m_Rules; }
        set { m_Rules = value; }
    }

    public Sprite DefaultSprite
    {
        get { return m_DefaultSprite; }
        set { m_DefaultSprite = value; }
    }

    public void AddRule(TileRule sprite)
    {
        m_Rules.Add(sprite);
    }

    public void RemoveRule(TileRule sprite)
    {
        m_Rules.Remove(sprite);
    }

    public Sprite GetTile(IMap map, BuildType type, Vector2Int isoPosition)
    {
        if (m_Rules != null && m_Rules.Count > 0)
        {
            return GetTileRules(map, type, isoPosition);
        }
        return DefaultSprite;
    }

    private Sprite GetTileRules(IMap map, BuildType type, Vector2Int isoPosition)
    {
        if (m_Rules != null && m_Rules.Count > 0)
        {
            for (int i = m_Rules.Count, t = 0; t < i; t++)
            {
                bool flag = true;
                TileRule rule = m_Rules[t];
                // A rule with no directions matches at once, so it acts as a catch-all for every
                // rule after it.
                if (rule.Directions != null && rule.Directions.Count > 0)
                {
                    for (int j = rule.Directions.Count, q = 0; q < j; q++)
                    {
                        Vector2Int dir = rule.Directions[q];
                        // CareTypes is read by the same index as Directions, so it needs at least
                        // as many entries; any other care type imposes no check.
                        TileRuleCareType careType = rule.CareTypes[q];
                        Vector2Int resultPos = isoPosition + dir;
                        BuildProxy result = map.GetProxy(resultPos.x, resultPos.y);
                        if (careType == TileRuleCareType.CareSame)
                        {
                            // A neighbour counts as same when its type equals the requested type
                            // or is one of the three tower types. Example: placing at (5,5) with
                            // direction (1,0) checks the proxy at (6,5).
                            if (result == null || (!result.Lo.Type.Equals(type) && !result.Lo.Type.Equals(BuildType.ArrowTower)
                                && !result.Lo.Type.Equals(BuildType.CannonTower) && !result.Lo.Type.Equals(BuildType.GunTower)))
                            {
                                flag = false;
                                break;
                            }
                        }
                        if (careType == TileRuleCareType.CareNotSame)
                        {
                            // Only an exact type match fails here, so an empty cell, or a tower
                            // beside a non-tower, passes.
                            if (result != null && result.Lo.Type.Equals(type))
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                }
                if (flag)
                {
                    return rule.Sprite;
                }
            }
        }
        return DefaultSprite;
    }
}
