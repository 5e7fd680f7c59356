/*
 * Animates a collapsible group of toggles in which the header toggle and the item toggles are all
 * children of one parent. As the group's LayoutElement.minHeight grows or shrinks by m_speed per
 * frame in Update, the items slide along y with it. Awake records each toggle's start position and
 * a folded position at y = 0, and derives the unfolded height from the summed toggle heights. A
 * header click flips m_viewFlag and selects the first toggle; item clicks and ShowTab report names
 * through onTabClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExpandToggle : MonoBehaviour
{
    /// <summary>
    /// Setting this recomputes m_speed from the cached heights and m_rectTrans[0], so it must only
    /// be set after Awake has run.
    /// </summary>
    public float Factor
    {
        get { return factor; }
        set
        {
            factor = value;
            m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, m_rectTrans[0].sizeDelta.y / 1.5f);
        }
    }

    private float factor = 10;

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

    private float m_minHeight;
    private float m_maxHeight = 0;
    private float m_speed;
    private bool m_viewFlag = false;
    private Vector2[] m_OriginPos;
    private Vector2[] m_MovedPos;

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
        m_tgFirst = transform.GetComponent<Toggle>();
        // This searches the whole parent, so the header's own Toggle is in the array too; that is
        // why later loops skip toggles named like the header.
        m_tgArr = m_Parent.GetComponentsInChildren<Toggle>(true);
        m_layoutElement = transform.GetComponentInParent<LayoutElement>();

        m_rectTrans = new RectTransform[m_tgArr.Length];
        m_OriginPos = new Vector2[m_tgArr.Length];
        m_MovedPos = new Vector2[m_tgArr.Length];

        m_minHeight = transform.GetComponent<RectTransform>().sizeDelta.y;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            m_rectTrans[i] = m_tgArr[i].transform.GetComponent<RectTransform>();
            m_OriginPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, m_rectTrans[i].anchoredPosition.y);
            m_MovedPos[i] = new Vector2(m_rectTrans[i].anchoredPosition.x, 0);
            // The sum includes the header's own height. Example: a 60-high header and three
            // 60-high items give 240 + 2 = 242, with m_minHeight at 60.
            m_maxHeight += m_rectTrans[i].sizeDelta.y;
        }

        m_maxHeight += 2;

        // The step is capped at two thirds of the first found toggle's height. With the numbers
        // above, that is min(182 / 10, 60 / 1.5) = min(18.2, 40) = 18.2.
        m_speed = Mathf.Min((m_maxHeight - m_minHeight) / factor, m_rectTrans[0].sizeDelta.y / 1.5f);

        Reset();

        UGUIClickHandler.Get(m_tgFirst, true).onPointerClick += OnClickToggleFirst;

        for (int i = 0; i < m_tgArr.Length; i++)
        {
            if (m_tgArr[i].name != m_tgFirst.name)
            {
                UGUIClickHandler.Get(m_tgArr[i], true).onPointerClick += OnClickToggleArr;
            }
        }
    }

    private void Update()
    {
        if (m_tgFirst == null) return;

        // Each unfolding frame raises minHeight and moves every item down by the same step, so the
        // items track the growing area. The return skips the fold branch.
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
                    // Moving down is clamped at the recorded start y, so each tab comes to rest
                    // at its layout position.
                    float _posY = Mathf.Max(m_rectTrans[i].anchoredPosition.y - m_speed, m_OriginPos[i].y);
                    if (_posY >= m_OriginPos[i].y)
                    {
                        m_rectTrans[i].anchoredPosition = new Vector2(m_rectTrans[i].anchoredPosition.x, _posY);
                    }
                    m_rectTrans[i].gameObject.TrySetActive(true);
                }
            }
            return;
        }
        else if (!m_viewFlag && m_layoutElement.minHeight > m_minHeight)
        {
            m_arrowUp.TrySetActive(false);
            m_arrowDown.TrySetActive(true);

            // Folding runs while m_viewFlag is clear, even if the header toggle is still on.
            m_layoutElement.minHeight -= m_speed;
            if (m_layoutElement.minHeight <= m_minHeight)
            {
                m_layoutElement.minHeight = m_minHeight;
                m_goEmpty.TrySetActive(false);
            }
            for (int i = 0; i < m_tgArr.Length; i++)
            {
                if (m_tgArr[i].name != m_tgFirst.name)
                {
                    float _posY = Mathf.Min(m_rectTrans[i].anchoredPosition.y + m_speed, m_MovedPos[i].y);
                    // Moving up is clamped at y = 0, the recorded folded position.
                    if (_posY <= m_MovedPos[i].y)
                    {
                        m_rectTrans[i].anchoredPosition = new Vector2(m_rectTrans[i].anchoredPosition.x, _posY);
                    }
                    // An item is hidden once it is back near its folded position. With a 60-high
                    // item and a 60-high header, the test is y >= -0.0001, which is true at y = 0.
                    if (m_rectTrans[i].anchoredPosition.y >= (m_rectTrans[i].sizeDelta.y - m_minHeight - 0.0001f))
                    {
                        m_rectTrans[i].gameObject.TrySetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the folded state at once: header off, down arrow shown, up arrow and Empty hidden,
    /// minHeight at m_minHeight. Item positions are left where they are.
    /// </summary>
    public void Reset()
    {
        if (m_tgFirst == null) return;
        m_viewFlag = false;
        m_tgFirst.isOn = false;
        m_arrowUp.TrySetActive(m_tgFirst.isOn);
        m_arrowDown.TrySetActive(!m_tgFirst.isOn);
        m_goEmpty.TrySetActive(m_tgFirst.isOn);
        m_layoutElement.minHeight = m_tgFirst.isOn ? m_maxHeight : m_minHeight;
    }

    private void OnClickToggleFirst(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only opening acts here; closing clears the flag, and Update folds over later frames.
        m_viewFlag = !m_viewFlag;
        if (m_viewFlag)
        {
            // Index 0 is the first toggle found under the parent, which can be the header's own
            // toggle, since the array includes it.
            ShowTab(0);
        }
    }

    private void OnClickToggleArr(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (onTabClick != null) onTabClick(target.name);
    }

    /// <summary>
    /// Turns on only the toggle at index, turns the rest off, and reports its name. An index past
    /// the end does nothing.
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
    /// Clears the selection and the fold flag, then reopens on the first non-header toggle of that
    /// name. onTabClick gets tabName even when nothing matched.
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
    /// Deactivates every non-header toggle without changing heights; the next unfold in Update
    /// reactivates them.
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
