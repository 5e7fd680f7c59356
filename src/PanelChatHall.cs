/*
 * Shows up to three of the newest chat messages for one channel as single lines, each cut to fit
 * its width, and opens the small chat panel when clicked. OnShow and the UI_GET_CHAT_MSG event
 * call UpdateChat, which writes the newest tips into a measuring Text for each slot. After a 0.03
 * second timer, UpdateView copies a truncated version into the visible line. A second timer then
 * runs UpdateView2, which hides empty slots and stacks the rest 30 units apart. The slot count and
 * channel are fixed on the first show and used by every later update and click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PanelChatHall : BasePanel
{
    /// <summary>
    /// Per-slot widgets indexed 0 to 2 for the prefab children tips, tips1 and tips2; UpdateView2
    /// places slots 1 and 2 below slot 0.
    /// </summary>
    private GameObject[] m_goChannel = new GameObject[3];
    private Image[] m_imgChannel = new Image[3];
    private Text[] m_txtChannel = new Text[3];
    private Text[] m_txtChatMsg = new Text[3];

    private MotionText[] m_motionText = new MotionText[3];

    GameObject m_goChatTips;
    GameObject m_goChannel1;
    Image m_imgChannel1;
    Text m_txtChannel1;
    Text m_txtChatMsg1;
    GameObject m_goChannel2;
    Image m_imgChannel2;
    Text m_txtChannel2;
    Text m_txtChatMsg2;
    GameObject m_goChannel3;
    Image m_imgChannel3;
    Text m_txtChannel3;
    Text m_txtChatMsg3;

    /// <summary>
    /// Texts that receive each full message so its character layout can be measured before the
    /// visible line is truncated.
    /// </summary>
    Text[] m_linetest = new Text[3];
    CHAT_CHANNEL mChatMainChannel;
    /// <summary>
    /// Number of slots in use; -1 means OnShow has not chosen it yet. The loops use it to index the
    /// three-slot arrays, so they stay in range only while it is at most 3.
    /// </summary>
    int mChatSlot = -1;

    public PanelChatHall()
    {
        SetPanelPrefabPath("UnChange/viewChat");
    }

    public override void Init()
    {
        m_goChatTips = m_tran.Find("tips").gameObject;

        m_goChannel[0] = m_tran.Find("tips").gameObject;
        m_imgChannel[0] = m_tran.Find("tips/channel").GetComponent<Image>();
        m_txtChannel[0] = m_tran.Find("tips/channel/Text").GetComponent<Text>();
        m_txtChatMsg[0] = m_tran.Find("tips/line").GetComponent<Text>();
        {
            // Collapses the anchors to the top-left point while keeping the current size. With a
            // single anchor point, sizeDelta equals the real size, so UpdateView can read
            // sizeDelta.x as the line width.
            Rect rc = m_txtChatMsg[0].rectTransform.rect;
            m_txtChatMsg[0].rectTransform.anchorMin = new Vector2(0, 1);
            m_txtChatMsg[0].rectTransform.anchorMax = new Vector2(0, 1);
            m_txtChatMsg[0].rectTransform.sizeDelta = rc.size;
            m_motionText[0] = m_txtChatMsg[0].gameObject.AddComponent<MotionText>();
            m_motionText[0].MaxImageSize = 22;
        }
        m_linetest[0] = m_tran.Find("tips/linetest").GetComponent<Text>();

        m_goChannel[1] = m_tran.Find("tips1").gameObject;
        m_imgChannel[1] = m_tran.Find("tips1/channel").GetComponent<Image>();
        m_txtChannel[1] = m_tran.Find("tips1/channel/Text").GetComponent<Text>();
        m_txtChatMsg[1] = m_tran.Find("tips1/line").GetComponent<Text>();
        {
            Rect rc = m_txtChatMsg[1].rectTransform.rect;
            m_txtChatMsg[1].rectTransform.anchorMin = new Vector2(0, 1);
            m_txtChatMsg[1].rectTransform.anchorMax = new Vector2(0, 1);
            m_txtChatMsg[1].rectTransform.sizeDelta = rc.size;
            m_motionText[1] = m_txtChatMsg[1].gameObject.AddComponent<MotionText>();
            m_motionText[1].MaxImageSize = 22;
        }
        m_linetest[1] = m_tran.Find("tips1/linetest").GetComponent<Text>();

        m_goChannel[2] = m_tran.Find("tips2").gameObject;
        m_imgChannel[2] = m_tran.Find("tips2/channel").GetComponent<Image>();
        m_txtChannel[2] = m_tran.Find("tips2/channel/Text").GetComponent<Text>();
        m_txtChatMsg[2] = m_tran.Find("tips2/line").GetComponent<Text>();
        {
            Rect rc = m_txtChatMsg[2].rectTransform.rect;
            m_txtChatMsg[2].rectTransform.anchorMin = new Vector2(0, 1);
            m_txtChatMsg[2].rectTransform.anchorMax = new Vector2(0, 1);
            m_txtChatMsg[2].rectTransform.sizeDelta = rc.size;
            m_motionText[2] = m_txtChatMsg[2].gameObject.AddComponent<MotionText>();
            m_motionText[2].MaxImageSize = 22;
        }
        m_linetest[2] = m_tran.Find("tips2/linetest").GetComponent<Text>();

        // All slots start hidden; UpdateChat shows only the ones it fills.
        ExtendFuncHelper.TrySetActive(m_goChannel[0], false);
        ExtendFuncHelper.TrySetActive(m_goChannel[1], false);
        ExtendFuncHelper.TrySetActive(m_goChannel[2], false);
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(this.m_tran).onPointerClick += OnClickChat;
        this.AddEventListener<ChatMsgTips>("UI_GET_CHAT_MSG", GetNewChatMsg);
    }

    public override void OnShow()
    {
        // Slot count and channel are set only on the first show, and later shows reuse them;
        // without parameters, two slots are used.
        if (-1 == mChatSlot)
        {
            if (HasParams(1))
            {
                mChatSlot = (int)m_params[0];
                mChatMainChannel = (CHAT_CHANNEL)m_params[1];
            }
            else
            {
                mChatSlot = 2;
                mChatMainChannel = CHAT_CHANNEL.CC_LOCALSERVER; // 世界
            }
        }

        // The flag passed to NetChatData is true only for the room and team channels.
        bool bwithTeam = (mChatMainChannel == CHAT_CHANNEL.CC_ROOM || mChatMainChannel == CHAT_CHANNEL.CC_TEAM);
        NetChatData.InitChatMsgTipsRoom(mChatSlot, bwithTeam);
        // Redraws only when NetChatData holds a last message; otherwise the slots stay as Init or
        // the previous update left them.
        if (null != NetChatData.m_lastMsg)
        {
            UpdateChat();
        }
    }

    public void GetNewChatMsg(ChatMsgTips data)
    {
        UpdateChat();
    }

    private void UpdateChat()
    {
        ExtendFuncHelper.TrySetActive(m_goChannel[0], false);
        ExtendFuncHelper.TrySetActive(m_goChannel[1], false);
        ExtendFuncHelper.TrySetActive(m_goChannel[2], false);
        int index = 0;
        List<ChatMsgTips> tipsList = NetChatData.GetChatMsgTips(mChatMainChannel);
        // Walks the list from its end, so the newest tip goes to slot 0. Example: 5 tips and 2
        // slots give tipsIndex 4 then 3; with 1 tip, only slot 0 is filled.
        for (int i = 0; i < mChatSlot; ++i)
        {
            int tipsIndex = tipsList.Count - 1 - i;
            if (tipsIndex >= 0)
            {
                OnNewChatMsg(tipsList[tipsIndex], m_imgChannel[index], m_txtChannel[index], m_txtChatMsg[index], m_motionText[index], m_linetest[index]);
                ExtendFuncHelper.TrySetActive(m_goChannel[index], true);
                index++;
            }
        }
        // The delay gives the measuring Texts time to lay out their new strings before UpdateView
        // reads their character positions.
        TimerManager.SetTimeOut(0.03f, UpdateView);
    }
    void UpdateView()
    {
        for (int i = 0; i < mChatSlot; ++i)
        {
            if (!string.IsNullOrEmpty(m_linetest[i].text))
            {
                // Finds the first character whose cursor x, converted to units, passes 15 less
                // than the line width; that character count is where the line gets cut.
                var verts = m_linetest[i].cachedTextGenerator.GetCharactersArray();
                int vcount = -1;

                float width = m_txtChatMsg[i].rectTransform.sizeDelta.x;
                float pixelsPerUnit = m_txtChatMsg[i].pixelsPerUnit;

                for (int j = 0; j < verts.Length; ++j)
                {
                    if (verts[j].cursorPos.x / pixelsPerUnit > width - 15)
                    {
                        vcount = j;
                        break;
                    }
                }
                if (-1 == vcount)
                {
                    m_txtChatMsg[i].text = m_linetest[i].text;
                }
                else
                {
                    string strTmp = m_linetest[i].text;
                    // A motion code is a '#' followed by two characters, so a '#' among the last
                    // two kept characters would leave a partial code. The cut then moves back to
                    // just before that '#'. Example: vcount 20 with '#' at index 18 becomes 18
                    // before the "..." is appended.
                    if ('#' == strTmp[vcount - 1])
                    {
                        vcount--;
                    }
                    else if ('#' == strTmp[vcount - 2])
                    {
                        vcount -= 2;
                    }
                    m_txtChatMsg[i].text = m_linetest[i].text.Substring(0, vcount) + "...";
                }

                m_motionText[i].Create(null);
            }
            else
            {
                // Slots with no measured message get empty text, which UpdateView2 uses to hide
                // them.
                m_txtChatMsg[i].text = "";
            }
        }
        // A second delay runs UpdateView2 after the truncated lines have been set.
        TimerManager.SetTimeOut(0.03f, UpdateView2);
    }
    void UpdateView2()
    {
        for (int i = 0; i < mChatSlot; ++i)
        {
            if (string.IsNullOrEmpty(m_txtChatMsg[i].text))
            {
                ExtendFuncHelper.TrySetActive(m_goChannel[i], false);
            }
            else
            {
                // Stacks lines downward from slot 0 in 30-unit steps; for example, slot 2 sits 60
                // units below slot 0.
                m_goChannel[i].transform.localPosition = m_goChannel[0].transform.localPosition - new Vector3(0, i * 30, 0);
            }
        }
    }

    public override void OnHide()
    {

    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
    }

    /// <summary>
    /// The parameters shadow the same-named fields, so only the widgets of the slot passed in are
    /// touched. Only the measuring Text receives the message here; UpdateView writes the visible
    /// line later.
    /// </summary>
    void OnNewChatMsg(ChatMsgTips tips, Image m_imgChannel, Text m_txtChannel, Text m_txtChatMsg, MotionText m_motionText, Text linetest)
    {
        ExtendFuncHelper.TrySetActive(m_goChatTips, true);
        // Room, team and fight tips share the room label; any other channel leaves the previous
        // label in place.
        if (tips.m_eChannel == CHAT_CHANNEL.CC_LOCALSERVER)
        {
            m_txtChannel.text = "世界";
        }
        else if (tips.m_eChannel == CHAT_CHANNEL.CC_FRIEND)
        {
            m_txtChannel.text = "好友";
        }
        else if (tips.m_eChannel == CHAT_CHANNEL.CC_ROOM)
        {
            m_txtChannel.text = "房间";
        }
        else if (tips.m_eChannel == CHAT_CHANNEL.CC_TEAM)
        {
            m_txtChannel.text = "房间";
        }
        else if (tips.m_eChannel == CHAT_CHANNEL.CC_FIGHT)
        {
            m_txtChannel.text = "房间";
        }

        string showMsg;
        // A tip without a sender name shows the bare message; otherwise it shows "name: message".
        if (string.IsNullOrEmpty(tips.m_strName))
        {
            showMsg = tips.m_strChatMsg;
        }
        else
        {
            showMsg = tips.m_strName + ": " + tips.m_strChatMsg;
        }

        linetest.text = showMsg;
    }

    /// <summary>
    /// For the room, team and fight channels, opens the small chat panel on that channel with an
    /// otherwise empty tip. For other channels, it passes the newest tip, or no parameters when the
    /// list is null, empty or ends in null.
    /// </summary>
    void OnClickChat(GameObject target, PointerEventData eventData)
    {
        var list = NetChatData.GetChatMsgTips(mChatMainChannel);

        if (CHAT_CHANNEL.CC_ROOM == mChatMainChannel)
        {
            ChatMsgTips emptyTips = new ChatMsgTips();
            emptyTips.m_eChannel = CHAT_CHANNEL.CC_ROOM;
            UIManager.PopPanel<PanelChatSmall>(new object[] { emptyTips }, true);
            return;
        }
        if (CHAT_CHANNEL.CC_TEAM == mChatMainChannel)
        {
            ChatMsgTips emptyTips = new ChatMsgTips();
            emptyTips.m_eChannel = CHAT_CHANNEL.CC_TEAM;
            UIManager.PopPanel<PanelChatSmall>(new object[] { emptyTips }, true);
            return;
        }
        if (CHAT_CHANNEL.CC_FIGHT == mChatMainChannel)
        {
            ChatMsgTips emptyTips = new ChatMsgTips();
            emptyTips.m_eChannel = CHAT_CHANNEL.CC_FIGHT;
            UIManager.PopPanel<PanelChatSmall>(new object[] { emptyTips }, true);
            return;
        }

        if (null == list || 0 == list.Count || null == list[list.Count - 1])
        {
            UIManager.PopPanel<PanelChatSmall>();
        }
        else
        {
            UIManager.PopPanel<PanelChatSmall>(new object[] { list[list.Count - 1] }, true);
        }
    }
}
