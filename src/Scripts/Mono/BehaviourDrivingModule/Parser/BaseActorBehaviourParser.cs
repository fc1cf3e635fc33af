/*
 * Base for parsers that work on a single actor. It adds a typed accessor for the stored actor and
 * sets the actor's four-way facing from a target point. It also switches the actor between the
 * indoor and outdoor layers from the map tile under it, and subclasses call these helpers while
 * executing.
 */
using UnityEngine;

public abstract class BaseActorBehaviourParser : BaseBehaviourParser
{
    /// <summary>
    /// This is a plain cast of m_Actor, so an incompatible reference type throws
    /// InvalidCastException.
    /// </summary>
    protected T GetActor<T>()
    {
        return (T)m_Actor;
    }


    /// <summary>
    /// Example: an actor at (0,0) with a target at (3,-1) gets RightDown. A target straight above
    /// gets RightUp, because an x of zero counts as right. A target on the actor's own point
    /// normalizes to zero and gives RightDown.
    /// </summary>
    protected virtual void UpdateDirection(Vector3 targetPosition)
    {
        if (m_Actor != null)
        {
            Vector3 dir = (targetPosition - m_Actor.Position).normalized;
            if (dir.x >= 0)
            {
                if (dir.y <= 0)
                {
                    m_Actor.Direction = DirectionType.RightDown;
                }
                else
                {
                    m_Actor.Direction = DirectionType.RightUp;
                }
            }
            else
            {
                if (dir.y <= 0)
                {
                    m_Actor.Direction = DirectionType.LeftDown;
                }
                else
                {
                    m_Actor.Direction = DirectionType.LeftUp;
                }
            }
        }
    }

    protected virtual void UpdateVisible()
    {
        // A null tile leaves the layer unchanged. An Unknown part type means outdoors and any
        // other part type means indoors, and the layer is only written when it differs.
        var tile = Model<MapModel, MapModelEventType>.Instance.GetTile(m_Actor.IsoPosition);
        if (tile != null)
        {
            if (tile.PartType == MapPartType.Unknown)
            {
                if (m_Actor.Layer != GameLayer.OutDoor)
                {
                    m_Actor.Layer = GameLayer.OutDoor;
                }
            }
            else if (m_Actor.Layer != GameLayer.InDoor)
            {
                m_Actor.Layer = GameLayer.InDoor;
            }
        }
    }
}
