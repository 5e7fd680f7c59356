/*
 * Shows a titled rule text in a resizable box, configured by a RulePanelParams passed as the first
 * parameter. OnHide clears the parameters and the stored settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelRuleIntro : BasePanel
{
    private Button m_btnClose;
    private Text m_txtTitle;
    private Text m_txtContent;
    private ScrollRect m_scrollRect;
    RectTransform m_tranBg;
    Vector2 m_originSize;
    private RulePanelParams m_data;

    public PanelRuleIntro()
    {
        SetPanelPrefabPath("UI/Common/PanelRuleIntro");
        AddPreLoadRes("UI/Common/PanelRuleIntro", EResType.UI);
    }

    public override void Init()
    {
        m_btnClose = m_tran.Find("bg/btnClose").GetComponent<Button>();
        m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/ruleDesc/txtContent").GetComponent<Text>();
        m_scrollRect = m_tran.Find("bg/ruleDesc").GetComponent<ScrollRect>();

        m_tranBg = m_tran.Find("bg").GetComponent<RectTransform>();
        // The prefab's own size is captured once, so a zero width or height in the parameters
        // falls back to it.
        m_originSize = m_tranBg.sizeDelta;
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnClose).onPointerClick += HidePanel;
    }

    public override void OnShow()
    {
        // Without parameters, only the title and content are reset; alignment, scrolling, spacing
        // and size keep their previous values.
        if (!HasParams(1))
        {
            m_txtTitle.text = "规则说明";
            m_txtContent.text = "";
            return;
        }
        m_data = m_params[0] as RulePanelParams;
        m_txtTitle.text = string.IsNullOrEmpty(m_data.title) ? "规则说明" : m_data.title;
        m_txtContent.text = string.IsNullOrEmpty(m_data.message) ? "" : m_data.message;
        // Unlike title and size, alignment, scrolling and line spacing have no fallback.
        // Default-constructed params give centred text, scrolling off and line spacing 0.
        m_txtContent.alignment = m_data.leftAlign ? TextAnchor.MiddleLeft : TextAnchor.MiddleCenter;
        m_scrollRect.enabled = m_data.canScroll;
        m_txtContent.lineSpacing = m_data.lineSpacing;
        // Example: width 600 with height 0 gives a box of 600 by the original height.
        m_tranBg.sizeDelta = new Vector2(m_data.width != 0 ? m_data.width : m_originSize.x, m_data.height != 0 ? m_data.height : m_originSize.y);
    }

    public override void OnHide()
    {
        m_params = null;
        m_data = null;
    }

    public override void OnDestroy()
    {
    }
}
/// <summary>
/// Settings for PanelRuleIntro. An empty title or message, or a zero width or height, means the
/// panel uses its defaults.
/// </summary>
public class RulePanelParams
{
    public string title;
    public string message;
    public bool leftAlign;
    public bool canScroll;
    public float lineSpacing;
    public float width;
    public float height;
}
