using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// List view on a layout object (usually a ScrollRect's content): one item render per entry of
/// Data, each a copy of the template given to SetItemRender with the ItemRender subclass added to
/// it. The template itself stays hidden. Clicking a render selects it (unless useClickEvent is
/// off); selecting another index raises onItemSelected with that entry.
/// </summary>
public class DataGrid : MonoBehaviour
{
    /// <summary>
    /// Setting Data selects the first entry.
    /// </summary>
    public bool autoSelectFirst = true;
    /// <summary>
    /// Off: clicks on the renders select nothing.
    /// </summary>
    public bool useClickEvent = true;
    /// <summary>
    /// On: renders left over by a shorter Data are kept hidden for reuse instead of destroyed.
    /// </summary>
    public bool useLoopItems;

    /// <summary>
    /// Raised with the selected entry, or with null when the selection is cleared: by
    /// ClearSelectedData, or by new Data that selects nothing (empty, or no autoSelectFirst).
    /// </summary>
    public event Action<object> onItemSelected;

    private GameObject m_template;
    private Type m_renderType;
    private object[] m_data = new object[0];
    private readonly List<ItemRender> m_itemRenders = new List<ItemRender>();
    private readonly List<ItemRender> m_pool = new List<ItemRender>();
    private int m_selectedIndex = -1;
    private ScrollRect m_scrollRect;

    /// <summary>
    /// One render per Data entry, in Data order.
    /// </summary>
    public List<ItemRender> ItemRenders
    {
        get { return m_itemRenders; }
    }

    public object[] Data
    {
        get { return m_data; }
        set
        {
            SetData(value);
            m_selectedIndex = -1;
            if (autoSelectFirst && m_data.Length > 0)
            {
                Select(0);
            }
            else
            {
                ClearSelectedData();
            }
        }
    }

    /// <summary>
    /// Index of the selected entry, -1 for none.
    /// </summary>
    public int SeletedIndex
    {
        get { return m_selectedIndex; }
    }

    /// <summary>
    /// Horizontal scroll position of the grid's ScrollRect, 0 (left) to 1 (right).
    /// </summary>
    public float horizonPos
    {
        get { return ScrollRect != null ? ScrollRect.horizontalNormalizedPosition : 0f; }
        set
        {
            if (ScrollRect != null)
            {
                ScrollRect.horizontalNormalizedPosition = value;
            }
        }
    }

    private ScrollRect ScrollRect
    {
        get
        {
            // The nearest ScrollRect above the grid; a grid outside a scroll view has none.
            for (Transform t = transform; m_scrollRect == null && t != null; t = t.parent)
            {
                ScrollRect[] found = t.GetComponents<ScrollRect>();
                if (found.Length > 0)
                {
                    m_scrollRect = found[0];
                }
            }
            return m_scrollRect;
        }
    }

    public void SetItemRender(GameObject template, Type renderType)
    {
        m_template = template;
        m_renderType = renderType;
        template.SetActive(false);
    }

    public void SetItemRender(Transform template, Type renderType)
    {
        SetItemRender(template.gameObject, renderType);
    }

    public T SelectedData<T>()
    {
        if (m_selectedIndex < 0 || m_selectedIndex >= m_data.Length)
        {
            return default(T);
        }
        return m_data[m_selectedIndex] is T ? (T)m_data[m_selectedIndex] : default(T);
    }

    /// <summary>
    /// Selects an index; only a change of index raises onItemSelected.
    /// </summary>
    public void Select(int index)
    {
        if (index < 0 || index >= m_data.Length || index == m_selectedIndex)
        {
            return;
        }
        m_selectedIndex = index;
        UpdateSelectedState();
        if (onItemSelected != null)
        {
            onItemSelected(m_data[index]);
        }
    }

    /// <summary>
    /// Selects the entry equal to data.
    /// </summary>
    public void Select(object data)
    {
        Select(Array.IndexOf(m_data, data));
    }

    /// <summary>
    /// Forgets the selection and raises onItemSelected with null; the next Select of any index
    /// raises it again.
    /// </summary>
    public void ClearSelectedData()
    {
        m_selectedIndex = -1;
        UpdateSelectedState();
        if (onItemSelected != null)
        {
            onItemSelected(null);
        }
    }

    /// <summary>
    /// New Data that keeps the selected index (the last entry when the list got shorter), for
    /// lists refreshed while the player is looking at one entry. onItemSelected is raised again.
    /// </summary>
    public void KeepSeletedSetData(object[] data)
    {
        int index = m_selectedIndex;
        SetData(data);
        m_selectedIndex = -1;
        if (index >= m_data.Length)
        {
            index = m_data.Length - 1;
        }
        if (index < 0 && autoSelectFirst)
        {
            index = 0;
        }
        if (index >= 0 && index < m_data.Length)
        {
            Select(index);
        }
        else
        {
            ClearSelectedData();
        }
    }

    /// <summary>
    /// Draws every render again from the current Data, e.g. after the entries changed in place.
    /// </summary>
    public void UpdateData()
    {
        for (int i = 0; i < m_itemRenders.Count; i++)
        {
            m_itemRenders[i].SetData(m_data[i]);
        }
    }

    /// <summary>
    /// Rebuilds the renders from the current Data, keeping the selection.
    /// </summary>
    public void Refresh()
    {
        SetData(m_data);
        UpdateSelectedState();
    }

