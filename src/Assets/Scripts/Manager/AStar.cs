/*
 * InitAStar must run first: it sizes the per-search arrays and builds every node's Links.
 * UpdateLinks refreshes a cell and its neighbours after the map changes. FindPath runs A* with a
 * binary heap of indices and a Manhattan heuristic. A search stamp means the arrays need no
 * clearing between calls. FindStrollPath instead takes a random walk that prefers cells with no
 * extra cost.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A*寻路（四方向，消耗 = 1 + 额外消耗）
/// </summary>
public class AStar
{
    /// <summary>
    /// Only four neighbours and no diagonals, which the Manhattan heuristic depends on.
    /// </summary>
    private static readonly Vector2Int[] Dirs = { Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left };

    private ANode[] m_NodeStore;
    private Vector2Int m_Size;
    private Vector2Int m_Offset;

    // 单次寻路的缓存
    private float[] m_Cost;
    private int[] m_Parent;
    /// <summary>
    /// m_Mark holds a stamp per node. Comparing it with m_Search tells open, closed or untouched
    /// for this search without resetting the array.
    /// </summary>
    private int[] m_Mark;
    private int m_Search;
    private readonly List<int> m_Open = new List<int>();
    private readonly List<float> m_OpenF = new List<float>();

    public ANode[] NodeStore
    {
        get { return m_NodeStore; }
    }

    public void InitAStar(ANode[] nodes, Vector2Int size, Vector2Int offset)
    {
        m_NodeStore = nodes;
        m_Size = size;
        m_Offset = offset;
        // The arrays are sized to the node count. nodes must hold size.x * size.y entries laid out
        // row by row, matching GetIndex.
        m_Cost = new float[nodes.Length];
        m_Parent = new int[nodes.Length];
        m_Mark = new int[nodes.Length];
        m_Search = 0;
        for (int i = 0; i < nodes.Length; i++)
        {
            // Links are built only after m_NodeStore and m_Size are set, because RefreshLinks
            // looks up neighbours through GetIndex.
            RefreshLinks(nodes[i]);
        }
    }

    private int GetIndex(int x, int y)
    {
        // E.g. with offset (-5, -5) and size (10, 10), cell (-3, 2) maps to local (2, 7) and index
        // 2 + 7 * 10 = 72. A cell outside the grid gives -1.
        x -= m_Offset.x;
        y -= m_Offset.y;
        if (m_NodeStore == null || x < 0 || y < 0 || x >= m_Size.x || y >= m_Size.y)
        {
            return -1;
        }
        return x + y * m_Size.x;
    }

    public ANode GetNode(int x, int y)
    {
        int index = GetIndex(x, y);
        return index >= 0 ? m_NodeStore[index] : null;
    }

    /// <summary>
    /// 点状态变化后刷新它和四周的连接
    /// </summary>
    public void UpdateLinks(int x, int y)
    {
        ANode node = GetNode(x, y);
        if (node == null)
        {
            return;
        }
        // ExtraCost is refreshed from the map tile when one exists; otherwise the node keeps its
        // old cost.
        MapTile tile = Model<MapModel, MapModelEventType>.Instance.GetTile(x, y);
        if (tile != null)
        {
            node.ExtraCost = tile.ExtraCost;
        }
        // The node and its four neighbours are rebuilt, because a state change alters which of
        // them list this node as a link.
        RefreshLinks(node);
        for (int i = 0; i < Dirs.Length; i++)
        {
            RefreshLinks(GetNode(x + Dirs[i].x, y + Dirs[i].y));
        }
    }

    private void RefreshLinks(ANode node)
    {
        if (node == null)
        {
            return;
        }
        node.Links.Clear();
        for (int i = 0; i < Dirs.Length; i++)
        {
            ANode link = GetNode(node.x + Dirs[i].x, node.y + Dirs[i].y);
            // Only walkable neighbours become links, whatever the node's own state, so a blocked
            // start can still step out.
            if (link != null && link.Walkable)
            {
                node.Links.Add(link);
            }
        }
    }

    /// <summary>
    /// 寻路，返回包含起点和终点的路径，不可达返回null
    /// </summary>
    /// <param name="isNear">终点不可通行时（建筑、单位所在）也可走到终点</param>
    public List<ANode> FindPath(Vector2Int start, Vector2Int end, bool isNear)
    {
        int startIndex = GetIndex(start.x, start.y);
        int endIndex = GetIndex(end.x, end.y);
        if (startIndex < 0 || endIndex < 0)
        {
            return null;
        }
        ANode endNode = m_NodeStore[endIndex];
        // An unwalkable end fails at once unless isNear is set or start equals end. When start
        // equals end, a one-node path comes back.
        if (!endNode.Walkable && !isNear && startIndex != endIndex)
        {
            return null;
        }

        m_Search += 2; // m_Mark: m_Search 在开启列表，m_Search + 1 已关闭
        m_Open.Clear();
        m_OpenF.Clear();
        m_Cost[startIndex] = 0;
        m_Parent[startIndex] = -1;
        OpenPush(startIndex, Heuristic(start, end));
        while (m_Open.Count > 0)
        {
            int cur = OpenPop();
            // A node can sit in the heap more than once after a cheaper cost was found. Stale
            // copies pop later and are skipped here.
            if (m_Mark[cur] == m_Search + 1)
            {
                continue;
            }
            m_Mark[cur] = m_Search + 1;
            // The goal is checked when popped, not when pushed, so its cost is final when the path
            // is built.
            if (cur == endIndex)
            {
                return BuildPath(cur);
            }
            ANode node = m_NodeStore[cur];
            for (int i = 0; i < node.Links.Count; i++)
            {
                TryOpen(cur, node.Links[i], end);
            }
            // Links never include unwalkable nodes. With isNear and a blocked end, a node beside
            // the end therefore opens it directly; e.g. end (5, 5) is entered from (4, 5).
            if (isNear && !endNode.Walkable && Mathf.Abs(node.x - end.x) + Mathf.Abs(node.y - end.y) == 1)
            {
                TryOpen(cur, endNode, end);
            }
        }
        return null;
    }

    private void TryOpen(int from, ANode node, Vector2Int end)
    {
        int index = GetIndex(node.x, node.y);
        if (m_Mark[index] == m_Search + 1)
        {
            return;
        }
        // Each step costs 1 plus the entered node's ExtraCost, floored at 0. E.g. from cost 3 into
        // a node with ExtraCost 2 gives 6, and a negative ExtraCost counts as 0.
        float cost = m_Cost[from] + 1 + Mathf.Max(0, node.ExtraCost);
        // An open node is updated only on a strictly cheaper cost. Its old heap entry stays and is
        // skipped when it pops as closed.
        if (m_Mark[index] == m_Search && cost >= m_Cost[index])
        {
            return;
        }
        m_Mark[index] = m_Search;
        m_Cost[index] = cost;
        m_Parent[index] = from;
        // f is cost plus Manhattan distance. Every step costs at least 1, so the heuristic never
        // overestimates.
        OpenPush(index, cost + Heuristic(node.IsoPosition, end));
    }

    private static float Heuristic(Vector2Int a, Vector2Int b)
    {
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
    }

    private List<ANode> BuildPath(int index)
    {
        var path = new List<ANode>();
        // The start's parent is -1, which ends the walk; reversing then puts the start first.
        while (index >= 0)
        {
            path.Add(m_NodeStore[index]);
            index = m_Parent[index];
        }
        path.Reverse();
        return path;
    }

    // 二叉堆：按 f 值取最小
    private void OpenPush(int index, float f)
    {
        m_Open.Add(index);
        m_OpenF.Add(f);
        int i = m_Open.Count - 1;
        while (i > 0)
        {
            // In the array heap, the parent of i is (i - 1) / 2; e.g. entries 3 and 4 both have
            // parent 1.
            int p = (i - 1) / 2;
            // A tie stops the climb, so an equal f never moves above its parent.
            if (m_OpenF[p] <= m_OpenF[i])
            {
                break;
            }
            Swap(i, p);
            i = p;
        }
    }

    private int OpenPop()
    {
        int top = m_Open[0];
        int last = m_Open.Count - 1;
        // FindPath calls this only while the heap has entries. The last entry moves to the root
        // and sinks to its smaller child until neither child is smaller.
        Swap(0, last);
        m_Open.RemoveAt(last);
        m_OpenF.RemoveAt(last);
        int i = 0;
        while (true)
        {
            int l = i * 2 + 1, r = l + 1, min = i;
            if (l < m_Open.Count && m_OpenF[l] < m_OpenF[min]) min = l;
            if (r < m_Open.Count && m_OpenF[r] < m_OpenF[min]) min = r;
            if (min == i)
            {
                break;
            }
            Swap(i, min);
            i = min;
        }
        return top;
    }

    private void Swap(int a, int b)
    {
        int index = m_Open[a];
        m_Open[a] = m_Open[b];
        m_Open[b] = index;
        float f = m_OpenF[a];
        m_OpenF[a] = m_OpenF[b];
        m_OpenF[b] = f;
    }

    /// <summary>
    /// 闲逛路径：从起点沿道路随机走若干步（没有道路时走已开放的空地），包含起点
    /// </summary>
    public List<ANode> FindStrollPath(Vector2Int start, int step)
    {
        // step counts moves, not nodes, so a result holds at most step + 1 nodes, with the start
        // first.
        ANode cur = GetNode(start.x, start.y);
        if (cur == null)
        {
            return null;
        }
        var path = new List<ANode> { cur };
        var candidates = new List<ANode>(4);
        for (int i = 0; i < step; i++)
        {
            candidates.Clear();
            for (int j = 0; j < cur.Links.Count; j++)
            {
                // The first choice is linked cells with ExtraCost at most 0. path.Contains keeps
                // the walk from revisiting a cell.
                if (cur.Links[j].ExtraCost <= 0 && !path.Contains(cur.Links[j]))
                {
                    candidates.Add(cur.Links[j]);
                }
            }
            if (candidates.Count == 0)
            {
                // Buildable links are tried only when no such cell is left.
                for (int j = 0; j < cur.Links.Count; j++)
                {
                    if (cur.Links[j].Buildable && !path.Contains(cur.Links[j]))
                    {
                        candidates.Add(cur.Links[j]);
                    }
                }
            }
            if (candidates.Count == 0)
            {
                break;
            }
            cur = candidates[RandomUtils.GetRandom(0, candidates.Count - 1)];
            path.Add(cur);
        }
        // A walk that could not move at all returns null, just as a missing start does.
        return path.Count > 1 ? path : null;
    }
}
