/*
 * Grid pathfinding over a tile map. PathFinder builds one PathNode per tile, lets callers overlay
 * dynamic block tags, and runs A* with eight-way moves and no corner cutting. Search scratch data
 * lives on the nodes and the finder, so searches on one finder must run one at a time. Ends are
 * snapped to nearby walkable tiles, and the route comes back as world-space waypoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Logic
{
    /// <summary>
    /// A tile is walkable for a search only when state is Empty and its blockTags share no bit with
    /// that search's mask.
    /// </summary>
    public class PathNode
    {
        public int x;//阻挡的格子坐标X索引
        public int y;//阻挡的格子坐标Y索引
        public PathNodeState state;

        public PathBlockTag blockTags = PathBlockTag.None; //动态阻挡标记

        public PathNode parentNode; //A*算法的父节点
        public int hCost; //A*中当前位置到目标位置直接距离
        public int gCost; //A*中从起始位置到当前位置的距离

        public PathNode(int _x, int _y, PathNodeState _state)
        {
            x = _x;
            y = _y;
            state = _state;
        }

        public override string ToString()
        {
            return "PathNode[" + x + "," + y + "], " + state;
        }
    }

    public class PathFinder
    {
        private PathNode[,] m_mapGrids; //内部使用的地图格子
        public PathNode[,] MapGrids
        {
            get { return m_mapGrids; }
        }

        private int m_sizeX;
        private int m_sizeY;
        private V3 m_minPoint;
        private double m_tileSize;

        /// <summary>
        /// Tiles uses x as the outer index: tile (i, j) is entry i*TileCountY + j, e.g. with
        /// TileCountY 4 tile (2, 1) is entry 9. Zero means Empty, anything else Block.
        /// </summary>
        public PathFinder(int[] Tiles, int TileCountX, int TileCountY, V3 MinPoint, double TileSize)
        {
            m_sizeX = TileCountX;
            m_sizeY = TileCountY;
            m_minPoint = MinPoint;
            m_tileSize = TileSize;

            //构造地图格子信息
            m_mapGrids = new PathNode[m_sizeX, m_sizeY];
            for (int i = 0; i < m_sizeX; i++)
            {
                for (int j = 0; j < m_sizeY; j++)
                {
                    var state = Tiles[i * TileCountY + j] == 0 ? PathNodeState.Empty : PathNodeState.Block;
                    PathNode node = new PathNode(i, j, state);
                    m_mapGrids[i, j] = node;
                }
            }
        }

        /// <summary>
        /// Same layout as the constructor; values other than 0, 1 and 2 are ignored, and dynamic
        /// block tags are left untouched.
        /// </summary>
        public void UpdateCustom(int[] customTiles) //customTiles：0不变，1阻挡，2无阻挡
        {
            for (int i = 0; i < m_sizeX; i++)
            {
                for (int j = 0; j < m_sizeY; j++)
                {
                    var tag = customTiles[i * m_sizeY + j];
                    if (tag == 0)
                        continue;
                    if (tag == 1)
                        m_mapGrids[i, j].state = PathNodeState.Block;
                    else if (tag == 2){
                        m_mapGrids[i, j].state = PathNodeState.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// openSet is scanned linearly for the cheapest node, with openHashSet mirroring it for
        /// membership tests; closedSet is also what GetAllWalkableNode returns.
        /// </summary>
        private List<PathNode> openSet = new List<PathNode>(1000);
        private HashSet<PathNode> openHashSet = new HashSet<PathNode>();
        private HashSet<PathNode> closedSet = new HashSet<PathNode>();
        private int m_maxSearchRound = 3; //添加了允许寻路终点从离阻挡点的最大round

        /// <summary>
        /// Both ends are snapped with GetNearWalkableNode toward the start; missing or identical
        /// ends return false. On success RetracePath refills path; on failure path is left as it
        /// was.
        /// </summary>
        public bool FindPathAStar(int x0, int y0, int x1, int y1, ref List<V3> path, PathBlockTag blockTags = PathBlockTag.None)
        {
            PathNode startNode = GetNearWalkableNode(x0, y0, x0, y0, blockTags);
            PathNode endNode = GetNearWalkableNode(x1, y1, x0, y0, blockTags);

            if (startNode == null || endNode == null || startNode == endNode)
            {
                return false;
            }

            openSet.Clear();
            openHashSet.Clear();
            closedSet.Clear();
            openSet.Add(startNode);
            openHashSet.Add(startNode);

            PathNode currNode = null, node2Detect;
            int findCount = 0;
            while (openSet.Count > 0)
            {
                currNode = openSet[0];
                int iExtra = 0;
                int cost = 0;
                for (int i = 0, iMax = openSet.Count; i < iMax; i++)
                {
                    node2Detect = openSet[i];
                    int newCost = node2Detect.hCost + node2Detect.gCost;
                    int currCost = currNode.hCost + currNode.gCost;
                    if (newCost < currCost || newCost == currCost && node2Detect.hCost < currNode.hCost)
                    {
                        if (node2Detect.x != currNode.x && node2Detect.y != currNode.y
                        )
                        {
                            currNode = node2Detect;
                            iExtra = i;
                        }
                    }
                }

                openSet.RemoveAt(iExtra);
                openHashSet.Remove(currNode);
                closedSet.Add(currNode);

                // The goal is matched by coordinates, so the off-grid sentinel used by
                // GetAllWalkableNode never matches and the search closes every reachable tile.
                if (endNode.x == currNode.x && endNode.y == currNode.y)
                {
                    RetracePath(startNode, currNode, ref path);
                    if (findCount > 600 && LogicUtil.IsShowLog)
                        LogicUtil.LogWarning("寻路成功，寻路量过大(阈值600)：{0} ({1},{2})=>({3},{4})", findCount, x0, y0, x1, y1);
                    return true;
                }

                int newX, newY;
                //八个方向遍历
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        if (x == 0 && y == 0)
                            continue;

                        newX = currNode.x + x;
                        newY = currNode.y + y;

                        if (newX >= 0 && newY >= 0 && newX < m_sizeX && newY < m_sizeY)
                        {
                            node2Detect = m_mapGrids[newX, newY];
                            if ((node2Detect.state == PathNodeState.Empty && (node2Detect.blockTags & blockTags) == 0))  //修改成非阻塞状态才认为可走，从任意方向进入：可到达
                            {
                                //过滤对角线
                                PathNode adjacentNode1 = m_mapGrids[node2Detect.x, currNode.y];
                                // A diagonal step needs both orthogonal tiles it passes between to
                                // be walkable; for a straight step these are the current tile and
                                // the target itself.
                                PathNode adjacentNode2 = m_mapGrids[currNode.x, node2Detect.y];
                                if (adjacentNode1 != null && (adjacentNode1.state != PathNodeState.Empty || (adjacentNode1.blockTags & blockTags) != 0))
                                    continue;
                                if (adjacentNode2 != null && (adjacentNode2.state != PathNodeState.Empty || (adjacentNode2.blockTags & blockTags) != 0))
                                    continue;

                                if (!closedSet.Contains(node2Detect))  //修改成从闭集合中搜索元素
                                {
                                    // Every step costs 1, diagonals included; hCost is Manhattan
                                    // distance, e.g. tile (2, 5) toward goal (6, 2) gets 7.
                                    int newCost = currNode.gCost + 1;
                                    if (newCost < node2Detect.gCost || !openHashSet.Contains(node2Detect))  //修改成从开集合中搜索元素
                                    {
                                        node2Detect.gCost = newCost;
                                        node2Detect.hCost = Math.Abs(node2Detect.x - endNode.x) + Math.Abs(node2Detect.y - endNode.y);
                                        node2Detect.parentNode = currNode;
                                        if (!openHashSet.Contains(node2Detect))  //修改成从开集合中搜索元素
                                        {
                                            openSet.Add(node2Detect);
                                            openHashSet.Add(node2Detect);  //修改成使用开集合
                                            ++findCount;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (findCount > 600 && LogicUtil.IsShowLog)
                LogicUtil.LogWarning("寻路失败，寻路量过大(阈值600)：{0} ({1},{2})=>({3},{4})", findCount, x0, y0, x1, y1);

            return false;
        }

        //获取尽可能远的可行走结点
        public HashSet<PathNode> GetAllWalkableNode(int x0, int y0)
        {
            var path = new List<V3>();
            FindPathAStar(x0, y0, 999999, 999999, ref path);
            return closedSet;
        }

        /// <summary>
        /// Walks parent links from the goal and adds a tile whenever the step direction changes, so
        /// the goal and turning tiles become waypoints and the start never does. Tile x maps to
        /// minPoint.x + tileSize/2 + tileSize*x (tile 3, size 2, min 0 gives 7), y to z the same
        /// way. The list is then reversed.
        /// </summary>
        private void RetracePath(PathNode startNode, PathNode endNode, ref List<V3> path)
        {
            path.Clear();
            int iDirX = 0, iDirY = 0, iNewDirX,iNewDirY;
            PathNode node = endNode;

            while (node.x != startNode.x || node.y != startNode.y)
            {
                iNewDirX = node.parentNode.x - node.x;
                iNewDirY = node.parentNode.y - node.y;
                if (iDirX != iNewDirX || iDirY != iNewDirY)
                {
                    path.Add(new V3(m_minPoint.x + m_tileSize / 2 + m_tileSize * node.x, 0,
                        m_minPoint.z + m_tileSize / 2 + m_tileSize * node.y));
                }

                iDirX = iNewDirX;
                iDirY = iNewDirY;
                node = node.parentNode;
            }
            int iPathCount = path.Count;
            int iHalf = iPathCount/2;
            for (int i = 0; i < iHalf; i++)
            {
                V3 v = path[i];
                path[i] = path[iPathCount - 1 - i];
                path[iPathCount - 1 - i] = v;
            }
        }

        private PathNode GetNode(int x, int y)
        {
            if (x < 0 || y < 0 || x >= m_sizeX || y >= m_sizeY)
                return null;
            return m_mapGrids[x, y];
        }

        /// <summary>
        /// Returns (x1, y1) if walkable; otherwise, searching squares of radius 1 to 3, the
        /// walkable tile nearest (x0, y0) by Manhattan distance from the first radius that has any.
        /// Out-of-range input or nothing within 3 gives null.
        /// </summary>
        public PathNode GetNearWalkableNode(int x1, int y1, int x0, int y0, PathBlockTag blockTags = PathBlockTag.None)
        {
            PathNode node1 = null;
            // The sentinel becomes a fresh off-grid Empty node, which the walkability check below
            // returns as is.
            if (x1 == 999999 && y1 == 999999) //GetAllWalkableNode的伪参数
            {
                node1 = new PathNode(x1, y1, PathNodeState.Empty);
            }
            else
            {
                node1 = GetNode(x1, y1);
            }
            PathNode node0 = GetNode(x0, y0);
            if (node1 == null || node0 == null)
                return null;

            if (node1 != null && (node1.state == PathNodeState.Empty && (node1.blockTags & blockTags) == 0))  //修改成非阻塞状态才认为可走，从任意方向进入：可到达
            {
                return node1;
            }
            int newX, newY, newCost;
            int minCost = 0;
            PathNode node2, minNode = null;
            for (int m = 1; m <= m_maxSearchRound; m++)
            {
                for (int x = -m; x <= m; x++)
                {
                    for (int y = -m; y <= m; y++)
                    {
                        if (x == 0 && y == 0)
                            continue;

                        newX = node1.x + x;
                        newY = node1.y + y;

                        if (newX >= 0 && newY >= 0 && newX < m_sizeX && newY < m_sizeY)
                        {
                            node2 = m_mapGrids[newX, newY];
                            if (node2.state == PathNodeState.Empty && (node2.blockTags & blockTags) == 0)  //修改成非阻塞状态才认为可走，从任意方向进入：可到达
                            {
                                newCost = Math.Abs(node2.x - node0.x) + Math.Abs(node2.y - node0.y);
                                if (minCost == 0 || newCost < minCost)
                                {
                                    minNode = node2;
                                    minCost = newCost;
                                }
                            }
                        }
                    }
                }

                if (minNode != null)  //找到最近的某个可通路，返回
                    return minNode;
            }

            return minNode;
        }

        /// <summary>
        /// Only in-range Empty tiles take dynamic bits; setting a bit already present is logged but
        /// still applied, leaving the bits unchanged.
        /// </summary>
        public void AddBlockTags(int x, int y, PathBlockTag blockTags)
        {
            if (x < 0 || y < 0 || x >= m_sizeX || y >= m_sizeY)
                return;

            PathNode node = m_mapGrids[x, y];
            if (node.state != PathNodeState.Empty) //地图阻挡的不能再设置动态阻挡
                return;

            if ((node.blockTags & blockTags) != 0)
            {
                LogicUtil.LogError("重复设置了BlockTag:[{0},{1}] {2}", x, y, blockTags);
            }
            node.blockTags |= blockTags;
        }

        /// <summary>
        /// Clears only the given bits, e.g. 0b0110 with mask 0b0010 leaves 0b0100; statically
        /// blocked tiles are skipped, as in AddBlockTags.
        /// </summary>
        public void RemoveBlockTags(int x, int y, PathBlockTag blockTags)
        {
            if (x < 0 || y < 0 || x >= m_sizeX || y >= m_sizeY)
                return;

            PathNode node = m_mapGrids[x, y];
            if (node.state != PathNodeState.Empty) //地图阻挡的不能再设置动态阻挡
                return;

            //清除该tag
            node.blockTags = (PathBlockTag)((int)node.blockTags & ~(int)blockTags);
        }
    }
}
