/*
 * Shows a title and body text. When opened with two parameters it uses them directly; otherwise it
 * asks Driver to download the update log and fills the texts when the callback returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PanelNotice : BasePanel
{
    private Text m_txtTitle;

    private Text m_txtContent;

    public PanelNotice()
    {
        SetPanelPrefabPath("UI/Login/PanelNotice");

        AddPreLoadRes("UI/Login/PanelNotice", EResType.UI);
    }

    public override void Init()
    {
        m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/announcement/txtContent").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        // Clicking either the backdrop or the close button hides the panel.
        UGUIClickHandler.Get(m_tran.Find("UnChange")).onPointerClick += HidePanel;
        UGUIClickHandler.Get(m_tran.Find("bg/btnClose")).onPointerClick += HidePanel;
    }

    public override void OnShow()
    {
        if(HasParams(2))
        {
            // Parameters are converted with ToString, so non-string values show their default text
            // form.
            m_txtTitle.text = m_params[0].ToString();
            m_txtContent.text = m_params[1].ToString();
        }
        else
        {
            Driver.singleton.BeginDownloadUpdateLog(delegate (string title, string content) {
                m_txtTitle.text = title;
                m_txtContent.text = content;
            });
        }
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }
}
