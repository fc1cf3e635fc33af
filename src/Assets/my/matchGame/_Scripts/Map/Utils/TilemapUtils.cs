using UnityEngine;
using UnityEngine.Tilemaps;

/// <summary>
/// Tilemap相关计算
/// </summary>
public class TilemapUtils
{
    /// <summary>
    /// 根据2种tilemap相同逻辑坐标，换算坐标
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    /// <param name="position"></param>
    /// <returns></returns>
    public static Vector3Int GetPositionFrom2Tilemap(Tilemap from, Tilemap to, Vector3Int position)
    {
        // The cell in `to` is found from the world point CellToWorld gives for the cell in `from`.
        // When the cell layouts differ, it is the cell under that point.
        Vector3 pos = from.CellToWorld(position);
        return to.WorldToCell(pos);
    }
}
