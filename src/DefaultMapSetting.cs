/*
 * ScriptableObject asset for the map layout. The map is a PartCountX by PartCountY grid of parts,
 * each PartWidth by PartHeight tiles, and MapWidth and MapHeight multiply these out.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 默认地图设置（Resources/_12SerializData/DefaultMapSetting）
/// </summary>
[CreateAssetMenu(fileName = "DefaultMapSetting", menuName = "IsoMap/DefaultMapSetting")]
public class DefaultMapSetting : ScriptableObject
{
    public int PartWidth;           // 区块宽（瓦块数）
    public int PartHeight;          // 区块高（瓦块数）
    public int PartCountX;          // 横向区块数
    public int PartCountY;          // 纵向区块数
    public int InitialPartSize;     // 初始开启的区块边长
    public List<Vector2Int> DefaultRoads;           // 相对初始区块左下角的道路
    public List<DefaultBuildConfig> DefaultBuilds;  // 相对初始区块左下角的建筑

    public int MapWidth
    {
        // For example, parts 20 tiles wide and 5 parts across give 100 tiles.
        get { return PartWidth * PartCountX; }
    }

    public int MapHeight
    {
        get { return PartHeight * PartCountY; }
    }
}
