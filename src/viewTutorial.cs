/*
 * Drives a paged tutorial panel whose pages are children of a horizontal ScrollRect. The arrow
 * buttons, a horizontal swipe over SlideArea, and the numbered toggles each set a target page.
 * Update then scrolls the content toward that target a little each frame and snaps to it on
 * arrival. The arrow and toggle display are refreshed from the target page immediately, not when
 * scrolling ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class viewTutorial : BasePanel
{
    private Button m_btnPre;
    private Button m_btnNext;
    private Toggle[] m_tgArr;
    private ToggleGroup m_tgGroup;
    private ScrollRect m_scrollRect;

    /// <summary>
    /// Page count is taken from the children of pageGrid/content in Init; page numbers run from 1
    /// to this value.
    /// </summary>
    private int PAGE_NUM;
    private float speed;
    private float startX;
    /// <summary>
    /// mCurPage is the page the scroll has settled on, and mToPage is the requested page; they
    /// differ only while Update is animating.
    /// </summary>
    private int mCurPage = 1; //当前页
    private int mToPage = 1;
    public float horizonPos { get { return m_scrollRect.horizontalNormalizedPosition; } set { m_scrollRect.horizontalNormalizedPosition = value; } }

    public override void Init()
    {
        m_btnPre = m_tran.Find("btnPre").GetComponent<Button>();
        m_btnNext = m_tran.Find("btnNext").GetComponent<Button>();
        m_tgArr = m_tran.Find("toggleGrid").GetComponentsInChildren<Toggle>(true);
        m_tgGroup = m_tran.Find("toggleGrid").GetComponent<ToggleGroup>();
        m_scrollRect = m_tran.Find("pageGrid").GetComponent<ScrollRect>();

        PAGE_NUM = m_tran.Find("pageGrid/content").childCount;

        // With a single page the toggle row is hidden.
        ExtendFuncHelper.TrySetActive(m_tgGroup.gameObject, PAGE_NUM != 1);
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnPre, true).onPointerClick += OnClickBtnPre;
        UGUIClickHandler.Get(m_btnNext, true).onPointerClick += OnClickBtnNext;
        UGUIUpDownHandler.Get(m_tran.Find("SlideArea")).onPointerDown += OnPointerDown;
        UGUIUpDownHandler.Get(m_tran.Find("SlideArea")).onPointerUp += OnPointerUp;

        for (int i=0; i< m_tgArr.Length; i++)
        {
            UGUIClickHandler.Get(m_tgArr[i], true).onPointerClick += OnClickToggle;
        }
    }

    public override void OnShow()
    {
        mToPage = 1;

        UpdateArrow();
        UpdateToggle();
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {

    }

    public override void Update()
    {
        // Each frame moves one twentieth of the distance between the two pages. For example, with
        // 5 pages going from 1 to 2, the speed is 1/4/20 = 0.0125, so the position reaches 0.25
        // after 20 frames.
        if (IsOpen() && PAGE_NUM - 1 > 0 && mCurPage != mToPage)
        {
            speed = (mToPage - mCurPage) / ((float)PAGE_NUM - 1) / 20;
            horizonPos += speed;

            if (mCurPage < mToPage)
            {
                // Snapping to the exact target once it is reached or passed keeps float steps from
                // overshooting.
                if (horizonPos >= (mToPage - 1) / ((float)PAGE_NUM - 1))
                {
                    mCurPage = mToPage;
                    horizonPos = (mCurPage - 1) / ((float)PAGE_NUM - 1);
                }
            }
            else
            {
                if (horizonPos <= (mToPage - 1) / ((float)PAGE_NUM - 1))
                {
                    mCurPage = mToPage;
                    horizonPos = (mCurPage - 1) / ((float)PAGE_NUM - 1);
                }
            }
        }
    }

    private void OnClickBtnPre(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The check uses the settled page, so pressing during an animation steps from mCurPage,
        // not from the pending target.
        if (mCurPage <= 1)
            return;

        mToPage = mCurPage - 1;

        UpdateArrow();
        UpdateToggle();
    }

    private void OnClickBtnNext(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (mCurPage >= PAGE_NUM)
            return;

        mToPage = mCurPage + 1;

        UpdateArrow();
        UpdateToggle();
    }

    private void OnPointerDown(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        startX = eventData.position.x;
    }

    private void OnPointerUp(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A drag of 50 pixels or more is needed; dragging right goes back a page and dragging left
        // goes forward.
        if (eventData.position.x - startX >= 50)
            OnClickBtnPre(null, null);
        else if (startX - eventData.position.x >= 50)
            OnClickBtnNext(null, null);
    }

    private void OnClickToggle(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Each toggle's object name must be its 1-based page number.
        int ret = int.Parse(target.name);

        if (!m_tgArr[ret - 1].enabled)
            return;
        if (ret < 1 || ret > PAGE_NUM)
            return;

        mToPage = ret;

        UpdateArrow();
        UpdateToggle();
    }

    private void UpdateArrow()
    {
        // Arrows are hidden at the first and last target page.
        ExtendFuncHelper.TrySetActive(m_btnPre.gameObject, mToPage != 1);
        ExtendFuncHelper.TrySetActive(m_btnNext.gameObject, mToPage != PAGE_NUM);
    }

    private void UpdateToggle()
    {
        if (mToPage < 1 || mToPage > PAGE_NUM)
            return;

        m_tgGroup.SetAllTogglesOff();
        m_tgArr[mToPage - 1].isOn = true;
    }
}
