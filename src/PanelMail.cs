/*
 * Drives the mail screen: two tabs pick between the friend and system lists held by MailManager, a
 * DataGrid shows that list, and a detail pane shows the selected mail's title, rich-text body,
 * rewards and action buttons. On show the System tab is selected and fresh data is requested. Each
 * "ui_mail_data_update" event rebuilds the list through UpdateView, which reselects the previously
 * chosen mail by mail_id. m_SelectedMail is the state every button handler acts on, and tab
 * switches, single deletes, delete-all and hiding clear it. mailClass ties the visible tab to the
 * type string sent with the bulk receive and delete requests.
 */
using System;
using DG.Tweening;
using Logic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class PanelMail : BasePanel
{
    private Button m_btnBack;

    private Button m_btnReceiveAll;
    private Button m_btnDeleteAll;
    private Button m_btnReturn;
    private Button m_btnReceive;
    private Button m_btnDelete;

    private ToggleGroup m_tabGroup;
    private Toggle m_tabSystem;
    private Toggle m_tabFriend;

    private Text m_txtTitle;
    private Text m_txtContent;

    private Text m_txtTip;

    private GameObject m_goReward;

    private GameObject m_goDetail;
    private GameObject m_goTip;

    private MotionText m_contentRichText;

    private DataGrid m_mailList;
    private DataGrid m_rewardList;

    private Mail m_SelectedMail;

    /// <summary>
    /// Static, so every PanelMail shares it; it holds the MailManager list object last shown, not a
    /// copy.
    /// </summary>
    private static List<Mail> mCurList = new List<Mail>();

    /// <summary>
    /// Name of the last tab clicked; OnClickToggle skips a repeat click on it, and OnHide empties
    /// it so the forced System click in the next OnShow is not skipped.
    /// </summary>
    private string mLastToggle;
    /// <summary>
    /// Indexed by mailClass: 0 gives "Friend", 1 gives "System".
    /// </summary>
    private string[] MAILTYPE = new string[] { "Friend" , "System" };
    int mailClass = 1;
    public PanelMail()
    {
        SetPanelPrefabPath("UI/Main/PanelMail");

        AddPreLoadRes("UI/Main/PanelMail", EResType.UI);
        AddPreLoadRes("UI/Common/ItemRewardRender", EResType.UI);
        AddPreLoadRes("Atlas/Icon", EResType.Atlas);
    }

    public override void Init()
    {
        m_btnBack = m_tran.Find("UnChange/btnBack").GetComponent<Button>();

        m_btnReceiveAll = m_tran.Find("bg/btnGroup/btnReceiveAll").GetComponent<Button>();
        m_btnDeleteAll = m_tran.Find("bg/btnGroup/btnDeleteAll").GetComponent<Button>();

        m_btnReturn = m_tran.Find("bg/Right/Detail/btnGroup/btnReturn").GetComponent<Button>();
        m_btnReceive = m_tran.Find("bg/Right/Detail/btnGroup/btnReceive").GetComponent<Button>();
        m_btnDelete = m_tran.Find("bg/Right/Detail/btnGroup/btnDelete").GetComponent<Button>();

        m_tabGroup = m_tran.Find("bg/tabGroup").GetComponent<ToggleGroup>();
        // Starts with no tab on; OnShow turns on the System tab through OnClickToggle.
        m_tabGroup.SetAllTogglesOff();
        m_tabSystem = m_tran.Find("bg/tabGroup/tabSystem").GetComponent<Toggle>();
        m_tabFriend = m_tran.Find("bg/tabGroup/tabFriend").GetComponent<Toggle>();

        m_txtTitle = m_tran.Find("bg/Right/Detail/txtTitle").GetComponent<Text>();
        m_txtContent = m_tran.Find("bg/Right/Detail/mailContent/txtContent").GetComponent<Text>();

        m_txtTip = m_tran.Find("bg/Right/Tip/Text").GetComponent<Text>();
        
        m_goReward = m_tran.Find("bg/Right/Detail/rewardGroup").gameObject;

        m_goDetail = m_tran.Find("bg/Right/Detail").gameObject;
        m_goTip = m_tran.Find("bg/Right/Tip").gameObject;


        m_tabSystem.gameObject.AddMissingComponent<ToggleLine>();
        m_tabFriend.gameObject.AddMissingComponent<ToggleLine>();

        m_contentRichText = m_txtContent.gameObject.AddComponent<MotionText>();
        m_contentRichText.MaxImageSize = 40;
        m_mailList = m_tran.Find("bg/mailList/content").gameObject.AddComponent<DataGrid>();
        m_mailList.SetItemRender(m_tran.Find("bg/mailList/content/mailItem").gameObject, typeof(ItemMailRender));
        // With autoSelectFirst off, filling the list selects nothing; a mail is selected only by a
        // click or by UpdateView restoring the previous choice.
        m_mailList.autoSelectFirst = false;

        m_rewardList = m_tran.Find("bg/Right/Detail/rewardGroup/rewardList/content").gameObject.AddComponent<DataGrid>();
        m_rewardList.SetItemRender(ResourceManager.LoadUIRef("UI/Common/ItemRewardRender"), typeof(ItemRewardRender));
        m_rewardList.autoSelectFirst = false;
    }

    public override void InitEvent()
    {
        AddEventListener("ui_mail_data_update", UpdateView);
        AddEventListener("ui_bubble_change", UpdateBubble);
        UGUIClickHandler.Get(m_btnBack, true).onPointerClick += OnClickBtnBack;
        UGUIClickHandler.Get(m_btnReceiveAll, true).onPointerClick += OnClickBtnReceiveAll;
        UGUIClickHandler.Get(m_btnDeleteAll, true).onPointerClick += OnClickBtnDeleteAll;

        UGUIClickHandler.Get(m_btnReturn, true).onPointerClick += OnClickBtnReturn;
        UGUIClickHandler.Get(m_btnReceive, true).onPointerClick += OnClickBtnReceive;
        UGUIClickHandler.Get(m_btnDelete, true).onPointerClick += OnClickBtnDelete;
        UGUIClickHandler.Get(m_tabSystem, true).onPointerClick += OnClickToggle;
        UGUIClickHandler.Get(m_tabFriend, true).onPointerClick += OnClickToggle;
        m_mailList.onItemSelected += OnMailSelected;
    }

    public override void OnShow()
    {

        // Forces the System tab, which also sets mailClass to 1 and draws the list from cached
        // data before the reply to RequestMailData arrives as a "ui_mail_data_update" event.
        OnClickToggle(m_tabSystem.gameObject, null);

        UpdateBubble();
        MailManager.RequestMailData();
        GameDispatcher.Dispatch("ui_show_btn_group", false);
    }

    public override void OnHide()
    {
        ClearSelectedMail();
        m_tabSystem.isOn = true;
        m_tabFriend.isOn = false;
        mLastToggle = "";
    }

    public override void OnDestroy()
    {
    }

    private void OnClickBtnBack(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMain>();
    }

    private void OnClickBtnReceiveAll(GameObject target, PointerEventData eventData)
    {
        // The enabled flag is set together with the button's visibility, so a hidden button on an
        // empty list ignores clicks.
        if (m_btnReceiveAll.enabled == false) return;

        UIManager.ShowTipPanel("确定领取所有邮件吗？", () =>
        {
           // mailClass is read when the confirmation runs, so it uses the tab shown at that
           // moment.
           MailManager.ReceiveAllMail(MAILTYPE[mailClass]);
        });
    }

    private void OnClickBtnDeleteAll(GameObject target, PointerEventData eventData)
    {
        if (m_btnDeleteAll.enabled == false) return;

        UIManager.ShowTipPanel("确定删除所有已读邮件吗？", () =>
        {
            MailManager.DeleteAllMail(MAILTYPE[mailClass]);
            ClearSelectedMail();
        });
    }
    
    private void OnClickBtnReturn(GameObject target, PointerEventData eventData)
    {
        if (m_btnReturn.enabled == false || m_SelectedMail == null) return;
        // Sends the daily gift back to the mail's sender, then takes the mail itself.
        FriendModel.SendDailyGift(m_SelectedMail.from_id);
        MailManager.ReceiveMail(m_SelectedMail);
    }

    private void OnClickBtnReceive(GameObject target, PointerEventData eventData)
    {
        if (m_btnReceive.enabled == false || m_SelectedMail == null) return;

        MailManager.ReceiveMail(m_SelectedMail);
    }

    private void OnClickBtnDelete(GameObject target, PointerEventData eventData)
    {
        if (m_btnDelete.enabled == false || m_SelectedMail == null) return;

        MailManager.DelelteMail(m_SelectedMail.mail_id);
        // Clearing here means the next UpdateView shows the tip instead of reselecting this mail.
        ClearSelectedMail();
    }

    private void OnClickToggle(GameObject target,PointerEventData eventData)
    {
        // Clicking the tab that is already current does nothing, so the selection survives.
        if (mLastToggle == target.name) return;
        mLastToggle = target.name;
        // Tabs are told apart by GameObject name: "tabSystem" sets mailClass 1 and "tabFriend"
        // sets 0; both drop the selection before UpdateView redraws.
        if (target.name == "tabSystem")
        {
            m_tabSystem.isOn = true;
            ClearSelectedMail();
            mailClass = 1;
            UpdateView();
            
        }
        else if (target.name == "tabFriend")
        {
            m_tabFriend.isOn = true;
            ClearSelectedMail();
            mailClass = 0;
            UpdateView();
        }
    }

    private void OnMailSelected(object renderData)
    {
        // A null selection shows the tip pane, whose text depends on whether the list has any
        // entries.
        ExtendFuncHelper.TrySetActive(m_goDetail, renderData != null);
        ExtendFuncHelper.TrySetActive(m_goTip, renderData == null);

        m_txtTip.text = (m_mailList.Data == null || m_mailList.Data.Length == 0) ? "暂无新邮件" : "点击左侧查看邮件";

        if (renderData == null) return;
        m_SelectedMail = renderData as Mail;

        m_txtTitle.text = m_SelectedMail.title;

        // Literal "\n" sequences become real newlines. Then the &name; and &#number; entities are
        // decoded through DecodeHtml; an optional backslash before the & is part of the match.
        // Example: "a&amp;b" becomes "a&b".
        string txtContent = Regex.Replace(m_SelectedMail.content.Replace("\\n", "\n"), @"\\?&([a-zA-Z]+?|#\d+?);", DecodeHtml);
        // ReplaceText sets the displayed text now; Create runs after a 0.01 SetTimeOut delay with
        // the chat link handler and the same decoded content.
        m_txtContent.text = m_contentRichText.ReplaceText(txtContent);
        TimerManager.SetTimeOut(0.01f, () => m_contentRichText.Create(NetChatData.HandleLinkAction, txtContent));

        m_rewardList.Data = AttachToItem(m_SelectedMail.attachment);
        // Rewards of an already taken mail are drawn with the gray shader.
        Util.SetGoGrayShader(m_rewardList.gameObject, m_SelectedMail.is_take);

        // An empty attachment array gives empty Data, which hides the reward group.
        ExtendFuncHelper.TrySetActive(m_goReward, m_rewardList.Data != null && m_rewardList.Data.Length != 0);

        //是否显示返还按钮
        bool isShowReturn = MailManager.isDailyGift(m_SelectedMail) && !m_SelectedMail.is_take && FriendModel.CanSendDailyGift();//邮件条件符合并且每日赠送次数满足条件才显示返还按钮
        ExtendFuncHelper.TrySetActive(m_btnReturn.gameObject, isShowReturn);
        m_btnReturn.enabled = isShowReturn;

        // Receive shows only while the mail is untaken and Delete only once it is taken, so
        // exactly one of them is visible; visibility and enabled change together for the click
        // guards.
        ExtendFuncHelper.TrySetActive(m_btnReceive.gameObject, !m_SelectedMail.is_take);
        m_btnReceive.enabled = !m_SelectedMail.is_take;

        ExtendFuncHelper.TrySetActive(m_btnDelete.gameObject, m_SelectedMail.is_take);
        m_btnDelete.enabled = m_SelectedMail.is_take;

        if (!m_SelectedMail.is_read)
        {
            // Only unread mail triggers a read request.
            MailManager.ReadMail(m_SelectedMail.mail_id);
        }
    }

    private void UpdateView()
    {
        // Data is reset first so a null manager list leaves an empty grid; for example, mailClass
        // 0 with mFriendMailList null shows no mails and hides both bulk buttons.
        m_mailList.Data = new object[0];
        if (mailClass == 0 && MailManager.mFriendMailList != null)
        {
            mCurList = MailManager.mFriendMailList;
            m_mailList.Data = mCurList.ToArray();
        }else if (mailClass == 1 && MailManager.mSystemMailList != null)
        {
            mCurList = MailManager.mSystemMailList;
            m_mailList.Data = mCurList.ToArray();
        }
           

        ExtendFuncHelper.TrySetActive(m_btnReceiveAll.gameObject, (m_mailList.Data == null || m_mailList.Data.Length == 0) ? false : true);
        ExtendFuncHelper.TrySetActive(m_btnDeleteAll.gameObject, (m_mailList.Data == null || m_mailList.Data.Length == 0) ? false : true);

        m_btnReceiveAll.enabled = (m_mailList.Data == null || m_mailList.Data.Length == 0) ? false : true;
        m_btnDeleteAll.enabled = (m_mailList.Data == null || m_mailList.Data.Length == 0) ? false : true;

        // Rebuilding the grid loses the selection, so the render whose mail has the same mail_id
        // is toggled on and passed back to OnMailSelected, refreshing the detail pane with the
        // updated Mail object.
        if (m_SelectedMail != null)
        {
            for (int i = 0; i < m_mailList.ItemRenders.Count; i++)
            {
                var mail = m_mailList.ItemRenders[i].m_renderData as Mail;
                if (m_SelectedMail.mail_id == mail.mail_id)
                {
                    (m_mailList.ItemRenders[i] as ItemMailRender).m_tg.isOn = true;
                    OnMailSelected(mail);
                }
            }
        }
        else
        {
            OnMailSelected(null);
        }
    }

    private void UpdateBubble()
    {
        // Refreshes the "SystemMail" and "FriendMail" bubbles on their tabs; this runs on show and
        // on each "ui_bubble_change" event.
        BubbleManager.UpdateBubble("SystemMail", m_tabSystem.transform, true);
        BubbleManager.UpdateBubble("FriendMail", m_tabFriend.transform, true);
    }

    /// <summary>
    /// Group 1 holds the entity name or #number. Only nbsp, amp, lt and gt, by name or as #160,
    /// #38, #60 and #62, are replaced, and the whole match is swapped, leading backslash included.
    /// Example: "\&amp;lt;" becomes "&lt;" while "&amp;copy;" is returned unchanged.
    /// </summary>
    private string DecodeHtml(Match match)
    {
        string txt = match.Value;
        string word = match.Groups[1].Value;

        if (word == "nbsp" || word == "#160")
        {
            txt = " ";
        }
        else if (word == "amp" || word == "#38")
        {
            txt = "&";
        }
        else if (word == "lt" || word == "#60")
        {
            txt = "<";
        }
        else if (word == "gt" || word == "#62")
        {
            txt = ">";
        }

        return txt;
    }

    private void ClearSelectedMail()
    {
        m_SelectedMail = null;
    }

    private ItemInfo[] AttachToItem(Attachment[] attachment)
    {
        // One ItemInfo per attachment in the same order, copying item id, count and days.
        ItemInfo[] itemlist = new ItemInfo[attachment.Length];
        for (int i = 0; i < attachment.Length; i++)
        {
            ItemInfo item = new ItemInfo();
            item.ID = attachment[i].item_id;
            item.cnt = attachment[i].item_cnt;
            item.day = attachment[i].days;
            itemlist[i] = item;
        }

        return itemlist;
    }

    private void HandleProto(toc_player_take_mail proto)
    {
    }

    /// <summary>
    /// Shows a tip on a take-all response; the proto's fields are not read.
    /// </summary>
    private void HandleProto(toc_player_take_all_mail proto)
    {
        TipsManager.Instance.showTips("邮件已全部收取");
    }
}
