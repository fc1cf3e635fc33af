// Stand-in for Unity's Grid and UnityEngine.Tilemaps: tiles stored by cell, world/cell conversion for rectangle and isometric layouts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public enum CellLayout { Rectangle, Hexagon, Isometric, IsometricZAsY }
        public enum CellSwizzle { XYZ, XZY, YXZ, YZX, ZXY, ZYX }
        public Vector3 cellSize = Vector3.one, cellGap;
        public CellLayout cellLayout;
        public CellSwizzle cellSwizzle;
        // local position of a cell's origin corner; isometric cells are diamonds whose bottom corner is that origin
        public Vector3 CellToLocal(Vector3Int c)
        {
            if (cellLayout == CellLayout.Isometric || cellLayout == CellLayout.IsometricZAsY)
                return new Vector3((c.x - c.y) * cellSize.x / 2f, (c.x + c.y) * cellSize.y / 2f + (cellLayout == CellLayout.IsometricZAsY ? c.z * cellSize.z : 0f), c.z * cellSize.z);
            // Hexagon cells fall through to this rectangle formula, with none of the offset
            // between rows that Unity gives hexagon cells.
            return new Vector3(c.x * (cellSize.x + cellGap.x), c.y * (cellSize.y + cellGap.y), c.z * cellSize.z);
        }
        public Vector3Int LocalToCell(Vector3 p)
        {
            int z = cellSize.z != 0 ? Mathf.FloorToInt(p.z / cellSize.z + 0.5f) : 0;
            if (cellLayout == CellLayout.Isometric || cellLayout == CellLayout.IsometricZAsY)
            {
                float y = p.y - (cellLayout == CellLayout.IsometricZAsY ? z * cellSize.z : 0f);
                // a point on a cell's corner belongs to that cell: a small margin takes up the float error
                float a = p.x / cellSize.x, b = y / cellSize.y;
                return new Vector3Int(Mathf.FloorToInt(b + a + 1e-4f), Mathf.FloorToInt(b - a + 1e-4f), z);
            }
            return new Vector3Int(Mathf.FloorToInt(p.x / (cellSize.x + cellGap.x)), Mathf.FloorToInt(p.y / (cellSize.y + cellGap.y)), z);
        }
        public virtual Vector3 CellToWorld(Vector3Int c) => transform.TransformPoint(CellToLocal(c));
        public virtual Vector3Int WorldToCell(Vector3 w) => LocalToCell(transform.InverseTransformPoint(w));
        public Vector3 GetCellCenterLocal(Vector3Int c) => CellToLocal(c) + (cellLayout == CellLayout.Rectangle ? new Vector3(cellSize.x / 2f, cellSize.y / 2f) : new Vector3(0, cellSize.y / 2f));
        public Vector3 GetCellCenterWorld(Vector3Int c) => transform.TransformPoint(GetCellCenterLocal(c));
    }
    public class Grid : GridLayout { }
}

namespace UnityEngine.Tilemaps
{
    public enum TileFlags { None = 0, LockColor = 1, LockTransform = 2, LockAll = 3 }
    public abstract class TileBase : ScriptableObject { }
    public class Tile : TileBase
    {
        public enum ColliderType { None, Sprite, Grid }
        public Sprite sprite;
        public Color color = Color.white;
        public TileFlags flags = TileFlags.LockColor;
        public ColliderType colliderType = ColliderType.Sprite;
    }

    // a Tilemap takes its cell layout from the Grid it sits under, as Unity's does
    public class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();
        readonly Dictionary<Vector3Int, Color> m_Colors = new Dictionary<Vector3Int, Color>();
        public Color color = Color.white;
        public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0f);
        public Grid layoutGrid => GetComponentInParent<Grid>();
        GridLayout Layout => (GridLayout)layoutGrid ?? this;
        public override Vector3 CellToWorld(Vector3Int c) => transform.TransformPoint(Layout.CellToLocal(c));
        public override Vector3Int WorldToCell(Vector3 w) => Layout.LocalToCell(transform.InverseTransformPoint(w));
        public new Vector3 GetCellCenterWorld(Vector3Int c) => transform.TransformPoint(Layout.GetCellCenterLocal(c));
        public void SetTile(Vector3Int p, TileBase tile) { if (tile == null) m_Tiles.Remove(p); else m_Tiles[p] = tile; }
        public TileBase GetTile(Vector3Int p) => m_Tiles.TryGetValue(p, out var t) ? t : null;
        public T GetTile<T>(Vector3Int p) where T : TileBase => GetTile(p) as T;
        public bool HasTile(Vector3Int p) => m_Tiles.ContainsKey(p);
        public void ClearAllTiles() { m_Tiles.Clear(); m_Colors.Clear(); }
        public void RefreshTile(Vector3Int p) { }
        public void RefreshAllTiles() { }
        public void CompressBounds() { }
        /// <summary>
        /// Tile flags are ignored here, so SetColor always takes effect; in Unity, SetColor has no
        /// effect on a tile whose flags include LockColor.
        /// </summary>
        public void SetColor(Vector3Int p, Color c) => m_Colors[p] = c;
        public Color GetColor(Vector3Int p) => m_Colors.TryGetValue(p, out var c) ? c : (GetTile(p) as Tile)?.color ?? Color.white;
        public Sprite GetSprite(Vector3Int p) => (GetTile(p) as Tile)?.sprite;
        public void SetTileFlags(Vector3Int p, TileFlags f) { }
        public int GetUsedTilesCount() => m_Tiles.Values.Distinct().Count();
        /// <summary>
        /// These bounds always fit exactly around the tiles now set, as if CompressBounds had just
        /// run; Unity's bounds grow as tiles are set and shrink only when CompressBounds is called.
        /// </summary>
        public BoundsInt cellBounds
        {
            get
            {
                if (m_Tiles.Count == 0) return new BoundsInt();
                int x0 = m_Tiles.Keys.Min(k => k.x), y0 = m_Tiles.Keys.Min(k => k.y), z0 = m_Tiles.Keys.Min(k => k.z);
                return new BoundsInt(new Vector3Int(x0, y0, z0), new Vector3Int(m_Tiles.Keys.Max(k => k.x) - x0 + 1, m_Tiles.Keys.Max(k => k.y) - y0 + 1, m_Tiles.Keys.Max(k => k.z) - z0 + 1));
            }
        }
    }
    public class TilemapRenderer : Renderer { }
}

namespace UnityEngine
{
    public struct BoundsInt
    {
        public Vector3Int position, size;
        public BoundsInt(Vector3Int position, Vector3Int size) { this.position = position; this.size = size; }
        public int xMin => position.x; public int yMin => position.y; public int zMin => position.z;
        public int xMax => position.x + size.x; public int yMax => position.y + size.y; public int zMax => position.z + size.z;
        public Vector3Int min => position;
        public Vector3Int max => position + size;
        public bool Contains(Vector3Int p) => p.x >= xMin && p.y >= yMin && p.z >= zMin && p.x < xMax && p.y < yMax && p.z < zMax;
        public IEnumerable<Vector3Int> allPositionsWithin { get { for (int z = zMin; z < zMax; z++) for (int y = yMin; y < yMax; y++) for (int x = xMin; x < xMax; x++) yield return new Vector3Int(x, y, z); } }
    }
}
