/*
 * Bus actor data: source town, hotel id, isometric entry cell, and ids of entering and leaving
 * actors.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 游客巴士数据
/// </summary>
public class VisitorBusVo : ActorVo
{
    public int FormTown;
    public long Hotel;
    public Vector2Int EntryIsoPosition;
    public List<long> EntryActors = new List<long>();
    public List<long> LeaveActors = new List<long>();
}
