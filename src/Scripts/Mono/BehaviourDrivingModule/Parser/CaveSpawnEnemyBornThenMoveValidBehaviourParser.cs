/*
 * Moves a cave-spawned enemy off the tile of the building it entered from, onto a random walkable
 * neighbouring tile. IsValid holds only while that building exists and the actor still shares its
 * tile. Execute repeats those checks and gathers walkable tiles among the eight neighbours. It
 * then queues one position with a random offset and starts the move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 洞穴出生野怪出生后行走至该建筑可行走的地块
/// </summary>
public class CaveSpawnEnemyBornThenMoveValidBehaviourParser : MoveToBehaviourParser
{
    public override bool IsValid()
    {
        BuildProxy entryBuild = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.EntryBuildId);
        if (entryBuild == null)
        {
            return false;
        }
        if (entryBuild.IsoPosition.Equals(m_Actor.IsoPosition))
        {
            return false;
        }
        return true;
    }

    public override void Execute()
    {
        if (m_IsExecuting)
        {
            return;
        }
        base.Execute();

        BuildProxy entryBuild = Model<BuildModel, BuildModelEventType>.Instance.GetBuild(m_Actor.EntryBuildId);

        if (entryBuild == null)
        {
            BreakOff();
            return;
        }

        Vector2Int currentPos = m_Actor.IsoPosition;
        if (entryBuild.IsoPosition.Equals(currentPos))
        {
            BreakOff();
            return;
        }

        List<ANode> validNodes = new List<ANode>();
        for (int i = 0; i < MapType.EightDirection.Length; i++)
        {
            ANode node = Model<MapModel, MapModelEventType>.Instance.GetNode(currentPos + MapType.EightDirection[i]);
            // Null nodes and unwalkable nodes are skipped; if none are left, the behaviour breaks
            // off.
            if (node != null && node.Walkable)
            {
                validNodes.Add(node);
            }
        }

        if (validNodes.Count > 0)
        {
            ANode node = RandomUtils.GetRandomElm(validNodes);
            // A random offset from MapUtils is added to the chosen node's position before it is
            // queued.
            AddNextPosition(node.Position + MapUtils.GetRandomMovePositionOffset());
            StartMove();
        }
        else
        {
            BreakOff();
        }

    }
}
