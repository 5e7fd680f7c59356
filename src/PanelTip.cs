/*
 * Shows a modal tip dialog with a title, a message, OK/Cancel/close buttons and an optional
 * countdown that ends in an automatic choice. Init caches child components and records the
 * prefab's default button labels and background size. InitEvent wires the buttons to handlers.
 * OnShow configures everything from the TipPanelParams at index 0. Update then ticks the countdown
 * through UpdateCountDownSec, and OnHide clears the state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelTip : BasePanel
{
    /// <summary>
    /// Each field is resolved by child path in Init, so renaming a prefab child makes Find return
    /// null and GetComponent throw.
    /// </summary>
    private Text m_txtTitle;
    private Text m_content;
    private RectTransform m_tranOk;
    private RectTransform m_tranCancel;
    private RectTransform m_tranBtnClose;
    private RectTransform m_tranBg;
    private Text m_txtOk;
    private Text m_txtCancel;
    private ScrollRect m_scrollRect;
    private Mask m_mask;
    private Image m_maskImage;

    /// <summary>
    /// Remaining countdown seconds; Update stops ticking once it reaches 0.
    /// </summary>
    private float m_countDownSec;
    private string m_strDefaultOk;
    private string m_strDefaultCancel;
    private Vector2 m_originSize;

    private TipPanelParams m_data;

    // 加载路径初始化
    public PanelTip()
    {
        // The prefab path and the preload entry use the same string and must change together.
        SetPanelPrefabPath("UI/Common/PanelTip");
        AddPreLoadRes("UI/Common/PanelTip", EResType.UI, 0);
    }

    // 初始化
    public override void Init()
    {
        m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        m_content = m_tran.Find("bg/tipDesc/txtContent").GetComponent<Text>();
        m_tranOk = m_tran.Find("bg/btnGroup/btnOK").GetComponent<RectTransform>();
        m_tranCancel = m_tran.Find("bg/btnGroup/btnCancel").GetComponent<RectTransform>();
        m_tranBtnClose = m_tran.Find("bg/btnClose").GetComponent<RectTransform>();
        m_tranBg = m_tran.Find("bg").GetComponent<RectTransform>();
        m_txtOk = m_tran.Find("bg/btnGroup/btnOK/Text").GetComponent<Text>();
        m_txtCancel = m_tran.Find("bg/btnGroup/btnCancel/Text").GetComponent<Text>();
        m_scrollRect = m_tran.Find("bg/tipDesc").GetComponent<ScrollRect>();
        m_mask = m_tran.Find("bg/tipDesc").GetComponent<Mask>();
        m_maskImage = m_tran.Find("bg/tipDesc").GetComponent<Image>();

        // These are captured before any OnShow alters them, so later shows can fall back to the
        // prefab defaults.
        m_strDefaultOk = m_txtOk.text;
        m_strDefaultCancel = m_txtCancel.text;
        m_originSize = m_tranBg.sizeDelta;
    }

    // 事件初始化
    public override void InitEvent()
    {
        // This needs the transforms cached in Init. The close button hides the panel directly and
        // never calls onCancel.
        UGUIClickHandler.Get(m_tranOk).onPointerClick += OnOkClick;
        UGUIClickHandler.Get(m_tranCancel).onPointerClick += OnCancelClick;
        UGUIClickHandler.Get(m_tranBtnClose).onPointerClick += HidePanel;
    }

    // 界面打开的时候调用一次
    public override void OnShow()
    {
        // Without valid params, m_data stays null, so OK and Cancel do nothing and no countdown
        // runs.
        if (!HasParams(1) || !(m_params[0] is TipPanelParams))
        {
            m_content.text = "";
            m_txtTitle.text = "信息提示";
            return;
        }

        m_data = m_params[0] as TipPanelParams;
        m_countDownSec = m_data.countDownSec;

        m_txtTitle.text = string.IsNullOrEmpty(m_data.title) ? "信息提示" : m_data.title;
        m_content.text = m_data.message;

        //单字体支持水平方向位置
        m_content.alignment = m_data.leftAlign ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
        m_content.rectTransform.pivot = new Vector2(0.5f, m_data.topAlign ? 1 : 0.5f);
        m_scrollRect.enabled = m_data.canScroll;
        m_mask.enabled = m_data.canScroll;
        m_maskImage.enabled = m_data.canScroll;
        m_tranCancel.gameObject.TrySetActive(m_data.showCancel);
        m_tranBtnClose.gameObject.TrySetActive(m_data.showCloseBtn);
        // Resets the scroll to the top so a previous message's position doesn't carry over.
        m_scrollRect.verticalNormalizedPosition = 1;
        // Only a null label falls back; an empty string is shown as empty.
        m_txtOk.text = m_data.okLabel ?? m_strDefaultOk;
        m_txtCancel.text = m_data.cancelLabel ?? m_strDefaultCancel;
        //panel尺寸
        m_tranBg.sizeDelta = new Vector2(m_data.width == 0 ? m_originSize.x : m_data.width, m_data.height == 0 ? m_originSize.y : m_data.height);

        // This shows the countdown before the first frame. With countDownType 1 and countDownSec
        // 0, OK fires immediately on show.
        UpdateCountDownSec();
    }

    // 界面关闭调用
    public override void OnHide()
    {
        m_params = null;
        m_data = null;
        m_countDownSec = 0;
        DontDestroyOnLoad = false;
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        if (IsOpen() && m_countDownSec > 0)
        {
            m_countDownSec -= Time.deltaTime;
            UpdateCountDownSec();
        }
    }
    /// <summary>
    /// Clamps a negative remainder to 0, then branches on countDownType. Type 1 or 2 shows ceiling
    /// seconds on OK or Cancel and fires that button at 0. Type 3 appends seconds to the message
    /// and never closes. For example, 2.3 s shows "(3)". Other types change nothing.
    /// </summary>
    void UpdateCountDownSec()
    {
        if (m_data == null)
        {
            return;
        }
        if (m_countDownSec < 0)
        {
            m_countDownSec = 0;
        }
        if (m_data.countDownType == 1)
        {
            // A custom okLabel replaces the whole text, so no number appears.
            m_txtOk.text = m_data.okLabel ?? (m_strDefaultOk + $"({Mathf.CeilToInt(m_countDownSec)})");
            if (m_countDownSec <= 0)
            {
                // The handlers ignore their arguments, so nulls are passed.
                OnOkClick(null, null);
                return;
            }
        }
        else if (m_data.countDownType == 2)
        {
            m_txtCancel.text = m_data.cancelLabel ?? (m_strDefaultCancel + $"({Mathf.CeilToInt(m_countDownSec)})");
            if (m_countDownSec <= 0)
            {
                OnCancelClick(null, null);
                return;
            }
        }
        else if (m_data.countDownType == 3)
        {
            m_content.text = m_data.message + $"\n\n({Mathf.CeilToInt(m_countDownSec)})";
        }
    }

    void OnOkClick(GameObject target, PointerEventData eventData)
    {
        if (m_data == null)
        {
            return;
        }
        TipPanelParams data = m_data;    // 重复弹窗回调里面会把 m_data 置为 null
        if (m_data.onOk != null)
        {
            m_data.onOk();
        }
        // If the callback replaced or cleared m_data, the hide is skipped so the newer dialog
        // stays open.
        if (data == m_data)
        {
            UIManager.HideTipPanel();
        }
    }

    void OnCancelClick(GameObject target, PointerEventData eventdata)
    {
        if (m_data == null)
        {
            return;
        }
        TipPanelParams data = m_data;    // 重复弹窗回调里面会把 m_data 置为 null
        if (m_data.onCancel != null)
        {
            m_data.onCancel();
        }
        if (data == m_data)
        {
            UIManager.HideTipPanel();
        }
    }
}
