/*
 * Shows a list of common questions and the answer to the selected one. Each time the view opens,
 * UpdateView reads a ';'-separated list of ids from platform content and looks each up in the FAQ
 * config. The found lines go into m_questionList, and selecting an item writes its answer into
 * m_txtContent.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.UI;

public class viewFAQ : BasePanel
{
    private Text m_txtContent; // 回答
    private DataGrid m_questionList; // 问题列表

    List<ConfigFAQLine> cfgs = new List<ConfigFAQLine>(); // 每次打开时的问题列表

    public viewFAQ()
    {
        SetPanelPrefabPath("bg/viewFAQ");
    }

    public override void Init()
    {
        m_txtContent = m_tran.Find("answer/content/txtContent").GetComponent<Text>();
        m_questionList = m_tran.Find("questionList/content").gameObject.AddComponent<DataGrid>();
        m_questionList.SetItemRender(m_tran.Find("questionList/content/questionItem").gameObject, typeof(ItemQuestionRender));
        m_questionList.autoSelectFirst = true;
    }

    public override void InitEvent()
    {
        m_questionList.onItemSelected += OnSelectedQuestion;
    }

    public override void OnShow()
    {
        UpdateView();
    }

    public override void OnHide()
    {

    }

    override public void OnDestroy()
    {

    }
    #region 其他

    // 选择一个问题
    private void OnSelectedQuestion(object renderData)
    {
        if (null == renderData)
        {
            return;
        }

        ConfigFAQLine cfg = renderData as ConfigFAQLine;
        // Answers store line breaks as the two characters backslash and n, which are turned into
        // real newlines here.
        m_txtContent.text = cfg.Answer.Replace("\\n", "\n");
    }

    // 刷新打开时的页面
    private void UpdateView()
    {
        // Cleared first so reopening the view does not add the ids again.
        cfgs.Clear();

        ConfigFAQLine cfgLine = null;
        string[] array = Util.GetPlatformContent("CommonQuestion").Split(';');
        for (int i = 0; i < array.Length; i++)
        {
            // Non-numeric entries, including an empty one from a trailing ';', are skipped.
            // Unknown ids are skipped.
            int id;
            if (Int32.TryParse(array[i], out id) && ConfigMgr.GetTextCfg<ConfigFAQ>().TryGet(id, out cfgLine))
            {
                cfgs.Add(cfgLine);
            }
        }

        m_questionList.Data = cfgs.ToArray();
    }

    #endregion

    #region itemRender

    class ItemQuestionRender : ItemRender
    {
        private Text m_txtName;
        private Text m_underline;

        public override void Awake()
        {
            m_txtName = m_tran.Find("Text").GetComponent<Text>();
            m_underline = m_tran.Find("Text/Underline").GetComponent<Text>();
            gameObject.AddMissingComponent<ToggleText>();
        }


        protected override void OnSetData(object data)
        {
            ConfigFAQLine cfg = data as ConfigFAQLine;
            if (null == cfg) return;
            m_txtName.text = cfg.Question;

            CreateUnderline(m_underline);
        }


        /// <summary>
        /// 生成下划线
        /// </summary>
        private void CreateUnderline(Text underline)
        {
            if (null == underline) return;
            // Reset to one underscore so a reused item does not keep the previous question's
            // underline, and so its preferredWidth gives one character's width.
            underline.text = "_";
            float oneWidth = underline.preferredWidth;
            float textWidth = m_txtName.preferredWidth;

            // The underline is a run of underscores about as wide as the question text. With the
            // text 100 wide and one underscore 10 wide, count is 10 and the loop adds 9 to the
            // first. A count of 0 or 1 leaves a single underscore.
            int count =(int)Mathf.Round(textWidth / oneWidth);
            for (int i = 1; i < count; i++)
            {
                underline.text += "_";
            }
        }
    }
    #endregion


}
