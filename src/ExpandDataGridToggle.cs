/*
 * Animates a collapsible menu header. Awake caches the arrow icons, the sibling "Empty" object,
 * the parent ToggleGroup, the toggles under the sibling "menuItems" and the enclosing
 * LayoutElement. From these it derives a folded height (the header's own) and an unfolded height
 * (header plus every item plus 2). A header click flips m_viewFlag, and Update then grows or
 * shrinks LayoutElement.minHeight by m_speed each frame until it reaches the matching bound,
 * swapping the arrows and item visibility as it goes. Item clicks and the ShowTab methods report a
 * name through onTabClick. With no items, isSingle stops the animation and a header click reports
 * the header's own name instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ExpandDataGridToggle : MonoBehaviour
{
    /// <summary>
    /// Replaced in Awake and ResetMenu by the header RectTransform's height before any use.
    /// </summary>
    private float m_minHeight = 88;
    /// <summary>
    /// Divisor for the per-frame step, so a larger value gives more, smaller steps. It is read only
    /// when heights are computed, so a change takes effect at the next ResetMenu.
    /// </summary>
    public float factor = 10;

    private
        GameObject m_arrowUp,
            m_arrowDown,
            m_Parent,
            m_goEmpty;

    private ToggleGroup m_tgGroup;
    private Toggle[] m_tgArr;
    private Toggle m_tgFirst;
    private RectTransform[] m_rectTrans;
    private LayoutElement m_layoutElement;

    public event Action<string> onTabClick;

    private float m_maxHeight = 0;
    private float m_speed;
    private bool m_viewFlag = false;
    private Vector2[] m_OriginPos;
    private Vector2[] m_MovedPos;
    /// <summary>
    /// Set by Reset when there are no menu items; Update then does nothing, and a header click
    /// reports the header itself.
    /// </summary>
    private bool isSingle = false;

    public bool ViewFlag
    {
        get { return m_viewFlag; }
        set { m_viewFlag = value; }
    }

    private void Awake()
    {
        m_arrowUp = transform.Find("ArrowUp").gameObject;
        m_arrowDown = transform.Find("ArrowDown").gameObject;
        m_Parent = transform.parent.gameObject;
        m_goEmpty = m_Parent.transform.Find("Empty").gameObject;
        m_tgGroup = m_Parent.GetComponent<ToggleGroup>();
        m_tgArr = m_Parent.transform.Find("menuItems").GetComponentsInChildren<Toggle>(true);
        m_tgFirst = transform.GetComponent<Toggle>();
        m_layoutElement = transform.GetComponentInParent<LayoutElement>();

        m_rectTrans = new RectTransform[m_tgArr.Length];
        m_OriginPos = new Vector2[m_tgArr.Length];
        m_MovedPos = new Vector2[m_tgArr.Length];

        m_minHeight = transform.GetComponent<RectTransform>().sizeDelta.y;
        // m_maxHeight is added to here rather than assigned, so it starts from its field value.
        // Example: an 88-high header and three 60-high items give 0 + 88 + 180 + 2 = 270.
        m_maxHeight += m_minHeight;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            m_rectTrans[i] = m_tgArr[i].transform.GetComponent<RectTransform>();
            m_OriginPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, m_rectTrans[i].anchoredPosition.y);
            m_MovedPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, 0);
            m_maxHeight += m_rectTrans[i].sizeDelta.y;
        }

        m_maxHeight += 2;

        // The step is the height gap divided by factor, capped at 88 / 1.5 ≈ 58.67 per frame. With
        // 270 and 88 from above and factor 10, that is min(18.2, 58.67) = 18.2, so unfolding takes
        // 10 frames.
        if (m_tgArr != null && m_tgArr.Length > 0) m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, 88 / 1.5f);
        else m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, 88 / 1.5f);

        // Reset relies on the heights computed above and leaves the menu folded.
        Reset();

        UGUIClickHandler.Get(m_tgFirst, true).onPointerClick += OnClickToggleFirst;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            // Items named like the header get no handler, so a click on them never raises
            // onTabClick.
            if (m_tgArr[i].name != m_tgFirst.name)
            {
                UGUIClickHandler.Get(m_tgArr[i], true).onPointerClick += OnClickToggleArr;
            }
        }
    }

    private void Update()
    {
        if (m_tgFirst == null) return;
        if (isSingle) return;

        // Unfolding needs both the header toggle on and m_viewFlag set. The return keeps the fold
        // branch from also running in the same frame.
        if (m_tgFirst.isOn && m_viewFlag && m_layoutElement.minHeight < m_maxHeight)
        {
            m_arrowUp.TrySetActive(true);
            m_arrowDown.TrySetActive(false);
            m_goEmpty.TrySetActive(true);

            m_layoutElement.minHeight += m_speed;
            if (m_layoutElement.minHeight >= m_maxHeight)
            {
                m_layoutElement.minHeight = m_maxHeight;
            }
            for (int i = 0; i < m_tgArr.Length; i++)
            {
                if (m_tgArr[i].name != m_tgFirst.name)
                {
                    m_rectTrans[i].gameObject.TrySetActive(true);
                }
            }
            return;
        }
        else if (!m_viewFlag && m_layoutElement.minHeight > m_minHeight)
        {
            // Folding runs whenever m_viewFlag is clear, whatever the header toggle's state, and
            // stops once minHeight is back at m_minHeight.
            m_arrowUp.TrySetActive(false);
            m_arrowDown.TrySetActive(true);

            m_layoutElement.minHeight -= m_speed;
            if (m_layoutElement.minHeight <= m_minHeight)
            {
                m_layoutElement.minHeight = m_minHeight;
                // Empty stays visible until the fold has fully finished.
                m_goEmpty.TrySetActive(false);
            }
            for (int i = 0; i < m_tgArr.Length; i++)
            {
                if (m_tgArr[i].name != m_tgFirst.name)
                {
                    // Hides an item once its anchored y is at or above its height minus the folded
                    // height. For example, a 60-high item under an 88-high header is hidden at y
                    // >= -28.0001.
                    if (m_rectTrans[i].anchoredPosition.y >= (m_rectTrans[i].sizeDelta.y - m_minHeight - 0.0001f))
                    {
                        m_rectTrans[i].gameObject.TrySetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the cached items and heights after the menuItems children change, then folds the
    /// menu.
    /// </summary>
    public void ResetMenu()
    {
        m_tgArr = m_Parent.transform.Find("menuItems").GetComponentsInChildren<Toggle>(true);
        m_tgFirst = transform.GetComponent<Toggle>();
        m_layoutElement = transform.GetComponentInParent<LayoutElement>();

        m_rectTrans = new RectTransform[m_tgArr.Length];
        m_OriginPos = new Vector2[m_tgArr.Length];
        m_MovedPos = new Vector2[m_tgArr.Length];

        m_minHeight = transform.GetComponent<RectTransform>().sizeDelta.y;
        // Unlike Awake, this starts m_maxHeight afresh and adds 14. Example: an 88-high header and
        // three 60-high items give 88 + 14 + 180 + 2 = 284.
        m_maxHeight = m_minHeight + 14;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            m_rectTrans[i] = m_tgArr[i].transform.GetComponent<RectTransform>();
            m_OriginPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, m_rectTrans[i].anchoredPosition.y);
            m_MovedPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, 0);
            m_maxHeight += m_rectTrans[i].sizeDelta.y;
        }

        m_maxHeight += 2;

        if (m_tgArr != null && m_tgArr.Length > 0) m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, 88 / 1.5f);
        else m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, 88 / 1.5f);

        // Sizes Empty to 108 wide and 56 + 60 per item + 2 per gap high. Three items give 56 + 180
        // + 4 = 240; none gives 54.
        m_goEmpty.GetComponent<RectTransform>().sizeDelta = new Vector2(108, (56 + m_tgArr.Length * 60 + (m_tgArr.Length - 1) * 2));

        Reset();

        // Handlers are removed before being added on every call, so repeated rebuilds deliver one
        // onTabClick per click.
        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (m_tgArr[i].name != m_tgFirst.name)
            {
                var handler = UGUIClickHandler.Get(m_tgArr[i], true);
                handler.onPointerClick -= OnClickToggleArr;
                handler.onPointerClick += OnClickToggleArr;
            }
        }
    }

    /// <summary>
    /// Puts the menu in its folded state at once. Because the header toggle is turned off first,
    /// the lines below hide the up arrow and Empty, show the down arrow unless isSingle, and set
    /// minHeight to m_minHeight.
    /// </summary>
    public void Reset()
    {
        if (m_tgFirst == null) return;
        isSingle = m_tgArr == null || m_tgArr.Length == 0;
        m_viewFlag = false;
        m_tgFirst.isOn = false;
        m_arrowUp.TrySetActive(m_tgFirst.isOn && !isSingle);
        m_arrowDown.TrySetActive(!m_tgFirst.isOn && !isSingle);
        m_goEmpty.TrySetActive(m_tgFirst.isOn && !isSingle);
        m_layoutElement.minHeight = m_tgFirst.isOn ? m_maxHeight : m_minHeight;
    }

    public void OnClickToggleFirst(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only opening acts here; closing just clears the flag, and Update folds the menu over
        // later frames.
        m_viewFlag = !m_viewFlag;
        if (m_viewFlag)
        {
            m_tgFirst.isOn = true;
            if (isSingle)
            {
                if (onTabClick != null) onTabClick(target.name);
            }
            else
            {
                // Selects the item at index 0 of m_tgArr and reports its name.
                ShowTab(0);
            }
        }
    }

    private void OnClickToggleArr(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (onTabClick != null) onTabClick(target.name);
    }

    /// <summary>
    /// Turns on only the toggle at index, turns the others off, then reports its name. An index
    /// past the end does nothing.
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
    /// Folds and clears the selection, then reopens on the first non-header item whose name
    /// matches. onTabClick is raised with tabName whether or not a match was found, so the default
    /// call reports an empty name with the menu folded.
    /// </summary>
    public void ShowTab(string tabName = "")
    {
        m_viewFlag = false;
        m_tgFirst.isOn = false;
        m_tgGroup.SetAllTogglesOff();

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (m_tgArr[i].name != m_tgFirst.name && m_tgArr[i].name == tabName)
            {
                m_viewFlag = true;
                m_tgArr[i].isOn = true;
                m_tgFirst.isOn = true;
                break;
            }
        }

        if (onTabClick != null) onTabClick(tabName);
    }

    /// <summary>
    /// Deactivates every non-header item without touching heights or m_viewFlag; a later unfold in
    /// Update reactivates them.
    /// </summary>
    public void HideToggle()
    {
        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (m_tgArr[i].name != m_tgFirst.name)
            {
                m_tgArr[i].gameObject.TrySetActive(false);
            }
        }
    }
}
