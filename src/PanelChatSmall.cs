/*
 * Runs a small chat window with world, friend, room, team and fight tabs, on top of the chat
 * records and send calls kept in NetChatData. ShowTab sets m_curFrameType. That value then decides
 * which stored list the ChatView shows, which channel SendChatMsg sends on, and which incoming
 * messages OnNewChatMsg appends. SwitchPersonChat narrows the friend tab to one partner, kept in
 * m_curSpeakTo. OnShow picks the starting tab from the panel parameters and shows or hides tabs
 * depending on which other panels are open. Each frame, Update locks the input field during the
 * send cooldown or below the world-chat level, and tracks the upward drag that marks a voice
 * recording for cancelling.
 */
using System;
using System.Collections.Generic;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using FNSDK;

public class PanelChatSmall : BasePanel
{
    // 聊天字数限制.
    private const int CHAT_CHARACTER_LIMIT = 30;

    private GameObject m_goSmallPlayer;
    private GameObject m_goSmallChat;
    private GameObject m_goSmallTalkTo;
    private Text m_txtSmallTalkTo;
    private RectTransform m_goSmallChatRect; 
    private GameObject m_goSmallInput;
    private GameObject m_audio_go;
    private ChatView m_smallChatView;
    private int m_unreadMsgCount;
    private DataGrid m_smallPlayerData;
    private InputField m_smallInputField;
    private Text m_smallInputFieldPlaceHolder;
    private GameObject m_goNewMsgPlayerNum;
    private Text m_txtNewMsgPlayerNum;
    /// <summary>
    /// Current tab. Only ShowTab assigns it, and sending, display, the input lock and the
    /// friend-bubble logic all branch on it.
    /// </summary>
    private FRAME_TYPE m_curFrameType;
    private Toggle m_toggleWorld;
    private Toggle m_toggleFriend;
    private Toggle m_togglePersonRoom;
    private Toggle m_togglePersonTeam;
    private Toggle m_togglePersonFight;
    private Button m_btnAudioAction;
    private Button m_sendback;
    private Button m_motion_btn;

    private GameObject m_goCorpsBubble;
    private GameObject m_goLegionBubble;

    /// <summary>
    /// One reused instance: ShowTab calls Reset on it and SwitchPersonChat copies a record into it.
    /// A player id of 0 is treated as "no partner chosen" by OnNewChatMsg and OnUpdateFriendList.
    /// </summary>
    private readonly PlayerChatRecord m_curSpeakTo = new PlayerChatRecord();

    /// <summary>
    /// Filled with five tab toggles in Init. ShowTab indexes it with the new tab type, so ShowTab
    /// may only be given one of those five keys, or the dictionary lookup throws.
    /// </summary>
    private Dictionary<FRAME_TYPE, Toggle> m_chanelFrameDic = new Dictionary<FRAME_TYPE, Toggle>();


    private Vector2 chatInfoPos;
    private Vector2 chatInfoSize;

    private Text m_onlineText;

    //喇叭
    private Button mBtnLaba;

    private Button mBtnAudio;               // 声音按钮.

    /// <summary>
    /// Update treats -Vector2.one as "no press in progress"; OnAudioBtnUp writes that value back on
    /// release.
    /// </summary>
    private Vector2 mStartPosWhenAudioBtnMouseDown;     // 录音按钮鼠标按下时的位置.

    //左下角快捷菜单
    private Button mBtnShortCut;

    //聊天框的LayoutElement
    private UnityEngine.UI.LayoutElement mChatLayout;

    // 世界频道等级
    private int mCfgWorldChatLvl = 0;

    // 世界频道CD
    private int mCfgWorldChatCd = 0;

    // 输入框CD开始时间
    private float mChatCdStartTime = 0;


    // 好友列表.
    private List<FriendData> mChatFriendList = new List<FriendData>();


    // 好友列表Id的HashSet.
    private HashSet<long> mChatFriendIdHashSet = new HashSet<long>();

    // 打开与好友的私聊.
    public static void Chat(FriendData friendData)
    {
        // Slot 0 stays null. A two-element array is what routes OnShow into its friend branch,
        // which reads the friend from slot 1.
        object[] args = new object[2];
        args[1] = friendData;
        UIManager.PopPanel<PanelChatSmall>(args, true, null, true, LayerType.TV, false, 0.5f);
    }