    /// <summary>
    /// Scrolls so that the entry at index is at the start (top, or left for a horizontal list);
    /// with tween the scroll takes a moment.
    /// </summary>
    public void ResetScrollPosition(int index, bool tween)
    {
        ScrollRect sr = ScrollRect;
        if (sr == null)
        {
            return;
        }
        float pos = GetNormalizedPosition(index);
        Vector2 target = sr.vertical && !sr.horizontal ? new Vector2(sr.horizontalNormalizedPosition, 1f - pos) : new Vector2(pos, sr.verticalNormalizedPosition);
        if (tween)
        {
            DG.Tweening.DOTween.To(() => new Vector2(sr.horizontalNormalizedPosition, sr.verticalNormalizedPosition), v =>
            {
                sr.horizontalNormalizedPosition = v.x;
                sr.verticalNormalizedPosition = v.y;
            }, target, 0.3f);
        }
        else
        {
            sr.horizontalNormalizedPosition = target.x;
            sr.verticalNormalizedPosition = target.y;
        }
    }

    /// <summary>
    /// Scrolls at once so that the entry at index is the first one in view.
    /// </summary>
    public void ShowItemOnTop(int index)
    {
        ResetScrollPosition(index, false);
    }

    /// <summary>
    /// Scroll position (0 = start, 1 = end) that brings the row or column of index to the start
    /// of the view, from the GridLayoutGroup's cells when there is one, else from the render sizes.
    /// </summary>
    private float GetNormalizedPosition(int index)
    {
        ScrollRect sr = ScrollRect;
        bool vertical = sr.vertical && !sr.horizontal;
        RectTransform content = transform as RectTransform;
        RectTransform view = sr.viewport != null ? sr.viewport : sr.transform as RectTransform;
        if (content == null || view == null || m_data.Length == 0)
        {
            return 0f;
        }
        float contentSize = vertical ? content.rect.height : content.rect.width;
        float viewSize = vertical ? view.rect.height : view.rect.width;
        float offset;
        GridLayoutGroup[] grids = GetComponents<GridLayoutGroup>();
        if (grids.Length > 0)
        {
            GridLayoutGroup grid = grids[0];
            int perLine = grid.constraint == GridLayoutGroup.Constraint.Flexible ? 1 : Mathf.Max(1, grid.constraintCount);
            float step = vertical ? grid.cellSize.y + grid.spacing.y : grid.cellSize.x + grid.spacing.x;
            offset = (index / perLine) * step;
        }
        else
        {
            offset = 0f;
            for (int i = 0; i < index && i < m_itemRenders.Count; i++)
            {
                offset += vertical ? m_itemRenders[i].m_tran.rect.height : m_itemRenders[i].m_tran.rect.width;
            }
        }
        float range = contentSize - viewSize;
        if (range <= 0f)
        {
            // Everything fits: position by index instead, the first entry at the start.
            return m_data.Length > 1 ? Mathf.Clamp01((float)index / (m_data.Length - 1)) : 0f;
        }
        return Mathf.Clamp01(offset / range);
    }

    private void SetData(object[] data)
    {
        m_data = data ?? new object[0];
        // Renders are reused in order; new ones are copies of the template.
        while (m_itemRenders.Count < m_data.Length)
        {
            m_itemRenders.Add(CreateRender());
        }
        while (m_itemRenders.Count > m_data.Length)
        {
            ItemRender render = m_itemRenders[m_itemRenders.Count - 1];
            m_itemRenders.RemoveAt(m_itemRenders.Count - 1);
            if (useLoopItems)
            {
                render.gameObject.SetActive(false);
                m_pool.Add(render);
            }
            else
            {
                Destroy(render.gameObject);
            }
        }
        for (int i = 0; i < m_itemRenders.Count; i++)
        {
            ItemRender render = m_itemRenders[i];
            render.gameObject.SetActive(true);
            render.transform.SetSiblingIndex(m_template.transform.GetSiblingIndex() + 1 + i);
            render.SetData(m_data[i]);
        }
    }

    private ItemRender CreateRender()
    {
        if (m_pool.Count > 0)
        {
            ItemRender pooled = m_pool[m_pool.Count - 1];
            m_pool.RemoveAt(m_pool.Count - 1);
            return pooled;
        }
        GameObject go = Instantiate(m_template);
        // The copies go under the grid, wherever the template lies (beside the grid, or a prefab with no parent).
        go.transform.SetParent(transform, false);
        go.SetActive(true);
        ItemRender render = go.AddComponent(m_renderType) as ItemRender;
        // Under a hidden grid (the battle room's skin tab) the engine wakes the render only when it
        // shows; it is woken now so that it takes its data (renders' Awake may run twice).
        if (!go.activeInHierarchy)
            render.Awake();
        render.m_owner = this;
        UGUIClickHandler.Get(go).onPointerClick += OnRenderClick;
        return render;
    }

    private void OnRenderClick(GameObject target, PointerEventData eventData)
    {
        if (!useClickEvent)
        {
            return;
        }
        for (int i = 0; i < m_itemRenders.Count; i++)
        {
            if (m_itemRenders[i].gameObject == target)
            {
                Select(i);
                return;
            }
        }
    }

    /// <summary>
    /// A render that is a Toggle shows whether it is the selected one.
    /// </summary>
    private void UpdateSelectedState()
    {
        for (int i = 0; i < m_itemRenders.Count; i++)
        {
            Toggle[] toggles = m_itemRenders[i].GetComponents<Toggle>();
            if (toggles.Length > 0)
            {
                toggles[0].isOn = i == m_selectedIndex;
            }
        }
    }
}
