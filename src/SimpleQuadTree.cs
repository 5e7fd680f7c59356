/*
 * A spatial index that stores each item in every deepest-level cell its box overlaps, creating the
 * four-way splits only when an item reaches them. Find descends only into children whose box
 * overlaps the query and collects all items held by the nodes it visits. Results are candidates:
 * items are not tested against the query box, and an item spanning several leaves the query
 * reaches comes back once per leaf.
 */
using System.Collections.Generic;

using Logic;

internal class QuadTreeNode<T>
{
    public AABB aabb;
    public List<T> dataList;
    public List<AABB> aabbList;
    public QuadTreeNode<T>[] childList;

    public QuadTreeNode(AABB aabb)
    {
        this.aabb = aabb;
        this.childList = null;
        this.dataList = new List<T>();
        this.aabbList = new List<AABB>();
    }
}

internal class SimpleQuadTree<T>
{
    private int mMaxDeep;
    private QuadTreeNode<T> mRoot;
    public SimpleQuadTree(AABB maxAABB, int maxDeep)
    {
        this.mMaxDeep = maxDeep;
        this.mRoot = new QuadTreeNode<T>(maxAABB);
    }

    void Add(QuadTreeNode<T> node, T data, AABB aabb, int deep)
    {
        // The root is depth 1, so maxDeep 3 stores items in depth-3 nodes (16 cells), and maxDeep
        // 1 or less stores everything in the root.
        if (deep < mMaxDeep)
        {
            if (node.childList == null)
            {
                AABB nodeAABB = node.aabb;
                V3 center = nodeAABB.Center;
                V3 halfExtent = nodeAABB.Extent * 0.5;
                node.childList = new QuadTreeNode<T>[4];
                // Each child is built around the parent's center shifted by half its extent in x
                // and z, with half the extent, in the order -x-z, +x-z, -x+z, +x+z.
                node.childList[0] = new QuadTreeNode<T>(new AABB(center.x - halfExtent.x, center.z - halfExtent.z, halfExtent.x, halfExtent.z));
                node.childList[1] = new QuadTreeNode<T>(new AABB(center.x + halfExtent.x, center.z - halfExtent.z, halfExtent.x, halfExtent.z));
                node.childList[2] = new QuadTreeNode<T>(new AABB(center.x - halfExtent.x, center.z + halfExtent.z, halfExtent.x, halfExtent.z));
                node.childList[3] = new QuadTreeNode<T>(new AABB(center.x + halfExtent.x, center.z + halfExtent.z, halfExtent.x, halfExtent.z));
            }
            for (int i = 0; i < 4; ++i)
            {
                QuadTreeNode<T> child = node.childList[i];
                // An item overlapping several children is added to each of them.
                if (child.aabb.IsIntersect(aabb))
                {
                    Add(child, data, aabb, deep + 1);
                }
            }
        }
        else
        {
            node.dataList.Add(data);
            node.aabbList.Add(aabb);
        }
    }

    void Find(QuadTreeNode<T> node, AABB aabb, List<T> resultList)
    {
        // Only nodes at the deepest level hold data, so upper nodes add nothing here.
        if (node.dataList.Count > 0)
        {
            resultList.AddRange(node.dataList);
        }
        if (node.childList == null)
        {
            return;
        }
        for (int i = 0; i < 4; ++i)
        {
            if (node.childList[i].aabb.IsIntersect(aabb))
            {
                Find(node.childList[i], aabb, resultList);
            }
        }
    }

    public void Add(T data, AABB aabb)
    {
        Add(mRoot, data, aabb, 1);
    }

    public void Find(AABB aabb, List<T> resultList)
    {
        Find(mRoot, aabb, resultList);
    }
}
