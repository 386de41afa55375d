/*
 * Grid A* for walking routes. InitMap copies the blocked flags from MapData, and Search must run
 * after it, otherwise it returns null. Search expands the open tile with the lowest cost plus
 * Manhattan distance. It pushes a tile again whenever a cheaper route to it is found and skips
 * outdated entries. It rebuilds the path from parent links.
 */
using System.Collections.Generic;

namespace NewAStar
{
    /// <summary>
    /// 地图格子上的A*寻路, 四方向行走, 每步代价为1。
    /// 被阻挡(TileState.Blocked)的格子不能经过, 但起点和终点总可以站(例如座位)。
    /// </summary>
    public class SpatialAStar
    {
        class PathNode : IIndexedObject
        {
            public Tile2 tile;
            public int g;
            public int f;
            public PathNode parent;
            public int Index { get; set; }
        }

        class NodeComparer : IComparer<PathNode>
        {
            public int Compare(PathNode a, PathNode b)
            {
                // Lowest f comes first; on equal f the node with the larger g wins, which favours
                // pressing on along one route over widening.
                return a.f != b.f ? a.f.CompareTo(b.f) : b.g.CompareTo(a.g);
            }
        }

        /// <summary>
        /// Neighbour order decides which of several equally short paths is found.
        /// </summary>
        static readonly Tile2[] DIRECTIONS = { new Tile2(-1, 0), new Tile2(0, 1), new Tile2(0, -1), new Tile2(1, 0) };

        int m_Width;
        int m_Height;
        bool[,] m_Blocked;

        public void InitMap(MapData data)
        {
            m_Width = data.mapWidth;
            m_Height = data.mapHeight;
            m_Blocked = new bool[m_Width, m_Height];
            for (int x = 0; x < m_Width; ++x)
            {
                for (int y = 0; y < m_Height; ++y)
                {
                    // A snapshot: later changes to tile states are not seen until InitMap runs
                    // again.
                    m_Blocked[x, y] = data.GetTile(x, y).state == TileState.Blocked;
                }
            }
        }

        bool IsInside(Tile2 t)
        {
            return t.x >= 0 && t.x < m_Width && t.y >= 0 && t.y < m_Height;
        }

        static int Distance(Tile2 a, Tile2 b)
        {
            // Manhattan distance never overestimates four-way steps of cost 1, so the paths found
            // stay shortest; from (0,0) to (3,2) it is 5.
            return System.Math.Abs(a.x - b.x) + System.Math.Abs(a.y - b.y);
        }

        /// 返回从start到end(都包含)的格子列表, 走不到时返回null
        public List<Tile2> Search(Tile2 start, Tile2 end)
        {
            if (m_Blocked == null || !IsInside(start) || !IsInside(end))
            {
                return null;
            }

            // 节点被改进时重新入队一个新节点, 出队时跳过过期的节点
            int[,] best = new int[m_Width, m_Height];
            bool[,] closed = new bool[m_Width, m_Height];
            for (int x = 0; x < m_Width; ++x)
            {
                for (int y = 0; y < m_Height; ++y)
                {
                    best[x, y] = int.MaxValue;
                }
            }

            PriorityQueue<PathNode> open = new PriorityQueue<PathNode>(new NodeComparer());
            best[start.x, start.y] = 0;
            open.Push(new PathNode() { tile = start, g = 0, f = Distance(start, end) });
            while (open.Count > 0)
            {
                PathNode node = open.Pop();
                Tile2 t = node.tile;
                // A tile already closed, or an entry whose g is worse than the best recorded, is
                // an outdated duplicate.
                if (closed[t.x, t.y] || node.g > best[t.x, t.y])
                {
                    continue;
                }
                // The goal is accepted only when popped, so its g is final; when start equals end
                // the path is that one tile.
                if (t.Equals(end))
                {
                    List<Tile2> path = new List<Tile2>();
                    for (PathNode n = node; n != null; n = n.parent)
                    {
                        path.Add(n.tile);
                    }
                    path.Reverse();
                    return path;
                }
                closed[t.x, t.y] = true;

                for (int i = 0; i < DIRECTIONS.Length; ++i)
                {
                    Tile2 next = t + DIRECTIONS[i];
                    // Blocked tiles are skipped except the goal; the start is never checked, so a
                    // route can begin on a blocked tile.
                    if (!IsInside(next) || closed[next.x, next.y] || (m_Blocked[next.x, next.y] && !next.Equals(end)))
                    {
                        continue;
                    }
                    int g = node.g + 1;
                    // A tile reached first at g 4 and later at g 3 is pushed again with 3, and the
                    // g 4 entry is skipped when popped.
                    if (g < best[next.x, next.y])
                    {
                        best[next.x, next.y] = g;
                        open.Push(new PathNode() { tile = next, g = g, f = g + Distance(next, end), parent = node });
                    }
                }
            }
            // The open list ran empty without reaching the goal, so the goal is unreachable.
            return null;
        }
    }
}
