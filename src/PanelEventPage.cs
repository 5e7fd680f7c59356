/*
 * Shows an event page with an advert image and, for task events, a progress line. It works like
 * the event notice panel: OnShow keeps the first listed event entry, if it should be shown, in
 * eventListLine. UpdateView then loads the theme's advert sprite and calls UpdateButton.
 * UpdateButton sets the buttons from the event's state, and it also sets the progress text, its
 * shadow copy and the condition text. UpdateButton runs again on each UI_EVENT_DATA_UPDATE event.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Logic;


public class PanelEventPage : BasePanel
{
    private Image m_advertPic; // 背景图片
    private Text m_txtGoto; // 跳转按钮文字
    private Text m_txtGet; // 领取按钮文字
    private Text m_txtStatus; // 领奖完成
    private Text m_txtBg; // 阴影
    private Text m_txtProgress; // 进度文字
    private Text m_txtCondition; // 条件文字

    private Button m_btnGoto; // 去完成按钮
    private Button m_btnGet; // 领取按钮
    private GameObject m_btnStatus; // 领奖状态按钮

    private GameObject m_btnUndo; // 未达成按钮(未达到领取条件)
    private GameObject m_goProgress; // 进度条
    private Transform m_btnPos; // 按钮容器


    /// <summary>
    /// Set only in OnShow; while it is null, UpdateButton and both click handlers do nothing.
    /// </summary>
    private ConfigEventListLine eventListLine; // 活动配置文件

    /// <summary>
    /// Fallback container position, lower than the notice panel's default.
    /// </summary>
    private Vector2 defaultBtnPos = new Vector2(0,-160);

    public PanelEventPage()
    {
        SetPanelPrefabPath("UI/Event/PanelEventPage");

        AddPreLoadRes("UI/Event/PanelEventPage", EResType.UI);
    }

    public override void Init()
    {
        m_advertPic = m_tran.Find("bg/AdvertPic").GetComponent<Image>();

        m_txtGoto = m_tran.Find("bg/btnPos/btnGoto/Label").GetComponent<Text>();
        m_txtGet = m_tran.Find("bg/btnPos/btnGet/Label").GetComponent<Text>();
        m_txtStatus = m_tran.Find("bg/btnPos/btnStatus/Label").GetComponent<Text>();
        // m_txtBg is the Text on the progress object, and m_txtProgress is its child; both always
        // receive the same string so the shadow lines up with the text.
        m_txtBg = m_tran.Find("bg/btnPos/progress").GetComponent<Text>();
        m_txtProgress = m_tran.Find("bg/btnPos/progress/Text").GetComponent<Text>();
        m_txtCondition = m_tran.Find("bg/btnPos/condition").GetComponent<Text>();

        m_btnGoto = m_tran.Find("bg/btnPos/btnGoto").GetComponent<Button>();
        m_btnGet = m_tran.Find("bg/btnPos/btnGet").GetComponent<Button>();
        m_btnStatus = m_tran.Find("bg/btnPos/btnStatus").gameObject;
        m_btnUndo = m_tran.Find("bg/btnPos/btnUndo").gameObject;
        m_goProgress = m_tran.Find("bg/btnPos/progress").gameObject;

        m_btnPos = m_tran.Find("bg/btnPos").transform;

        m_advertPic.gameObject.TrySetActive(true);//默认激活
    }

    public override void InitEvent()
    {
        AddEventListener("UI_EVENT_DATA_UPDATE", UpdateButton);

        UGUIClickHandler.Get(m_btnGoto).onPointerClick += OnClickBtnGoto;
        UGUIClickHandler.Get(m_btnGet).onPointerClick += OnClickBtnGet;
    }

    public override void OnShow()
    {
        if (!HasParams(1))
            return ;


        ConfigEventThemeLine line = m_params[0] as ConfigEventThemeLine;
        // A missing event list returns before UpdateView, so the advert image is not loaded
        // either.
        if (line == null ||line.EventList == null || line.EventList.Length == 0)
            return ;
        eventListLine = null;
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
            m_goProgress.TrySetActive(false);
            // Clearing the condition here covers the case where UpdateButton returns early and
            // would leave text from an earlier event.
            m_txtCondition.text = "";
        }
        // Loads the advert sprite even when no event entry was kept; only the button part is then
        // skipped.
        UpdateView(line);
    }

    public override void OnHide()
    {
    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnGoto(GameObject target, PointerEventData eventData)
    {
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

    private void UpdateView(ConfigEventThemeLine cfg)
    {
        if (cfg == null)
            return;

        string resPath = cfg.AdvertPic;

        // Looked up by AdvertPic in the "EventFrame" group; if it is not found, the image keeps
        // its previous sprite and an error is logged.
        Sprite advertSp = ResourceManager.LoadSprite("EventFrame", resPath);
        if (advertSp != null)
        {
            m_advertPic.SetSprite(advertSp);
        }
        else
        {
            Logger.Error("[ConfigEventTheme] 活动主题Id: {0}找不到对应活动广告图AdvertPic: {1}", cfg.ThemeId, cfg.AdvertPic);
        }

        UpdateButton();
    }

    private void UpdateButton()
    {
        if (eventListLine == null)
            return;

        m_btnGoto.enabled = true;
        Util.SetNormalShader(m_btnGoto);

        if (eventListLine.GotoType == "GoTo")
        {
            m_txtGoto.text = "去完成";
        }
        else if (eventListLine.GotoType == "GoBuy")
        {
            m_txtGoto.text = "去购买";
        }
        else if (eventListLine.GotoType == "GoCharge")
        {
            m_txtGoto.text = "去充值";
        }
        else
        {
            m_txtGoto.text = "";
        }

        if (EventDataManger.isClient(eventListLine))
        {
            m_btnGoto.gameObject.TrySetActive(eventListLine.GotoType != null && eventListLine.GotoType != "");
            m_btnGet.gameObject.TrySetActive(false);
            m_btnStatus.TrySetActive(false);
            m_btnUndo.TrySetActive(false);
            m_goProgress.TrySetActive(false);
            // Set to a single space rather than an empty string, the same value used for the
            // no-progress case below.
            m_txtProgress.text = m_txtBg.text = " ";
            m_txtCondition.text = "";
        }
        else if (EventDataManger.isTask(eventListLine) )
        {
            p_player_event eventData = EventDataManger.GetEventData(eventListLine.Id);
            EnumEventState state = EventDataManger.GetEventState(eventListLine);

            switch (state)
            {
                case EnumEventState.None:
                    Logger.Error("活动Id: {0}状态为EnumEventState.None", eventListLine.Id);
                    // Returning here leaves the buttons, progress and condition text from the
                    // previous refresh in place.
                    return;
                case EnumEventState.Undo:
                    if(eventData == null)
                    {
                        Logger.Log("活动Id: {0}未返回服务器数据", eventListLine.Id);
                    }
                    break;
                case EnumEventState.Doing:
                    // With nothing to go to, the go button still shows but reads as a claim label
                    // and is disabled and grayed.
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
                    if(EventDataManger.isRewardTake(eventListLine) ==true)
                    {
                        m_txtStatus.text = "已领取";
                    }
                    else if(EventDataManger.isRewardMail(eventListLine) ==true)
                    {
                        m_txtStatus.text = "已发送邮箱";
                    }
                    break;
            }

            m_btnGoto.gameObject.TrySetActive(state == EnumEventState.Doing);
            m_btnGet.gameObject.TrySetActive(state == EnumEventState.Did);
            m_btnStatus.TrySetActive(state == EnumEventState.Done);
            m_btnUndo.TrySetActive(state == EnumEventState.Undo);

            // Progress is hidden only for Undo.
            m_goProgress.TrySetActive(state != EnumEventState.Undo);
            // ProgressDec must contain exactly two '%' signs, and the text between them becomes
            // the separator. For example, "%/%" splits into "", "/", "", and progress 3 of total
            // 10 shows as a yellow 3, then "/", then a white 10.
            if (state != EnumEventState.Undo && eventListLine.ProgressDec.IndexOf('%') != -1)
            {
                var pc = eventListLine.ProgressDec.Split('%');
                // If the split gives any other count, the progress text is not touched and keeps
                // its earlier value.
                if (pc.Length == 3)
                {
                    m_txtProgress.text = m_txtBg.text = string.Format("<color='#FFD31CFF'>{0}</color>{1}<color='#FFFFFFFF'>{2}</color>", eventData.progress, pc[1], eventData.total);
                }
            }
            else
            {
                m_txtProgress.text = m_txtBg.text = " ";
            }
            // Reads back the flag set at the start of this block, so the condition text appears
            // only when the state is not Undo.
            m_txtCondition.text = m_goProgress.activeSelf ? eventListLine.ConditionDec : "";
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