    public PanelChatSmall()
    {
        // Registers the prefab plus the UI prefabs and atlases to preload, including the emote
        // panel opened from the motion button.
        SetPanelPrefabPath("UI/Chat/PanelChatSmall");

        AddPreLoadRes("UI/Chat/PanelChatSmall", EResType.UI);
        AddPreLoadRes("UI/Chat/ItemChat", EResType.UI);
        AddPreLoadRes("Atlas/Chat", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/HeadIcon", EResType.Atlas);
        AddPreLoadRes("Atlas/MatchRank", EResType.Atlas);
        AddPreLoadRes("Atlas/RoleIcon", EResType.Atlas);

        AddPreLoadPanel<PanelChatMotion>();
    }

    public override void Init()
    {
        // Every widget is found by a fixed child path under m_tran, so renaming or moving a node
        // in the prefab breaks the matching lookup here.
        m_goSmallPlayer = m_tran.Find("frame_small/chat/player").gameObject;
        m_goSmallChat = m_tran.Find("frame_small/chat/chat_view/chat_info").gameObject;
        mChatLayout = m_tran.Find("frame_small/chat/chat_view").GetComponent<UnityEngine.UI.LayoutElement>();
        m_goSmallChatRect = m_goSmallChat.GetComponent<RectTransform>(); 
        m_goSmallInput = m_tran.Find("frame_small/input").gameObject;
        m_smallChatView = m_tran.Find("frame_small/chat/chat_view/chat_info/content").gameObject.AddComponent<ChatView>();
        m_smallPlayerData = m_tran.Find("frame_small/chat/player/ScrollDataPlayer/content").gameObject.AddComponent<DataGrid>();
        m_smallPlayerData.SetItemRender(m_tran.Find("frame_small/chat/player/ScrollDataPlayer/content/ItemPlayerInfo").gameObject, typeof(ItemPlayerRecord));
        // The player list reuses item renders as it scrolls. UpdateFriendBubble therefore searches
        // ItemRenders by the bound data's player id, not by position.
        m_smallPlayerData.useLoopItems = true;
        m_smallPlayerData.autoSelectFirst = false;
        m_smallInputField = m_tran.Find("frame_small/input/InputField").GetComponent<InputField>();
        // Runs for each typed character, so emoji are rejected as they are entered; SendChatMsg
        // strips them again before sending.
        m_smallInputField.onValidateInput += Util.OnValidateEmojiInput;      // 限制输入法输入emoji.
        m_smallInputFieldPlaceHolder = m_smallInputField.placeholder.GetComponent<Text>();
        // The field's limit, which its prefab set; OnSelectedMotion adds an emote only within it.
        m_smallInputField.characterLimit = 50;

        // 综合.
        m_toggleWorld = m_tran.Find("frame_small/grid/ToggleWorld").GetComponent<Toggle>();
        // Each toggle goes into m_chanelFrameDic under its tab type; InitEvent and ShowTab both
        // walk that dictionary.
        m_chanelFrameDic.Add(FRAME_TYPE.SMALL_WORLD, m_toggleWorld);
        // 好友.
        m_toggleFriend = m_tran.Find("frame_small/grid/ToggleFriend").GetComponent<Toggle>();
        m_chanelFrameDic.Add(FRAME_TYPE.SMALL_FRIEND, m_toggleFriend);
        // 房间.
        m_togglePersonRoom = m_tran.Find("frame_small/grid/ToggleRoom").GetComponent<Toggle>();
        m_chanelFrameDic.Add(FRAME_TYPE.SMALL_ROOM, m_togglePersonRoom);
        // 队伍.
        m_togglePersonTeam = m_tran.Find("frame_small/grid/ToggleTeam").GetComponent<Toggle>();
        m_chanelFrameDic.Add(FRAME_TYPE.SMALL_TEAM, m_togglePersonTeam);
        // 战斗.
        m_togglePersonFight = m_tran.Find("frame_small/grid/ToggleFight").GetComponent<Toggle>();
        m_chanelFrameDic.Add(FRAME_TYPE.SMALL_FIGHT, m_togglePersonFight);

        // 按钮.
        mBtnShortCut = m_tran.Find("frame_small/input/btnShortCut").GetComponent<Button>();
        mBtnAudio = m_tran.Find("frame_small/input/audio").GetComponent<Button>();
        mBtnLaba = m_tran.Find("frame_small/input/btnLaba").GetComponent<Button>();
        m_goNewMsgPlayerNum = m_tran.Find("frame_small/grid/ToggleFriend/bubble").gameObject;
        m_txtNewMsgPlayerNum = m_tran.Find("frame_small/grid/ToggleFriend/bubble/Text").GetComponent<Text>();

        m_btnAudioAction = m_tran.Find("frame_small/input/audio_action_btn").GetComponent<Button>();
        // The audio action button starts hidden, and OnHide hides it again.
        m_btnAudioAction.gameObject.TrySetActive(false);

        m_sendback = m_tran.Find("frame_small/input/send_back").GetComponent<Button>();
        m_motion_btn = m_tran.Find("frame_small/input/motion_btn").GetComponent<Button>();
        m_onlineText = m_tran.Find("frame_small/chat/player/online/txt_num").GetComponent<Text>();

        Util.SetGrayShader(mBtnLaba);
        Util.SetGrayShader(mBtnShortCut);

        // Both settings are read once here. BanChat and GetChatCd use these cached values for the
        // rest of the panel's life.
        mCfgWorldChatLvl = ConfigMgr.GetTextCfg<ConfigMisc>()["world_chat_lvl"].ValueInt;
        mCfgWorldChatCd = ConfigMgr.GetTextCfg<ConfigMisc>()["world_chat_cd"].ValueInt;

        m_goSmallTalkTo = m_tran.Find("frame_small/chat/chat_view/TalkTo").gameObject;
        m_txtSmallTalkTo = m_tran.Find("frame_small/chat/chat_view/TalkTo/Text").GetComponent<Text>();
    }

    public override void InitEvent()
    {
        // Acts as a toggle: a second click closes the emote panel, while the first opens it with
        // this panel passed in and sends picked emotes to OnSelectedMotion.
        UGUIClickHandler.Get(m_motion_btn.gameObject).onPointerClick += (GameObject target, PointerEventData evt) => 
        {
            if (UIManager.IsOpen<PanelChatMotion>())
            {
                UIManager.GetPanel<PanelChatMotion>().HidePanel();
            }
            else
            {
                UIManager.PopChatPanel<PanelChatMotion>(null, false, this).MotionSelected = OnSelectedMotion;
            }
        };

        UGUIClickHandler.Get(m_tran.Find("frame_small/close").gameObject).onPointerClick += (GameObject param0, PointerEventData param1) =>
        {
            HidePanel();
        };
        // Gives every tab toggle a click handler that calls ShowTab with its own key.
        Dictionary<FRAME_TYPE, Toggle>.Enumerator moveNext = m_chanelFrameDic.GetEnumerator();
        while (moveNext.MoveNext()) 
        {
            FRAME_TYPE frameType = moveNext.Current.Key;
            // frameType is declared inside the loop body, so each lambda keeps its own tab type
            // instead of all sharing the last one.
            UGUIClickHandler.Get(moveNext.Current.Value.gameObject).onPointerClick += (GameObject param0, PointerEventData param1) =>
            {
                ShowTab(frameType);
            };
        }
        UGUIClickHandler.Get(m_sendback.gameObject).onPointerClick += OnBtnSendChatMsgClick;
        // Raised for incoming messages and also by SendChatMsg for the local echo of a friend
        // message.
        AddEventListener<ChatRecord>("UI_NEW_CHAT_MSG", OnNewChatMsg);

        // 语音合成api回调
        AddEventListener<int, string>("sdk_speech_complete", OnSpeechHandler);
        // Only the bubble is refreshed here; OnUpdateNewMsgPlayerNum also re-sorts the friend
        // list.
        AddEventListener("UI_NEW_MSG_PLAYER_NUM", OnUpdateNewMsgPlayerNumBubble);

        // Lets other code send through this panel with an optional voice code and duration, using
        // the same channel choice as typed text.
        AddEventListener<string, string, float>("UI_PANEL_CHAT_SEND_MSG", SendChatMsg);
        
        // Recording is driven by press and release, not by click: pressing opens the recording
        // panel and releasing ends or cancels the recording.
        UGUIUpDownHandler.Get(this.mBtnAudio).onPointerUp += OnAudioBtnUp;
        UGUIUpDownHandler.Get(this.mBtnAudio).onPointerDown += OnAudioBtnDown;
    }

    private void OnAudioBtnDown(GameObject target, PointerEventData eventData)
    {
        // 关闭动作面板.
        if( UIManager.IsOpen<PanelChatMotion>() )
        {
            UIManager.GetPanel<PanelChatMotion>().HidePanel();
        }

        // Checks run in order, and each failure shows a tip and returns before any recording state
        // changes: voice switch, then world level, then SDK support.
        if (!GlobalConfig.tSwitch.voice)
        {
            TipsManager.Instance.showTips("语音功能未开放", Vector4.zero);
            return;
        }

        // This check uses NetChatData.MinChatLvl, while the input lock in BanChat uses the
        // configured mCfgWorldChatLvl.
        if (m_curFrameType == FRAME_TYPE.SMALL_WORLD && PlayerSystem.roleData.level < NetChatData.MinChatLvl)        // 世界频道等级修改.
        {
            TipsManager.Instance.showTips("Lv." + NetChatData.MinChatLvl + "开启世界频道发言", Vector4.zero);
            return;
        }

        if (!SdkManager.Instance.IsSupport("Audio"))
        {
            TipsManager.Instance.showTips("自动更新版本不支持语音功能，请到官网下载最新安装包", Vector4.zero);
            return;
        }

        // Stored so Update can measure how far the pointer has moved up since the press.
        mStartPosWhenAudioBtnMouseDown = eventData.position;

        // Only opens the recording panel; this method does not call VoiceRecord directly.
        UIManager.PopChatPanel<PanelVoiceRecord>();
    }

    private void OnAudioBtnUp(GameObject target, PointerEventData eventData)
    {
        // IsPrepareCancel is set by Update while the pointer is held, so releasing after dragging
        // up far enough discards the recording instead of ending it.
        if (VoiceRecord.IsPrepareCancel)
        {
            VoiceRecord.CancelRecording();      
        }
        else
        {
            VoiceRecord.EndRecording();
        }

        // Resets the marker so Update stops changing IsPrepareCancel until the next press.
        mStartPosWhenAudioBtnMouseDown = -Vector2.one;
    }
    
    /// <summary>
    /// 选择动作.
    /// </summary>
    /// <param name="key"></param>
    private void OnSelectedMotion(string key)
    {
        // An emote is dropped silently while the send cooldown is running, if it would exceed the
        // field's limit, or when world chat is banned. These are the same conditions that disable
        // the field in UpdateInputField.
        if(GetChatCd() > 0)
        {
            return;
        }

        // Example: with a limit of 50, 45 characters typed and a 6-character key, 51 > 50, so the
        // emote is rejected rather than cut off.
        if (this.m_smallInputField.text.Length + key.Length > this.m_smallInputField.characterLimit)
        {
            return;
        }

        if (BanChat())
        {
            return;
        }

        // The emote is only appended to the input; it is sent with the text when the send button
        // is pressed.
        this.m_smallInputField.text += key;
    }

    private void OnAllMsgReaded()
    {
        m_unreadMsgCount = 0;
    }

    private void OnNewUnreadMsgAdd()
    {
        m_unreadMsgCount++;
    }

    private void OnAudioBtnClick(GameObject target, PointerEventData eventData)
    {
        // 关闭动作面板.
        if( UIManager.IsOpen<PanelChatMotion>() )
        {
            UIManager.GetPanel<PanelChatMotion>().HidePanel();
        }
    }

    private void OnSpeechHandler(int status, string msg)
    {
    }

    // 外部接口，显示聊天界面.
    public override void OnShow()
    {
        // 默认值显示世界频道.
        if( m_params == null )
        {
            // With no parameters the panel always opens on the world tab.
            ShowTab(FRAME_TYPE.SMALL_WORLD);
        }
        else if( m_params.Length >= 2 )
        {
            // Builds a fresh record from the friend data and counts a positive handle as online.
            FriendData friendData = (FriendData)m_params[1];
            PlayerChatRecord rcd = new PlayerChatRecord();    
            rcd.m_isFriend = true;
            rcd.m_iPlayerId = friendData.playerId;
            rcd.m_strName = friendData.name;
            rcd.m_iLevel = friendData.level;
            rcd.m_bOnline = friendData.handle > 0;
            // Turning the toggle on and showing the friend tab first means SwitchPersonChat finds
            // the friend tab already active and skips its own ShowTab.
            m_toggleFriend.isOn = true;
            ShowTab(FRAME_TYPE.SMALL_FRIEND);
            // The partner is registered as a guest before the conversation is opened.
            NetChatData.AddGuest(rcd);
            SwitchPersonChat(rcd);
        }
        else if( m_params.Length >= 1)        
        {
            // With one parameter, slot 0 must be a ChatMsgTips; its channel picks the tab, and any
            // channel not listed falls back to world.
            ChatMsgTips tip = (ChatMsgTips)m_params[0];
            if( tip.m_eChannel == CHAT_CHANNEL.CC_FRIEND )
            {
                PlayerChatRecord rcd = tip.m_rcd;
                // Whether the sender counts as a friend is looked up again here, not taken from
                // the tip.
                rcd.m_isFriend = FriendModel.IsFriend(rcd.m_iPlayerId);
                if (rcd.m_isFriend)
                {
                    m_toggleFriend.isOn = true;
                    ShowTab(FRAME_TYPE.SMALL_FRIEND);
                    NetChatData.AddGuest(rcd);
                }
                else
                {
                    NetChatData.AddGuest(rcd);
                }

                // Even for a non-friend sender, SwitchPersonChat moves to the friend tab when it
                // is not already current.
                SwitchPersonChat(rcd);
            }
            else if( tip.m_eChannel == CHAT_CHANNEL.CC_LOCALSERVER )
            {
                ShowTab(FRAME_TYPE.SMALL_WORLD);  
            }
            else if( tip.m_eChannel == CHAT_CHANNEL.CC_ROOM )
            {
                ShowTab(FRAME_TYPE.SMALL_ROOM);
            }
            else if( tip.m_eChannel == CHAT_CHANNEL.CC_TEAM )
            {
                ShowTab(FRAME_TYPE.SMALL_TEAM);
            }
            else if (tip.m_eChannel == CHAT_CHANNEL.CC_FIGHT)
            {
                ShowTab(FRAME_TYPE.SMALL_FIGHT);
            }
            else
            {
                ShowTab(FRAME_TYPE.SMALL_WORLD);
            }
        }

        // 默认值没有处于组队系统中,仅仅在组队系统中才会开启聊天.
        m_togglePersonTeam.gameObject.TrySetActive(UIManager.IsOpen<PanelMatchRoom>() || UIManager.IsOpen<PanelCustomRoom>());

        // 非房间界面, 隐藏房聊.
        m_togglePersonRoom.gameObject.TrySetActive(UIManager.IsOpen<PanelBattleRoom>());

        // 战斗界面增加战斗频道.
        if (UIManager.IsOpen<PanelBalance>() || UIManager.IsOpen<PanelBalanceHide>())
        {
            // On the balance screens the fight tab replaces world and friend; the team and room
            // toggles follow the checks above independently.
            m_togglePersonFight.gameObject.TrySetActive(true);
            m_toggleWorld.gameObject.TrySetActive(false);
            m_toggleFriend.gameObject.TrySetActive(false);
        }
        else
        {
            m_togglePersonFight.gameObject.TrySetActive(false);

            m_toggleWorld.gameObject.TrySetActive(true);
            m_toggleFriend.gameObject.TrySetActive(true);
        }

        // Refreshes the unread bubble and, on the friend tab with no partner chosen, re-sorts the
        // friend list.
        OnUpdateNewMsgPlayerNum();
    }
    private void UpdateCheckBaidu()
    { 
    }

    public override void OnHide()
    {
        // Puts the input widgets back to their default visibility, so the next show starts with
        // typing enabled and the audio action button hidden.
        m_smallInputField.gameObject.TrySetActive(true);
        m_motion_btn.gameObject.TrySetActive(true);
        m_sendback.gameObject.TrySetActive(true);
        m_btnAudioAction.gameObject.TrySetActive(false);
    }

    public override void OnDestroy()
    {
    }

    public override void Update()
    {
        UpdateCheckBaidu();
        // Runs every frame, so the placeholder countdown and the lock follow the cooldown without
        // any timer.
        UpdateInputField();

        // Only while a recording is running and a press position was stored by OnAudioBtnDown.
        if (VoiceRecord.IsRecording && mStartPosWhenAudioBtnMouseDown != -Vector2.one)
        {
            float prepareCancelDis = 0.3937f; // 英寸.
            // 0.3937 inches is one centimetre; at a dpi of 160 the threshold is about 63 pixels.
            // If Screen.dpi reports 0, the threshold is 0 and any upward move counts.
            float prepareCancelDisPixel = prepareCancelDis * Screen.dpi;
            // Screen y grows upward, so a positive difference means the pointer moved above the
            // press point. Moving back below the threshold clears the flag again.
            if( Input.mousePosition.y - mStartPosWhenAudioBtnMouseDown.y > prepareCancelDisPixel )
            {
                VoiceRecord.IsPrepareCancel = true;
            }
            else
            {
                VoiceRecord.IsPrepareCancel = false;
            }
        }

    }

    /// <summary>
    /// 更新聊天输入框.
    /// </summary>
    private void UpdateInputField()
    {
        // The cooldown is checked first, so its countdown text takes precedence over the level
        // message.
        float delta = GetChatCd();
        if(delta > 0)
        {
            // delta is a whole number of seconds from GetChatCd, for example "7秒后可发言".
            m_smallInputFieldPlaceHolder.text = String.Format("{0}秒后可发言", delta);
            m_smallInputField.enabled = false;
            return;
        }

        // Only affects the world tab; other tabs are never level-locked here.
        if(BanChat())
        {
            m_smallInputFieldPlaceHolder.text = "Lv." + mCfgWorldChatLvl + "开启世界频道发言";
            m_smallInputField.enabled = false;
            return;
        }

        // Reached only when neither lock applies, and restores both the field and its placeholder.
        m_smallInputField.enabled = true;
        m_smallInputFieldPlaceHolder.text = "请点击输入";
    }

    private void OnBtnSendChatMsgClick(GameObject target, PointerEventData eventData)
    {
        // Clicking during the cooldown does nothing and keeps the typed text.
        if(GetChatCd() > 0)
        {
            return;
        }

        // 关闭任何已经打开的工具栏.
        if ( UIManager.IsOpen<PanelChatMotion>() )
        {
            UIManager.GetPanel<PanelChatMotion>().HidePanel();
        }

        // The cooldown restarts after every click past the check, for every tab, and the field is
        // then cleared.
        SendChatMsg(m_smallInputField.text);
        mChatCdStartTime = Time.time;
        if (m_smallInputField != null)
        {
            m_smallInputField.text = "";
        }
    }

    /// <summary>
    /// Picks the channel from the current tab. It returns early only when both the text and the
    /// voice code are empty, so a voice message with no text is still sent.
    /// </summary>
    private void SendChatMsg(string content, string vcode = "", float vtime = 0)
    {
        // 空文本不需要发送.
        if(string.IsNullOrEmpty(content) && string.IsNullOrEmpty(vcode))
        {
            return;
        }

        // Emoji are stripped first, then the word filter runs on the result.
        content = WordFiterManager.Fiter(Util.FilterEmoji(content));

        // Defaults to the world server channel with no target; only the final else branch sets a
        // target player.
        CHAT_CHANNEL channel = CHAT_CHANNEL.CC_LOCALSERVER;
        long speakToId = 0;
        if( m_curFrameType == FRAME_TYPE.SMALL_ROOM)
        {
            channel = CHAT_CHANNEL.CC_ROOM;
        }
        else if( m_curFrameType == FRAME_TYPE.SMALL_TEAM)
        {
            channel = CHAT_CHANNEL.CC_TEAM;
        }
        else if( m_curFrameType == FRAME_TYPE.SMALL_WORLD)
        {
            channel = CHAT_CHANNEL.CC_LOCALSERVER;
        }
        else if (m_curFrameType == FRAME_TYPE.FIGHT_KILLER)
        {
            channel = CHAT_CHANNEL.CC_FIGHT_KILLER;
        }
        else if (m_curFrameType == FRAME_TYPE.FIGHT_SURVIVOR)
        {
            channel = CHAT_CHANNEL.CC_FIGHT_SURVIVOR;
        }
        else if (m_curFrameType == FRAME_TYPE.SMALL_FIGHT)
        {
            channel = CHAT_CHANNEL.CC_FIGHT;
        }
        else
        {
            // Tabs not matched above, including the friend tab, send to the current partner's id.
            speakToId = m_curSpeakTo.m_iPlayerId;
            List<ChatRecord> rcds = NetChatData.GetPersonChatRcds(m_curSpeakTo.m_iPlayerId);
            ChatRecord rcd = new ChatRecord();
            rcd.m_iHead = PlayerSystem.roleData.icon;
            rcd.m_strName = PlayerSystem.roleData.name;
            rcd.m_strChatInfo = content;
            rcd.m_otherInfo = new ChatOtherInfo()
            {
                vcode = vcode,
                vtime = vtime,
            };
            rcd.m_isMyself = true;
            if( m_curFrameType == FRAME_TYPE.SMALL_FRIEND)
            {
                channel = CHAT_CHANNEL.CC_FRIEND;
                rcd.m_eChannel = CHAT_CHANNEL.CC_FRIEND;
                rcd.m_iPlayerId = PlayerSystem.roleId;
                // Records are kept newest first, so the echo goes to index 0; OnNewChatMsg then
                // reads rcds[0] to display it.
                rcds.Insert(0, rcd);
                // Only friend messages are echoed locally; the other channels wait for the message
                // to come back through UI_NEW_CHAT_MSG.
                GameDispatcher.Dispatch<ChatRecord>("UI_NEW_CHAT_MSG", rcd);
            }
        }
        // Sends on every path that gets past the empty check; the local echo above does not
        // replace this call.
        NetChatData.SndChatInfo((int)channel, speakToId, content, vcode, vtime);
    }

    /// <summary>
    /// Switching tabs always drops the private-chat partner and clears the input, so typed text is
    /// lost on any tab change.
    /// </summary>
    private void ShowTab(FRAME_TYPE eType)
    {
        // 关闭动作栏
        if( UIManager.IsOpen<PanelChatMotion>() )
        {
            UIManager.GetPanel<PanelChatMotion>().HidePanel();
        }

        // Must run before m_curFrameType changes. SwitchPersonChat relies on this reset happening
        // inside ShowTab before it copies the new partner.
        m_curSpeakTo.Reset();
        m_tran.Find("frame_small/grid/ToggleFriend/Label").GetComponent<Text>().text = "好友";
        m_tran.Find("frame_small/grid/TogglePrivate/Label").GetComponent<Text>().text = "私聊";
        m_curFrameType = eType;

        Dictionary<FRAME_TYPE, Toggle>.Enumerator moveNext = m_chanelFrameDic.GetEnumerator();
        while (moveNext.MoveNext()) 
        {
            // Turns every toggle off, then turns on only the current one, so exactly one tab is on
            // afterwards.
            moveNext.Current.Value.isOn = false;    
        }

        m_chanelFrameDic[m_curFrameType].isOn = true;

        // 590 is the width shared by the list tabs; only the friend tab narrows it below.
        mChatLayout.preferredWidth = 590;
        m_smallInputField.text = "";

        // 滚动框位置恢复.
        ResizeChatView(0);

        // The friend tab shows the player list and hides the message view until SwitchPersonChat
        // opens a conversation.
        if (m_curFrameType == FRAME_TYPE.SMALL_FRIEND)
        {
            m_goSmallPlayer.TrySetActive(true);
            m_goSmallChat.TrySetActive(false);
            m_goSmallInput.TrySetActive(true);
            // 列表宽度调整.
            mChatLayout.preferredWidth = 425;
            // The message view is narrowed to 425 to match the layout and leave room for the
            // player list.
            this.m_smallChatView.SetWidth(425);

            List<FriendData> friendList = GetChatFriendList();
            
            // The grid is refreshed and filled 0.1 s later by a timer. friendList is the shared
            // mChatFriendList, so the timer shows whatever that list holds when it fires.
            TimerManager.SetTimeOut(0.1f, () => {
                m_smallPlayerData.Refresh();
                m_smallPlayerData.Data = friendList.ToArray();
            });

            int onlinePerson = 0;
            // A non-zero handle counts as online; example text: "好友:3/10" for 3 online out of 10.
            for (int i = 0; i < friendList.Count; ++i)
            {
                if (friendList[i].handle != 0)
                {
                    onlinePerson++;
                }
            }
            m_onlineText.text = string.Format("好友:{0}/{1}", onlinePerson, friendList.Count);
        }
        else if(m_curFrameType == FRAME_TYPE.SMALL_WORLD)
        {
            m_goSmallTalkTo.TrySetActive(false);
            m_goSmallPlayer.TrySetActive(false);
            m_goSmallChat.TrySetActive(true);
            m_goSmallInput.TrySetActive(true);
            // Each list tab shows a snapshot array of its stored records, rebuilt from scratch on
            // every switch.
            ChatRecord[] chats = NetChatData.m_lstLocalServerChatRcds.ToArray();
            this.m_smallChatView.SetWidth(590f);
            m_smallChatView.ReShowAllItems(chats);
        }
        else if( m_curFrameType == FRAME_TYPE.SMALL_ROOM){
            m_goSmallTalkTo.TrySetActive(false);
            m_goSmallPlayer.TrySetActive(false);
            m_goSmallChat.TrySetActive(true);
            m_goSmallInput.TrySetActive(true);
            ChatRecord[] chats = NetChatData.m_lstRoomChatRcds.ToArray();
            this.m_smallChatView.SetWidth(590);
            m_smallChatView.ReShowAllItems(chats);
        }
        else if (m_curFrameType == FRAME_TYPE.SMALL_TEAM)
        {
            m_goSmallTalkTo.TrySetActive(false);
            m_goSmallPlayer.TrySetActive(false);
            m_goSmallChat.TrySetActive(true);
            m_goSmallInput.TrySetActive(true);
            ChatRecord[] chats = NetChatData.m_lstTeamChatRcds.ToArray();
            this.m_smallChatView.SetWidth(590);
            m_smallChatView.ReShowAllItems(chats);
        }
        else if (m_curFrameType == FRAME_TYPE.SMALL_FIGHT)
        {
            m_goSmallTalkTo.TrySetActive(false);
            m_goSmallPlayer.TrySetActive(false);
            m_goSmallChat.TrySetActive(true);
            m_goSmallInput.TrySetActive(true);
            ChatRecord[] chats = NetChatData.m_lstFightChatRcds.ToArray();
            this.m_smallChatView.SetWidth(590);
            m_smallChatView.ReShowAllItems(chats);
        }

        // Hides the unread bubble on the friend tab and shows it elsewhere, depending on the tab
        // just set.
        OnUpdateNewMsgPlayerNum();
    }
    
    // 获取聊天界面好友列表有序没有重复.，需要在关注者和粉丝列表中去重.
    private List<FriendData> GetChatFriendList()
    {
        // Rebuilds and returns the shared mChatFriendList in place. Callers receive the same
        // instance, and OnUpdateFriendList sorts it.
        List<FriendData> followList = FriendModel.mFollowList;
        List<FriendData> fansList = FriendModel.mFansList;
        this.mChatFriendList.Clear();
        this.mChatFriendIdHashSet.Clear();

        // 关注者排前面.
        for (int i = 0; i < followList.Count; ++i)
        {
            this.mChatFriendList.Add(followList[i]);
            this.mChatFriendIdHashSet.Add(followList[i].playerId);
        }
        
        // 再将不重复的粉丝添加到后面.
        for (int i = 0; i < fansList.Count; ++i)
        {
            // Only follow ids go into the set, so a fan already followed is skipped. A fan listed
            // twice in the fans list is still added twice.
            if (!this.mChatFriendIdHashSet.Contains(fansList[i].playerId))
            {
                this.mChatFriendList.Add(fansList[i]);
            }
        }

        return this.mChatFriendList;
    }

    /// <summary>
    /// 是否禁止聊天.
    /// </summary>
    /// <returns></returns>
    private bool BanChat()
    {
        // True only on the world tab when the player's level is below the configured world-chat
        // level.
        return m_curFrameType == FRAME_TYPE.SMALL_WORLD && PlayerSystem.roleData.level < mCfgWorldChatLvl;
    }

    private int GetChatCd()
    {
        // Example: a cooldown of 10, a last send at 100 and now 103.2 gives ceil(6.8) = 7; after
        // 110 it is clamped to 0. The start time begins at 0, so the lock also holds until
        // Time.time first passes the cooldown.
        return Mathf.Max(0, Mathf.CeilToInt(mChatCdStartTime + mCfgWorldChatCd - Time.time));
    }

    /// <summary>
    /// Opens a one-to-one conversation with the given player, moving to the friend tab first if
    /// needed.
    /// </summary>
    public void SwitchPersonChat(PlayerChatRecord rcd)
    {
        m_goSmallTalkTo.TrySetActive(true);
        m_txtSmallTalkTo.text = rcd.m_strName;
        
        // ShowTab resets m_curSpeakTo, so it must run before the Clone below or the new partner
        // would be wiped.
        if (m_curFrameType != FRAME_TYPE.SMALL_FRIEND)
        {
            m_toggleFriend.isOn = true;
            ShowTab(FRAME_TYPE.SMALL_FRIEND);
            NetChatData.AddGuest(rcd);
        }

        m_curSpeakTo.Clone(rcd);
        // An empty record list is created on first contact, so the lookup below always finds an
        // entry.
        if (!NetChatData.m_dicPrivateChatRcds.ContainsKey(m_curSpeakTo.m_iPlayerId))
        {
            NetChatData.m_dicPrivateChatRcds[m_curSpeakTo.m_iPlayerId] = new List<ChatRecord>();
        }
        List<ChatRecord> chats = NetChatData.m_dicPrivateChatRcds[m_curSpeakTo.m_iPlayerId];
        this.m_goSmallChat.TrySetActive(true);
        this.m_goSmallInput.TrySetActive(true);

        // 拉取离线消息.
        NetChatData.FlushOfflineMsg(rcd.m_iPlayerId);

        m_smallChatView.ReShowAllItems(chats.ToArray(), true);
        //滚动框位置调整.
        ResizeChatView(-51);
    }

    private void ResizeChatView(float offsetY)
    {
        // Both the anchored y and the size delta y take the offset: 0 when showing a tab, -51 when
        // a conversation opens with the TalkTo bar.
        m_goSmallChatRect.anchoredPosition = new Vector2(0, offsetY);
        m_goSmallChatRect.sizeDelta = new Vector2(0, offsetY);
    }

    private void OnNewChatMsg(ChatRecord msg)
    {
        // Appends only messages for the channel of the current tab. It reads index 0 of the stored
        // list, which holds the newest record, not msg itself.
        if( msg.m_eChannel == CHAT_CHANNEL.CC_LOCALSERVER )
        {
            if( m_curFrameType == FRAME_TYPE.SMALL_WORLD )
            {
                m_smallChatView.AddItem(NetChatData.m_lstLocalServerChatRcds[0]);
            }
        }
        else if( msg.m_eChannel == CHAT_CHANNEL.CC_FRIEND )
        {
            if( m_curFrameType == FRAME_TYPE.SMALL_FRIEND)
            {
                // A message from someone other than the current partner, and not the player's own,
                // only updates that player's bubble in the list.
                if( m_curSpeakTo.m_iPlayerId != msg.m_iPlayerId && msg.m_iPlayerId != PlayerSystem.roleId )
                {
                    UpdateFriendBubble(msg.m_iPlayerId);
                    return;
                }

                // With no partner chosen, nothing is appended; the player list stays as it is.
                if( m_curSpeakTo.m_iPlayerId == 0)
                {
                    return;
                }

                // Marks the partner's messages as read before the newest record is appended.
                NetChatData.DecNewMsgId(m_curSpeakTo.m_iPlayerId, true);
                List<ChatRecord> rcds = NetChatData.GetPersonChatRcds(m_curSpeakTo.m_iPlayerId);
                if (rcds.Count > 0)
                {
                    m_smallChatView.AddItem(rcds[0]);
                }
            }
        }
        else if( msg.m_eChannel == CHAT_CHANNEL.CC_ROOM )
        {
            if( m_curFrameType == FRAME_TYPE.SMALL_ROOM)
            {
                m_smallChatView.AddItem(NetChatData.m_lstRoomChatRcds[0]);
            }
        }
        else if (msg.m_eChannel == CHAT_CHANNEL.CC_TEAM)
        {
            if (m_curFrameType == FRAME_TYPE.SMALL_TEAM)
            {
                m_smallChatView.AddItem(NetChatData.m_lstTeamChatRcds[0]);
            }
        }
        else if (msg.m_eChannel == CHAT_CHANNEL.CC_FIGHT)
        {
            if (m_curFrameType == FRAME_TYPE.SMALL_FIGHT)
            {
                m_smallChatView.AddItem(NetChatData.m_lstFightChatRcds[0]);
            }
        }
    }

    private void OnUpdateNewMsgPlayerNum()
    {
        // Updates the bubble first, then the friend list.
        OnUpdateNewMsgPlayerNumBubble();
        OnUpdateFriendList();
    }

    private void OnUpdateNewMsgPlayerNumBubble()
    {
        // Both refreshers return early while the panel is closed, because they may be triggered by
        // events.
        if (!IsOpen())
        {
            return;
        }

        // The number shown is how many players have unread messages, not how many messages there
        // are.
        int newMsgsCount = NetChatData.m_lstHasMsgPlayerId.Count;
        if( newMsgsCount == 0 )
        {
            m_goNewMsgPlayerNum.TrySetActive(false);
            m_txtNewMsgPlayerNum.text = "";
            return;
        }

        // On the friend tab the tab bubble is hidden, since per-player bubbles in the list show
        // unread state there.
        if( m_curFrameType == FRAME_TYPE.SMALL_FRIEND )
        {
            m_goNewMsgPlayerNum.TrySetActive(false);
            m_txtNewMsgPlayerNum.text = "";

            return;
        }

        m_goNewMsgPlayerNum.TrySetActive(true);
        m_txtNewMsgPlayerNum.text = newMsgsCount.ToString();
    }

    /// <summary>
    /// 刷新好友列表.
    /// </summary>
    private void OnUpdateFriendList()
    {
        if (!IsOpen())
        {
            return;
        }

        // The list is only rebuilt while the friend tab is showing the player list, that is, with
        // no partner chosen.
        if (m_curFrameType == FRAME_TYPE.SMALL_FRIEND && m_curSpeakTo.m_iPlayerId == 0)
        {
            List<FriendData> friendsList = GetChatFriendList();
            
            // Players with unread messages come first; ties are ordered by ascending player id.
            friendsList.Sort((a, b) =>
            {
                bool containA = NetChatData.m_lstHasMsgPlayerId != null && NetChatData.m_lstHasMsgPlayerId.Exists(id => id == a.playerId);
                bool containB = NetChatData.m_lstHasMsgPlayerId != null && NetChatData.m_lstHasMsgPlayerId.Exists(id => id == b.playerId);
                if (containA && !containB)
                {
                    return -1;
                }
                else if (!containA && containB)
                {
                    return 1;
                }

                // The id difference is cast to int, so the order follows the sign of the truncated
                // difference.
                return (int)(a.playerId - b.playerId);
            });

            m_smallPlayerData.Data = friendsList.ToArray();
        }
    }

    private void UpdateFriendBubble(long playerId)
    {
        // m_curSpeakTo is readonly and set where it is declared, so only the grid check can return
        // here.
        if (null == m_smallPlayerData || null == m_curSpeakTo)
        {
            return;
        }

        // No bubble for the player whose conversation is open.
        if (m_curSpeakTo.m_iPlayerId == playerId)
        {
            return;
        }

        if (m_curFrameType == FRAME_TYPE.SMALL_FRIEND)
        {
            // Walks the visible item renders and updates the first one bound to this player's
            // FriendData.
            for (int i = 0; i < m_smallPlayerData.ItemRenders.Count; i++)
            {
                ItemPlayerRecord item = (ItemPlayerRecord)m_smallPlayerData.ItemRenders[i];
                if (null == item)
                {
                    continue;
                }

                if ( item.m_renderData is FriendData )
                {
                    FriendData friend = item.m_renderData as FriendData;
                    if (friend.playerId == playerId)
                    {
                        // Stops after the first match, so only one render is updated even if the
                        // list holds the same player more than once.
                        item.updateBubble();
                        break;
                    }
                }
            }
        }
    }
}
