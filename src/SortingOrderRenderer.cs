using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives the Canvas and the renderers (particle effects, models) on its object the sorting order
/// of the object's place in the UI tree, so that they draw in the same order as the UI around
/// them: RebuildAll numbers every live instance in hierarchy order (root layer first, later
/// siblings higher). A ForceOrder other than int.MaxValue is used as it is instead.
/// </summary>
public class SortingOrderRenderer : MonoBehaviour
{
    private static readonly List<SortingOrderRenderer> msAll = new List<SortingOrderRenderer>();

    /// <summary>
    /// int.MaxValue means no forced order.
    /// </summary>
    public int ForceOrder = int.MaxValue;

    /// <summary>
    /// Set to ask for a RebuildAll on the next frame, e.g. after the object was moved in the tree.
    /// </summary>
    public bool ForceRebuildAll;

    private int m_order;

    /// <summary>
    /// The order given by the last rebuild (or ForceOrder).
    /// </summary>
    public int Order
    {
        get { return ForceOrder != int.MaxValue ? ForceOrder : m_order; }
    }

    private void Awake()
    {
        msAll.Add(this);
    }

    private void OnDestroy()
    {
        msAll.Remove(this);
    }

    private void LateUpdate()
    {
        if (ForceRebuildAll)
        {
            ForceRebuildAll = false;
            RebuildAll();
        }
    }

    public static void RebuildAll()
    {
        List<KeyValuePair<List<int>, SortingOrderRenderer>> keyed = new List<KeyValuePair<List<int>, SortingOrderRenderer>>();
        for (int i = msAll.Count - 1; i >= 0; i--)
        {
            SortingOrderRenderer sor = msAll[i];
            if (sor == null)
            {
                msAll.RemoveAt(i);
                continue;
            }
            keyed.Add(new KeyValuePair<List<int>, SortingOrderRenderer>(HierarchyKey(sor.transform), sor));
        }
        keyed.Sort((a, b) => CompareKey(a.Key, b.Key));
        int order = 0;
        for (int i = 0; i < keyed.Count; i++)
        {
            SortingOrderRenderer sor = keyed[i].Value;
            sor.m_order = ++order;
            sor.Apply();
        }
    }

    private void Apply()
    {
        int order = Order;
        Canvas[] canvases = GetComponents<Canvas>();
        for (int i = 0; i < canvases.Length; i++)
        {
            canvases[i].overrideSorting = true;
            canvases[i].sortingOrder = order;
        }
        // Renderers below another SortingOrderRenderer get that one's order.
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            if (Owner(renderers[i].transform) == this)
            {
                renderers[i].sortingOrder = order;
            }
        }
    }

    private static SortingOrderRenderer Owner(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            for (int i = 0; i < msAll.Count; i++)
            {
                if (msAll[i] != null && msAll[i].transform == t)
                {
                    return msAll[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sibling indices from the root down: comparing two keys gives their drawing order.
    /// </summary>
    private static List<int> HierarchyKey(Transform t)
    {
        List<int> key = new List<int>();
        for (; t != null; t = t.parent)
        {
            key.Insert(0, t.GetSiblingIndex());
        }
        return key;
    }

    private static int CompareKey(List<int> a, List<int> b)
    {
        int n = Mathf.Min(a.Count, b.Count);
        for (int i = 0; i < n; i++)
        {
            if (a[i] != b[i])
            {
                return a[i].CompareTo(b[i]);
            }
        }
        // A parent draws before its children.
        return a.Count.CompareTo(b.Count);
    }
}
