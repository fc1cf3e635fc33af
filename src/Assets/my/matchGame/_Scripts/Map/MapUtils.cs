/*
 * Static helpers for the map. They derive the padded A* grid from the map and edge rects, and
 * attach or reuse collider components on unit GameObjects. They also sort UnitType values into
 * actors and builds, pick a unit's parent transform from MapModel, and produce small random
 * movement jitter. GetAStarOffset and GetMapSize together describe the grid that IsometricUtils'
 * A* conversions index into.
 */
using UnityEngine;

public class MapUtils
{
    public static Vector2Int GetAStarOffset(RectInt mapRect, RectInt edgeRect)
    {
        Vector2Int pos = Vector2Int.zero;
        // Example: mapRect at (0,0) and edgeRect at (2,2) give offset (-2,-2). Iso (0,0) then
        // becomes A* (2,2) through IsometricUtils.GetAStarPositionFromIsoPosition.
        pos.x = mapRect.x - edgeRect.x;
        pos.y = mapRect.y - edgeRect.y;
        return pos;
    }

    public static Vector2Int GetMapSize(RectInt mapRect, RectInt edgeRect)
    {
        // edgeRect.x and .y act as padding on the low side, and its width and height as padding on
        // the high side. Example: a 10 by 8 mapRect with edgeRect (2,2,2,2) gives a 14 by 12 grid.
        return new Vector2Int(mapRect.width + edgeRect.x + edgeRect.width, mapRect.height + edgeRect.y + edgeRect.height);
    }

    /// <summary>
    /// 根据地块大小，和向外多一圈，获取地图大小
    /// </summary>
    /// <param name="partRect"></param>
    /// <param name="outside"></param>
    /// <returns></returns>
    public static RectInt GetMapRect(RectInt partRect , int outside)
    {
        int width = partRect.width;
        int height = partRect.height;

        // Grows the rect by outside whole copies of itself on every side. Example: (4,4,5,5) with
        // outside 1 gives (-1,-1,15,15), and outside 0 returns the same rect.
        var newRect = new RectInt()
        {
            x = partRect.x - width * outside,
            y = partRect.y - height * outside,
            width = width + 2 * width * outside,
            height = height + 2 * height * outside
        };
        return newRect;
    }
    /// <summary>
    /// 添加碰撞体信息（地块加有）
    /// </summary>
    /// <param name="go"></param>
    /// <param name="id"></param>
    /// <param name="tag"></param>
    /// <param name="radius"></param>
    /// <param name="offsetY"></param>
    /// <returns></returns>
    public static UnitColliderHandler AddUnitCollider(GameObject go, long id, TagType tag, float radius ,float offsetY)
    {
        // An existing handler is reused rather than stacked, and Init runs on every call before
        // the fields are set.
        UnitColliderHandler handler = go.GetComponent<UnitColliderHandler>();
        if (handler == null)
        {
            handler = go.AddComponent<UnitColliderHandler>();
        }
        handler.Init();
        handler.Id = id;
        handler.TagType = tag;
        handler.Enabled = true;
        handler.Radius = radius;
        handler.Offset = new Vector2(0, offsetY);
        return handler;
    }

    /// <summary>
    /// 地块探测器类
    /// </summary>
    /// <param name="go"></param>
    /// <param name="id"></param>
    /// <param name="tag"></param>
    /// <param name="enabled"></param>
    /// <returns></returns>
    public static InputColliderHandler AddInputColliderHandler(GameObject go, long id, TagType tag, bool enabled = false)
    {
        // Reuses the handler the same way but calls no Init. It also starts disabled unless
        // enabled is passed.
        InputColliderHandler handler = go.GetComponent<InputColliderHandler>();
        if (handler == null)
        {
            handler = go.AddComponent<InputColliderHandler>();
        }
        handler.Id = id;
        handler.TagType = tag;
        handler.Enabled = enabled;
        return handler;
    }


    public static bool IsActor(UnitType type)
    {
        switch (type)
        {
            case UnitType.Actor:
            case UnitType.Risker:
            case UnitType.Visitor:
            case UnitType.VisitorBus:
            case UnitType.Box:
            case UnitType.BossEnemy:
            case UnitType.AutoEnemy:
            case UnitType.VipEnemy:
                return true;
            default:
                return false;
        }
    }

    public static bool IsBuild(UnitType type)
    {
        switch (type)
        {
            case UnitType.Build:
            case UnitType.BuildTown:
            case UnitType.Furniture:
            case UnitType.CenterBuild:
            case UnitType.CommonBuild:
            case UnitType.DefenseBuild:
                return true;
            default:
                return false;
        }
    }

    public static Transform GetUnitTransform(UnitType type)
    {
        Transform mBase = null;
        // Enemy is not counted by IsActor, yet it is still parented under the actor transform. A
        // type that is neither an actor nor a build gets null.
        if (MapUtils.IsActor(type) || type == UnitType.Enemy)
        {
            mBase = Model<MapModel, MapModelEventType>.Instance.ActorTransform;
        }
        else if (MapUtils.IsBuild(type))
        {
            mBase = Model<MapModel, MapModelEventType>.Instance.BuildTransform;
        }
        return mBase;
    }

    public static float GetRandomMoveOffset()
    {
        // A value between -0.1 and 0.1, as RandomUtils.GetRandom picks it.
        return RandomUtils.GetRandom(-0.1f, 0.1f);
    }

    public static Vector3 GetRandomMovePositionOffset()
    {
        // One random value is used on all three axes, so the offset lies along (1,1,1). Example:
        // 0.05 gives (0.05, 0.05, 0.05).
        return Vector3.one * MapUtils.GetRandomMoveOffset();
    }
}
