/*
 * Shows one map cell as a sprite. UpdateTileData binds the tile record and its path node, caches
 * the SpriteRenderer and MapTileSpriteFx on the same GameObject, and moves the object to the world
 * position of the tile's iso coordinates. Refresh then takes the sprite from the MapTileData
 * registered in MapModel for the tile's rule type. It also shows, hides or greys the object
 * according to the part state. Refresh reads m_TileVo, m_Render and m_GrayFx, so UpdateTileData
 * has to run first.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

[Serializable]
public class MapTile : MonoBehaviour
{

    private SpriteRenderer m_Render;
    /// <summary>
    /// Last sprite shown. Refresh compares against it and writes the renderer only when the chosen
    /// sprite changes.
    /// </summary>
    private Sprite m_MainSprite;
    private Vector2Int m_IsoPosition; // 地块站区逻辑坐标，相对asm所在的左下角坐标偏移
    private MapTileSpriteFx m_GrayFx; // 没开启状态

    private MapTileVo m_TileVo; // 地块数据
    private ANode m_Node; // 点位数据

    public void UpdateTileData(MapTileVo tileVo, ANode node)
    {
        // Components are fetched once and reused on later calls.
        if (m_Render == null)
        {
            m_Render = this.gameObject.GetComponent<SpriteRenderer>();
        }
        if (m_GrayFx == null)
        {
            m_GrayFx = this.gameObject.GetComponent<MapTileSpriteFx>();
        }
        // Going through the IsoPosition setter also moves the transform, so binding data
        // repositions the tile.
        this.IsoPosition = new Vector2Int(tileVo.x, tileVo.y);
        m_TileVo = tileVo;
        m_Node = node;
    }

    void UpdatePosition()
    {
        Vector3 newPos = IsometricUtils.GetWorldPosition(IsoPosition);
        this.transform.position = newPos;
    }

    public Vector2Int IsoPosition
    {
        get { return m_IsoPosition; }
        set
        {
            m_IsoPosition = value;
            UpdatePosition();
        }
    }

    // 逻辑坐标
    public int X
    {
        get { return m_IsoPosition.x; }
        // Changing a single coordinate moves the transform at once through UpdatePosition.
        set
        {
            m_IsoPosition.x = value;
            UpdatePosition();
        }
    }

    // 逻辑坐标
    public int Y
    {
        get { return m_IsoPosition.y; }
        set
        {
            m_IsoPosition.y = value;
            UpdatePosition();
        }
    }

    public TileRuleType RuleType
    {
        get { return m_TileVo.RuleType; }
    }

    public MapPartType PartType
    {
        get { return this.PartVo.Type; }
    }

    /// <summary>
    /// Falls back to 0 when MapModel has no MapTileData for this rule type.
    /// </summary>
    public float ExtraCost
    {
        get
        {
            var tileData = Model<MapModel, MapModelEventType>.Instance.GetTileData(this.RuleType);
            if (tileData != null)
            {
                return tileData.ExtraCost;
            }
            else
            {
                return 0;
            }
        }
    }

    public MapTileVo TileVo
    {
        get { return m_TileVo; }
    }

    public ANode Node
    {
        get { return m_Node; }
    }

    public void Refresh(IMap map)
    {
        var tileData = Model<MapModel, MapModelEventType>.Instance.GetTileData(this.RuleType);
        if (null != tileData)
        {
            // The sprite depends on neighbouring tiles, judged by the tile data's rules against
            // the given map.
            var newMainSprite = tileData.GetTile(map, this.IsoPosition);
            if (m_MainSprite != newMainSprite)
            {
                m_MainSprite = newMainSprite;

                m_Render.sprite = m_MainSprite;
            }
        }



        // Unknown hides the object. Enabled shows it with the grey effect off. Locked shows it
        // greyed, tinted with the exploring colour while the part is being explored and the locked
        // colour otherwise. Any other value leaves the active state and effect unchanged.
        switch (this.PartType)
        {
            case MapPartType.Unknown:
                this.gameObject.SetActive(false);
                break;
            case MapPartType.Enabled:
                this.gameObject.SetActive(true);
                m_GrayFx.enabled = false;
                break;
            case MapPartType.Locked:
                this.gameObject.SetActive(true);
                m_GrayFx.enabled = true;
                if (this.PartVo.IsExploring)
                {
                    m_GrayFx.FxColor = m_GrayFx.m_ExploringwColor;
                }
                else
                {
                    m_GrayFx.FxColor = m_GrayFx.m_LockedColor;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 是否边缘石块
    /// </summary>
    public bool IsEdge
    {
        get { return m_TileVo.IsEdge; }
    }

    /// <summary>
    /// The part record is reached through the tile record, so PartType and Refresh depend on
    /// m_TileVo being set.
    /// </summary>
    public MapPartVo PartVo
    {
        get
        {
            return m_TileVo.PartVo;
        }
    }

}
