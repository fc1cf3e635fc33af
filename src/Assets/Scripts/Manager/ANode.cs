/*
 * Each node keeps its isometric cell, world position, state and the walkable neighbours that AStar
 * fills into Links. Walkable counts both the Walkable and Buildable states. CompareTo orders nodes
 * by TempDistance, smallest first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 寻路点状态
/// </summary>
public enum AStarNodeState
{
    Disable,        // 不可通行（水）
    Walkable,       // 可通行（道路等）
    Buildable,      // 可建造（空草地，可通行）
    Carriable,      // 建筑占用
    HasBeenBuilt,   // 已建造
    HasSundries,    // 有装饰杂物
}

/// <summary>
/// 寻路点
/// </summary>
public class ANode : IComparable<ANode>
{
    public Vector2Int IsoPosition;
    public Vector3 Position;
    public float ExtraCost;         // 额外消耗（道路为0）
    public AStarNodeState Type;
    public float TempDistance;      // 临时距离，用于排序
    public List<ANode> Links = new List<ANode>(4);  // 相邻的可通行点

    public int x
    {
        get { return IsoPosition.x; }
    }

    public int y
    {
        get { return IsoPosition.y; }
    }

    public bool Walkable
    {
        get { return Type == AStarNodeState.Walkable || Type == AStarNodeState.Buildable; }
    }

    public bool Buildable
    {
        get { return Type == AStarNodeState.Buildable; }
    }

    public int CompareTo(ANode other)
    {
        return TempDistance.CompareTo(other.TempDistance);
    }
}
