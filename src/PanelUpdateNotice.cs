/*
 * Shows update notes: each time the panel opens, it asks the driver to download the update log and
 * writes the returned title and content into the two text fields.
 */
using UnityEngine.UI;
using UnityEngine;
using Logic;


public class PanelUpdateNotice : BasePanel
{
    private Text m_txtTitle; // 标题字
    private Text m_txtContent; // 内容字符串

    public PanelUpdateNotice()
    {
        SetPanelPrefabPath("UI/Event/PanelUpdateNotice");
        AddPreLoadRes("UI/Event/PanelUpdateNotice", EResType.UI);
    }


    public override void Init()
    {
        m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/announcement/txtContent").GetComponent<Text>();
    }


    public override void InitEvent()
    {
    }


    public override void OnShow()
    {
        Driver.singleton.BeginDownloadUpdateLog((title, content) => {
            // The download can finish after the panel is destroyed; Unity's object test returns
            // false then, and the callback stops before touching any text.
            if (!m_txtTitle)
                return;
            m_txtTitle.text = title;
            m_txtContent.text = content;

        });
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }
}
