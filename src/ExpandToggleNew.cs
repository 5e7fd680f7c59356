/*
 * Animates one expandable section of a vertical list. Its LayoutElement.minHeight grows from the
 * header toggle's height to a height that fits the visible area, and a ScrollRect shows any items
 * that do not fit. Awake measures the grandparent's height, reserves header room and spacing for
 * every other LayoutElement under the parent, and adds one grid cell per item while it still fits.
 * Update steps minHeight by m_speed toward the bound chosen by m_viewFlag. A header click flips
 * that flag and selects the first item, while item clicks and ShowTab report names through
 * onTabClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExpandToggleNew : MonoBehaviour
{
    private GameObject m_goBg;

    private GameObject m_arrowUp;
    private GameObject m_arrowDown;

    private ToggleGroup m_tgGroup;
    private Toggle m_toggle;
    private Toggle[] m_tgArr;
    private ScrollRect m_scrollRect;
    private LayoutElement m_layoutElement;
    private LayoutElement[] m_tranArr;

    public event Action<string> onTabClick;

    private float m_displayArea;
    private float m_reserveArea;
    private float m_spacing;
    private float m_minHeight;
    private float m_maxHeight = 0;
    private float m_speed;
    private bool m_viewFlag = false;

    public bool ViewFlag
    {
        get { return m_viewFlag; }
        set { m_viewFlag = value; }
    }

    private void Awake()
    {
        m_goBg = transform.Find("bg").gameObject;
        m_arrowUp = transform.Find("Toggle/ArrowUp").gameObject;
        m_arrowDown = transform.Find("Toggle/ArrowDown").gameObject;
        m_tgGroup = transform.parent.GetComponent<ToggleGroup>();
        m_toggle = transform.Find("Toggle").GetComponent<Toggle>();
        m_tgArr = transform.Find("ScrollRect/content").GetComponentsInChildren<Toggle>(true);
        m_scrollRect = transform.Find("ScrollRect").GetComponent<ScrollRect>();
        m_layoutElement = transform.GetComponent<LayoutElement>();
        m_tranArr = transform.parent.GetComponentsInChildren<LayoutElement>(true);

        m_displayArea = transform.parent.parent.GetComponent<RectTransform>().rect.height;
        // Only LayoutElements under the parent whose name differs from this object's count toward
        // the reserved space.
        int _count = 0;
        for (int i = 0; i < m_tranArr.Length; i++)
        {
            if (m_tranArr[i].name != transform.name)
            {
                _count++;
            }
        }

        // Every counted section is reserved at this header's height plus the group spacing.
        // Example: a 600 display, three others, a 60-high header and spacing 10 give 180 reserved
        // and 30 spacing, leaving 390.
        m_reserveArea = _count * (m_toggle.GetComponent<RectTransform>().sizeDelta.y);
        m_spacing = _count * transform.parent.GetComponent<VerticalLayoutGroup>().spacing;

        m_minHeight = m_toggle.GetComponent<RectTransform>().sizeDelta.y;
        m_maxHeight = m_minHeight;

        var _height = transform.Find("ScrollRect/content").GetComponent<GridLayoutGroup>().cellSize.y;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            // Adds one cell height per item while the total stays within the room left. With the
            // 390 above and 80-high cells, heights go 60, 140, 220, 300, 380 and stop before 460,
            // however many items remain.
            if (m_maxHeight + _height <= m_displayArea - m_reserveArea - m_spacing)
            {
                m_maxHeight += _height;
                continue;
            }
            break;
        }
        // Unfolding takes ten frames: (380 - 60) / 10 = 32. When no cell fits, the step is 0 and
        // Update never animates, because minHeight already equals both bounds.
        m_speed = (m_maxHeight - m_minHeight) / 10;

        Reset();

        UGUIClickHandler.Get(m_toggle, true).onPointerClick += OnClickToggleFirst;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            UGUIClickHandler.Get(m_tgArr[i], true).onPointerClick += OnClickToggleArr;
        }
    }

    private void Update()
    {
        if (m_toggle == null) return;

        if (m_toggle.isOn && m_viewFlag && m_layoutElement.minHeight < m_maxHeight)
        {
            m_arrowUp.TrySetActive(true);
            m_arrowDown.TrySetActive(false);
            m_goBg.TrySetActive(true);

            m_layoutElement.minHeight += m_speed;
            if (m_layoutElement.minHeight >= m_maxHeight)
            {
                m_layoutElement.minHeight = m_maxHeight;
                return;
            }
        }
        else if (!m_viewFlag && m_layoutElement.minHeight > m_minHeight)
        {
            m_arrowUp.TrySetActive(false);
            m_arrowDown.TrySetActive(true);

            m_layoutElement.minHeight -= m_speed;
            if (m_layoutElement.minHeight <= m_minHeight)
            {
                m_layoutElement.minHeight = m_minHeight;
                m_goBg.TrySetActive(false);
                // When a fold finishes, the list scrolls back to its top, so the next unfold
                // starts at the first item.
                m_scrollRect.verticalNormalizedPosition = 1.0f;
            }
        }
    }

    /// <summary>
    /// Folds at once: header off, background and up arrow hidden, down arrow shown, list scrolled
    /// to the top, and minHeight at the header height.
    /// </summary>
    public void Reset()
    {
        if (m_toggle == null) return;
        m_viewFlag = false;
        m_toggle.isOn = false;
        m_goBg.TrySetActive(m_toggle.isOn);
        m_arrowUp.TrySetActive(m_toggle.isOn);
        m_arrowDown.TrySetActive(!m_toggle.isOn);
        m_scrollRect.verticalNormalizedPosition = 1.0f;
        m_layoutElement.minHeight = m_toggle.isOn ? m_maxHeight : m_minHeight;
    }

    private void OnClickToggleFirst(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only opening acts here; closing clears the flag, and Update folds over later frames.
        m_viewFlag = !m_viewFlag;
        if (m_viewFlag)
        {
            ShowTab(0);
        }
    }

    private void OnClickToggleArr(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (onTabClick != null) onTabClick(target.name);
    }

    /// <summary>
    /// Turns on only the item at index and reports its name; an index past the end does nothing.
    /// </summary>
    private void ShowTab(int index)
    {
        if (index >= m_tgArr.Length)
        {
            return;
        }

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (i == index)
            {
                m_tgArr[i].isOn = true;
            }
            else
            {
                m_tgArr[i].isOn = false;
            }
        }

        if (onTabClick != null) onTabClick(m_tgArr[index].name);
    }

    /// <summary>
    /// Clears the selection and folds, then reopens on the first item named tabName. onTabClick is
    /// raised with tabName even when no item matched.
    /// </summary>
    public void ShowTab(string tabName = "")
    {
        m_viewFlag = false;
        m_toggle.isOn = false;
        m_tgGroup.SetAllTogglesOff();

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (m_tgArr[i].name == tabName)
            {
                m_viewFlag = true;
                m_tgArr[i].isOn = true;
                m_toggle.isOn = true;
                break;
            }
        }

        if (onTabClick != null) onTabClick(tabName);
    }
}
