/*
 * Shows an event notice panel. OnShow takes a theme config line as its only parameter, pulls a
 * <title> tag out of the line's content for the heading, and looks up the first event-list entry
 * the line names. If that entry exists and the event manager says it should be shown, it is kept
 * in eventListLine. UpdateButton reads that entry to set the label, visibility and position of the
 * go, claim, status and not-done buttons. UpdateButton runs at the end of OnShow and again on each
 * UI_EVENT_DATA_UPDATE event, so the buttons follow server data while the panel is open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text.RegularExpressions;
using Logic;


public class PanelEventNotice : BasePanel
{
    private Text m_txtTitle; // 标题字
    private Text m_txtContent; // 内容字符串
    private Text m_txtGoto; // 跳转按钮文字
    private Text m_txtGet; // 领取按钮文字
    private Text m_txtStatus; // 领奖完成
    private Button m_btnGoto; // 去完成按钮
    private Button m_btnGet; // 领取按钮
    private GameObject m_btnStatus; // 领奖状态按钮

    private GameObject m_btnUndo; // 未达成按钮(未达到领取条件)

    private Transform m_btnPos; // 按钮容器
    /// <summary>
    /// Set only in OnShow; while it is null, UpdateButton does nothing and both click handlers
    /// return at once.
    /// </summary>
    private ConfigEventListLine eventListLine; // 活动配置文件

    /// <summary>
    /// Button container position used when the config does not give exactly two GotoPos numbers.
    /// </summary>
    private Vector2 defaultBtnPos = new Vector2(0,-180);

    public PanelEventNotice()
    {
        SetPanelPrefabPath("UI/Event/PanelEventNotice");

        AddPreLoadRes("UI/Event/PanelEventNotice", EResType.UI);
    }

    public override void Init()
    {
        // Paths are relative to the panel prefab root; the status and undo buttons are kept as
        // GameObjects because only their visibility is ever changed.
        m_txtTitle = m_tran.Find("bg/txtTitle").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/announcement/txtContent").GetComponent<Text>();

        m_txtGoto = m_tran.Find("bg/btnPos/btnGoto/Label").GetComponent<Text>();
        m_txtGet = m_tran.Find("bg/btnPos/btnGet/Label").GetComponent<Text>();
        m_txtStatus = m_tran.Find("bg/btnPos/btnStatus/Label").GetComponent<Text>();

        m_btnGoto = m_tran.Find("bg/btnPos/btnGoto").GetComponent<Button>();
        m_btnGet = m_tran.Find("bg/btnPos/btnGet").GetComponent<Button>();
        m_btnStatus = m_tran.Find("bg/btnPos/btnStatus").gameObject;
        m_btnUndo = m_tran.Find("bg/btnPos/btnUndo").gameObject;

        m_btnPos = m_tran.Find("bg/btnPos").transform;
    }

    public override void InitEvent()
    {
        // This event can arrive before OnShow has chosen an entry, in which case UpdateButton
        // returns early.
        AddEventListener("UI_EVENT_DATA_UPDATE", UpdateButton);

        UGUIClickHandler.Get(m_btnGoto).onPointerClick += OnClickBtnGoto;
        UGUIClickHandler.Get(m_btnGet).onPointerClick += OnClickBtnGet;
    }

    public override void OnShow()
    {
        // The first parameter must be a theme line; without it the panel keeps whatever it showed
        // before.
        if (!HasParams(1))
            return;

        ConfigEventThemeLine line = m_params[0] as ConfigEventThemeLine;
        if (line == null || string.IsNullOrEmpty(line.Content))
            return;

        // Singleline lets the title span line breaks, and the lazy match takes only the first
        // <title>...</title> pair.
        Regex titleReg = new Regex(@"<title>(.*?)</title>",RegexOptions.Singleline);
        Match titleMatch = titleReg.Match(line.Content);
        if (titleMatch.Success)
        {
            m_txtTitle.text = titleMatch.Groups[1].Value;
            // For content "<title>Sale</title>Buy now\\nEnds soon", the title becomes "Sale" and
            // the body becomes "Buy now", a real line break, then "Ends soon"; without a title
            // tag, neither text is updated.
            m_txtContent.text = line.Content.Replace(titleMatch.Value,"").Replace("\\n", "\n");
        }

        // With no event list, the buttons keep their previous state and UpdateButton is not
        // called.
        if (line.EventList == null || line.EventList.Length == 0)
            return ;
        // eventListLine is cleared and the buttons hidden when this entry is missing or hidden.
        eventListLine = null;
        // Only the first id in EventList is looked up.
        if (ConfigMgr.GetTextCfg<ConfigEventList>().Has(line.EventList[0]))
        {
            ConfigEventListLine cfg = ConfigMgr.GetTextCfg<ConfigEventList>()[line.EventList[0]];
            if (EventDataManger.isEventShow(cfg))
                eventListLine = cfg;
        }
        if (eventListLine == null)
        {
            m_btnGoto.gameObject.TrySetActive(false);
            m_btnGet.gameObject.TrySetActive(false);
            m_btnStatus.TrySetActive(false);
            m_btnUndo.TrySetActive(false);
        }
        UpdateButton();
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnGoto(GameObject target, PointerEventData eventData)
    {
        // The enabled check blocks the Doing case with no GotoType, where UpdateButton shows this
        // button but disabled and grayed.
        if (eventListLine == null || !m_btnGoto.enabled)
            return;

        EventDataManger.GotoSystem(eventListLine);
    }

    private void OnClickBtnGet(GameObject target, PointerEventData eventData)
    {
        if (eventListLine == null || !m_btnGet.enabled)
            return;

        EventDataManger.GetReward(eventListLine.Id);
    }

    private void UpdateButton()
    {
        if (eventListLine == null)
            return;

        // Restored on every refresh because an earlier Doing refresh may have disabled and grayed
        // the button.
        m_btnGoto.enabled = true;
        Util.SetNormalShader(m_btnGoto);

        if(eventListLine.GotoType == "GoTo")
        {
            m_txtGoto.text = "去完成";
        }
        else if(eventListLine.GotoType == "GoBuy")
        {
            m_txtGoto.text = "去购买";
        }
        else if(eventListLine.GotoType == "GoCharge")
        {
            m_txtGoto.text = "去充值";
        }
        else
        {
            m_txtGoto.text = "";
        }

        // Client-side events offer only the go button, and only when a GotoType is set.
        if (EventDataManger.isClient(eventListLine))
        {
            m_btnGoto.gameObject.TrySetActive(eventListLine.GotoType != null && eventListLine.GotoType != "");
            m_btnGet.gameObject.TrySetActive(false);
            m_btnStatus.TrySetActive(false);
            m_btnUndo.TrySetActive(false);
        }
        else if (EventDataManger.isTask(eventListLine))
        {
            p_player_event eventData = EventDataManger.GetEventData(eventListLine.Id);
            EnumEventState state = EventDataManger.GetEventState(eventListLine);
            // Each task state leads to one visible button below: Doing shows go, Did shows claim,
            // Done shows status, and Undo shows the not-done button.
            switch (state)
            {
                case EnumEventState.None:
                    Logger.Error("活动Id: {0}状态为EnumEventState.None", eventListLine.Id);
                    // Returning here skips both the visibility update and the position update.
                    return;
                case EnumEventState.Undo:
                    if(eventData == null)
                    {
                        Logger.Log("活动Id: {0}未返回服务器数据", eventListLine.Id);
                    }
                    break;
                case EnumEventState.Doing:
                    // With nothing to go to, the go button still shows but reads as a claim label
                    // and cannot be pressed.
                    if(string.IsNullOrEmpty(eventListLine.GotoType) ==true)
                    {
                        m_txtGoto.text = "领取";
                        m_btnGoto.enabled = false;
                        Util.SetGrayShader(m_btnGoto);
                    }
                    break;
                case EnumEventState.Did:
                    m_txtGet.text = "领取";
                    break;
                case EnumEventState.Done:
                    // If neither check holds, the status label keeps its earlier text.
                    if (EventDataManger.isRewardTake(eventListLine))
                    {
                        m_txtStatus.text = "已领取";
                    }
                    else if(EventDataManger.isRewardMail(eventListLine))
                    {
                        m_txtStatus.text = "已发送邮箱";
                    }
                    break;
            }
            
            m_btnGoto.gameObject.TrySetActive(state == EnumEventState.Doing);
            m_btnGet.gameObject.TrySetActive(state == EnumEventState.Did);
            m_btnStatus.TrySetActive(state == EnumEventState.Done);
            m_btnUndo.TrySetActive(state == EnumEventState.Undo);
        }
        else
        {
            // Button visibility is left unchanged for an unknown type, but the position below is
            // still applied.
            Logger.Error("[ConfigEventList] EventType: {0}未定义活动类型", eventListLine.EventType);
        }

        //修改按钮位置
        if (eventListLine.GotoPos != null && eventListLine.GotoPos.Length == 2)
        {
            // GotoPos [120, -200] puts the container at (120, -200) with z = 0; any other length,
            // or null, falls back to defaultBtnPos.
            m_btnPos.localPosition = new Vector2(
                (float)eventListLine.GotoPos[0],
                (float)eventListLine.GotoPos[1]);
        }
        else
        {
            m_btnPos.localPosition = defaultBtnPos;
        }
    }
}
