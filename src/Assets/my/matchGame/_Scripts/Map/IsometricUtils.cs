/*
 * Converts between three integer grid frames and world space for a diamond-shaped isometric map.
 * Iso (logical) coordinates are the map's own cells, A* coordinates are iso coordinates minus an
 * offset, and an A* index flattens A* coordinates row by row with mapSize.x as the stride. World
 * positions put grid x and y on the two screen diagonals, scaled by MapType.MapCellOffset. By
 * default they copy y into z so cells higher on screen sit further back. Every method is static
 * and stateless, and each iso/A* pair undoes the other when both are given the same offset.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class IsometricUtils
{
    /// <summary>
    /// 换算地图逻辑坐标位置成世界坐标位置
    /// </summary>
    /// <param name="isoPosition"></param>
    /// <returns></returns>
    public static Vector3 GetWorldPosition(Vector2Int isoPosition, bool isFixZ = true)
    {
        Vector3 pos = Vector3.zero;
        // Example with MapCellOffset (0.5, 0.28): iso (2,1) gives x = 1.0 - 0.5 = 0.5 and y = 3 *
        // 0.28 = 0.84, while (1,2) mirrors to x = -0.5 with the same y.
        pos.x = isoPosition.x * MapType.MapCellOffset.x - isoPosition.y * MapType.MapCellOffset.x;
        pos.y = (isoPosition.x + isoPosition.y) * MapType.MapCellOffset.y;
        // Copying y into z makes z grow with screen height, so depth follows the row. Passing
        // false leaves z at 0.
        if (isFixZ)
        {
            pos.z = pos.y;
        }
        return pos;
    }

    /// <summary>
    /// Same formula as the Vector2Int overload, with the coordinates passed separately.
    /// </summary>
    public static Vector3 GetWorldPosition(int x, int y, bool isFixZ = true)
    {
        Vector3 pos = Vector3.zero;
        pos.x = x * MapType.MapCellOffset.x - y * MapType.MapCellOffset.x;
        pos.y = (x + y) * MapType.MapCellOffset.y;
        if (isFixZ)
        {
            pos.z = pos.y;
        }
        return pos;
    }

    public static Vector2Int Vector3IntToVector2Int(Vector3Int position)
    {
        return new Vector2Int(position.x, position.y);
    }

    public static Vector3Int Vector2IntToVector3Int(Vector2Int position , int z = 0)
    {
        return new Vector3Int(position.x, position.y, z);
    }

    public static Vector2Int GetAStarPositionFromIsoPosition(Vector2Int isoPosition, Vector2Int offset)
    {
        return new Vector2Int(isoPosition.x - offset.x, isoPosition.y - offset.y);
    }

    public static Vector3Int GetAStarPositionFromIsoPosition(Vector3Int isoPosition, Vector2Int offset)
    {
        // The input's z is dropped and the result's z is always 0, as in the reverse overload
        // below.
        return new Vector3Int(isoPosition.x - offset.x, isoPosition.y - offset.y , 0);
    }

    public static Vector2Int GetAStarPositionFromIsoPosition(int isox, int isoy, Vector2Int offset)
    {
        return new Vector2Int(isox - offset.x, isoy - offset.y);
    }

    /// <summary>
    /// Row-major index with no bounds check. Example: iso (3,1), offset (1,0), mapSize.x 10 gives
    /// A* (2,1), then 2 + 1 * 10 = 12. A column outside 0..mapSize.x-1 spills into a neighbouring
    /// row or goes negative.
    /// </summary>
    public static int GetAStarPositionFromIsoPosition(int x, int y, Vector2Int mapSize ,Vector2Int offset)
    {
        Vector2Int pos = GetAStarPositionFromIsoPosition(x, y, offset);
        return pos.x + pos.y * mapSize.x;
    }

    public static Vector2Int GetIsoPositionFromAStarPosition(Vector2Int isoPosition, Vector2Int offset)
    {
        return new Vector2Int(isoPosition.x + offset.x, isoPosition.y + offset.y);
    }

    public static Vector3Int GetIsoPositionFromAStarPosition(Vector3Int isoPosition, Vector2Int offset)
    {
        return new Vector3Int(isoPosition.x + offset.x, isoPosition.y + offset.y, 0);
    }

    public static Vector2Int GetIsoPositionFromAStarPosition(int isox, int isoy, Vector2Int offset)
    {
        return new Vector2Int(isox + offset.x, isoy + offset.y);
    }

    /// <summary>
    /// 原角色坐标计算 没有墙
    /// </summary>
    /// <param name="position"></param>
    /// <param name="mapRect"></param>
    /// <param name="edgeRect"></param>
    /// <param name="mapSize"></param>
    /// <param name="wallSize"></param>
    /// <returns></returns>
    public static Vector2Int GetIsoPositionFromAStarPosition(int position, RectInt mapRect, RectInt edgeRect, Vector2Int mapSize, int wallSize)
    {
        // Splits the index into column (position % mapSize.x) and row (position / mapSize.x). It
        // then adds mapRect - edgeRect, the same offset MapUtils.GetAStarOffset returns, and
        // subtracts wallSize. Example: 12 with mapSize.x 10, edgeRect at (1,1), mapRect at (0,0)
        // and wallSize 0 gives (1,0).
        return new Vector2Int(position % mapSize.x - edgeRect.x + mapRect.x - wallSize,
            position / mapSize.x - edgeRect.y + mapRect.y - wallSize);
    }


    /// <summary>
    /// 获取对应的数据列表信息
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    /// <param name="row"></param>
    /// <returns></returns>
    public static int GetIndexFromMapPosition(int x, int y, int width, int height, int row)
    {
        // Any x or y outside the width by height area yields -1 instead of an index.
        if (x < 0 || x >= width)
        {
            return -1;
        }

        if (y < 0 || y >= height)
        {
            return -1;
        }

        // row is the stride, and x % row changes x only when x >= row. Example: x 2, y 3, row 5
        // gives 2 + 15 = 17.
        return x % row + y * row;
    }

    public static Vector3 FixBuildPositionZ(Vector3 position, Vector2Int size)
    {
        // z is raised by (size.y - 1) cell heights above y. Example: size.y 3 and y 1.0 give z =
        // 1.0 + 2 * 0.28 = 1.56, while a one-row build keeps z = y.
        position.z = position.y + (size.y - 1) * MapType.MapCellOffset.y;
        return position;
    }


    public static Vector3 FixActorPositionZ(Vector3 position)
    {
        // Same depth rule as GetWorldPosition with isFixZ set.
        position.z = position.y;
        return position;
    }
}
