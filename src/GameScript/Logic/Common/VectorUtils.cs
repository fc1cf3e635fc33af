/*
 * Thin helpers for distance, movement and rectangles on Unity vectors.
 */
using UnityEngine;

/// <summary>
/// 向量工具
/// </summary>
public static class VectorUtils
{
    public static float Distance(Vector3 a, Vector3 b)
    {
        return Vector3.Distance(a, b);
    }

    public static float Distance(Vector2Int a, Vector2Int b)
    {
        int dx = a.x - b.x;
        int dy = a.y - b.y;
        // Straight-line grid distance: (0,0) to (3,4) gives 5.
        return Mathf.Sqrt(dx * dx + dy * dy);
    }

    /// 曼哈顿距离
    public static int Manhattan(Vector2Int a, Vector2Int b)
    {
        // Counts steps along the axes only: (0,0) to (3,4) gives 7.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        return Vector3.MoveTowards(current, target, maxDistanceDelta);
    }

    public static RectInt UpdateRect(RectInt rect, int x, int y, int width, int height)
    {
        // The incoming rect is not read; a new one is built from the given values.
        return new RectInt(x, y, width, height);
    }
}
