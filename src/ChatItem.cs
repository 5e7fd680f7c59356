/*
 * Builds and drives one chat message row from a ChatRecord. CreateView fills in the avatar, level
 * and rank icons, the name, the channel label and the message text. It sizes the bubble and the
 * row, and mirrors the layout to the right for the player's own messages. For voice messages it
 * also sets up the audio button. A click starts loading through SdkManager. The SDK callbacks then
 * switch the row between loading, playing and idle by way of m_startLoadingTime and m_playTime,
 * and Update animates whichever state is active. CreateView must run before any audio callback or
 * Update, because it assigns m_imgAudioIcons and m_txtAudioTime.
 */
using System;
using FNSDK;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 聊天项
/// </summary>
internal class ChatItem : MonoBehaviour {
	public RectTransform m_rect    = null;        // 自身RectTrans

    /// <summary>
    /// Time.time when playback began; -1 means idle, and OnAudioBtnClick reads any value &lt;= 0 as
    /// nothing playing.
    /// </summary>
    private float m_playTime = -1f;                     //播放时间
    /// <summary>
    /// Last icon step drawn by Update; -1 forces a redraw on the first playing frame.
    /// </summary>
    private int m_audioIconIndex = -1;
    /// <summary>
    /// Time.time when loading was requested; -1 means no loading animation is running.
    /// </summary>
    private float m_startLoadingTime = -1f;
    private int m_audioLoadingIndex = -1;

	/// <summary>
	/// Holds the first ChatItem ever constructed; later instances leave it unchanged.
	/// </summary>
	public static ChatItem singleton;
	private ChatRecord m_chatRecord;

    public float m_itemHeight;
    private Text m_txtAudioTime;
    private Image[] m_imgAudioIcons;

	private readonly PopMenuItem[] m_popMenuWorld = null;     // 世界频道弹出菜单数据
	private readonly PopMenuItem[] m_popMenuOther;  // 其它频道弹出菜单数据
	private readonly PopMenuItem[] m_popMenuInTeam;  // 在队中弹出菜单数据
	private readonly PopMenuItem[] m_popMenuNotInTeam;  // 不在队中弹出菜单数据
	private static int currentTeamId;

	/// <summary>
	/// Fills the four readonly menu tables, which can only be assigned here or in their
	/// declarations.
	/// </summary>
	public ChatItem(){
		if(m_popMenuWorld == null) {
			m_popMenuWorld = new PopMenuItem[]{
				new PopMenuItem(){Name = "INVITE", Label = "组队"},
				new PopMenuItem(){Name = "ADDFRIEND", Label = "加为好友"},
				new PopMenuItem(){Name = "LOOKUP", Label = "查看信息"},
				new PopMenuItem(){Name = "PRIVATE", Label = "私聊"},
				new PopMenuItem(){Name = "BLACK", Label = "拉黑"},
				new PopMenuItem(){Name = "SILENT", Label = "禁言"},
			};
		}
		
		if(m_popMenuOther == null) {
			m_popMenuOther = new PopMenuItem[]{
				new PopMenuItem(){Name = "INVITE", Label = "组队"},
				new PopMenuItem(){Name = "ADDFRIEND", Label = "加为好友"},
				new PopMenuItem(){Name = "LOOKUP", Label= "查看信息"},
				new PopMenuItem(){Name = "BLACK", Label = "拉黑"},
			};
		}
		if(m_popMenuInTeam == null) {
			m_popMenuInTeam = new PopMenuItem[]{
				new PopMenuItem(){Name = "ADDFRIEND", Label = "加为好友"},
				new PopMenuItem(){Name = "LOOKUP", Label = "查看信息"},
				new PopMenuItem(){Name = "BLACK", Label = "拉黑"},
				new PopMenuItem(){Name = "JOIN_TEAM", Label = "申请入队"},
			};
		}
		if(m_popMenuNotInTeam == null) {
			m_popMenuNotInTeam = new PopMenuItem[]{
				new PopMenuItem(){Name = "ADDFRIEND", Label = "加为好友"},
				new PopMenuItem(){Name = "LOOKUP", Label = "查看信息"},
				new PopMenuItem(){Name = "BLACK", Label = "拉黑"},
				new PopMenuItem(){Name = "CREATE_TEAM", Label = "组队"},
			};
		}

		if (null == singleton)
		{
			singleton = this;
		}
	}

	public void CreateView(ChatRecord data, float width){
		m_chatRecord = data;
		if( m_chatRecord == null) {
			return;
		}
		// Swaps one rich-text hex colour for another in the record itself, so the stored message
		// text is changed and a later CreateView on the same record finds nothing to replace.
		m_chatRecord.m_strChatInfo = m_chatRecord.m_strChatInfo.Replace ("00EAFF", "503C64");

		RectTransform rect = GetComponent<RectTransform>();
		RectTransform imgHead = rect.Find("headPortrait").GetComponent<RectTransform>();
		Text txtChat = rect.Find("chat").GetComponent<Text>();
		Image imgChatBg = rect.Find("chatBg").GetComponent<Image>();
		HorizontalLayoutGroup info = rect.Find("info").GetComponent<HorizontalLayoutGroup>();
		Text txtChannelLabel = rect.Find("info/channel/Text").GetComponent<Text>();
		Image imgBgChannel = rect.Find("info/channel").GetComponent<Image>();
		Text txtInfo = rect.Find("info/name").GetComponent<Text>();

		// 头像等级
		rect.Find("headPortrait/LevelIcon").gameObject.AddComponent<LevelIcon>().SetData ( m_chatRecord.m_iPlayerId == PlayerSystem.roleId ? PlayerSystem.roleData.level : m_chatRecord.m_level );
		rect.Find("SmallRankIcon").gameObject.AddComponent<SmallRankIcon>().SetData ( m_chatRecord.m_iPlayerId == PlayerSystem.roleId ? Math.Max(PlayerSystem.roleData.grade_survivor, PlayerSystem.roleData.grade_killer) : m_chatRecord.m_rankScore,
			m_chatRecord.m_iPlayerId == PlayerSystem.roleId ? Math.Max(PlayerSystem.roleData.rank_killer_king, PlayerSystem.roleData.rank_survivor_king) > 0 : m_chatRecord.isTop100 );
		rect.Find("headPortrait").gameObject.AddComponent<headPortrait>().SetData ( m_chatRecord.m_iPlayerId == PlayerSystem.roleId ? PlayerSystem.roleData.icon : m_chatRecord.m_iHead );

		RectTransform rkicontrans = rect.Find ("SmallRankIcon").GetComponent<RectTransform> ();
		// A width of 0 keeps the prefab's text width; ChatView passes its own width minus 200.
		if (width != 0) {
			txtChat.rectTransform.sizeDelta = new Vector2(width, txtChat.rectTransform.sizeDelta.y);			
		}


		float boundSubjectMinWidth = 0f;
		float boundSubjectVerticalOffset = 0f;
		// 语音按钮
		RectTransform btnAudio = rect.Find("btnAudio").GetComponent<RectTransform>();
		m_txtAudioTime = rect.Find("btnAudio/Text").GetComponent<Text> ();
		m_imgAudioIcons = new Image[3];
		for (int i = 0; i < m_imgAudioIcons.Length; i++) {
			m_imgAudioIcons [i] = rect.Find ("btnAudio/imgAudioIcon" + i).GetComponent<Image> ();
		}
		bool audioExist = HasAudio ();
		if (audioExist) {
			// The button width grows with clip length, and Mathf.Lerp clamps the fraction to 0..1,
			// so the width stays between 80 and 200. For example, vtime 6 gives 50 + 150 * 0.4 =
			// 110; vtime 1 gives 60, which is raised to 80; vtime 20 gives 200.
			btnAudio.sizeDelta = new Vector2(Mathf.Max(80, Mathf.Lerp(50, 200, m_chatRecord.m_otherInfo.vtime / 15f)), btnAudio.sizeDelta.y);
			boundSubjectMinWidth = btnAudio.sizeDelta.x;
			if (string.IsNullOrEmpty (m_chatRecord.m_strChatInfo) == false) {
				// With both text and voice present, the bubble grows by 35 to hold the button
				// under the text.
				boundSubjectVerticalOffset = 35f;
			}
		}

		m_rect = rect;

		string lvl = "";   // 等级
		string field1 = "";// 段位
		// lvl and field1 are empty, so only the name inside the grey tag produces visible text.
		txtInfo.text = " " + string.Format("<color='#898989'>{0}</color>", m_chatRecord.m_iPlayerId == PlayerSystem.roleId ? PlayerSystem.roleData.name : m_chatRecord.m_strName) + string.Format("<color='#f0a500'>{0}</color>", field1) + string.Format("<color='#898989'>{0}</color>", lvl);
		// 设置显示的消息前缀(哪个频道来的)
		SetChannelIcon(txtChannelLabel, imgBgChannel);

		// 点击头像后弹框操作
		UGUIClickHandler.Get(imgHead.gameObject).onPointerClick += OnClickOperation;

		string strChannel = null;


		string strChatStr = string.Empty;
		{
			strChatStr += string.Format ("<color='#FFFFFF'>{0}</color>", m_chatRecord.m_strChatInfo);
		}
		txtChat.text = strChatStr;
		MotionText motionText = txtChat.gameObject.AddComponent<MotionText> ();
		motionText.MaxImageSize = 25;//修改聊天中表情不和大的bug
		motionText.Create (NetChatData.HandleLinkAction, null, strChannel);

		// 调整背景的尺寸
		float offset = (audioExist ? (m_txtAudioTime.preferredWidth + 10f) : 0f);
		// Bubble width is the text's preferred width, clamped between the audio button width and
		// the text box width, plus 50 padding plus the time label allowance. For example,
		// preferred 300, box 400 and no audio give 350. Height is preferred height + 24 + the
		// audio offset.
		imgChatBg.rectTransform.sizeDelta = new Vector2(Mathf.Clamp(txtChat.preferredWidth, boundSubjectMinWidth, txtChat.rectTransform.sizeDelta.x) + 50 + offset	, txtChat.preferredHeight + 24 + boundSubjectVerticalOffset);
		if (audioExist) {
			Vector2 txtPos = txtChat.rectTransform.anchoredPosition;
			Vector2 bgPos = imgChatBg.rectTransform.anchoredPosition;
			txtChat.rectTransform.anchoredPosition = new Vector2 (txtPos.x, txtPos.y);
			imgChatBg.rectTransform.anchoredPosition = new Vector2 (bgPos.x, bgPos.y);
			if(!string.IsNullOrEmpty(m_chatRecord.m_strChatInfo))
			{
				// Places the button 5 units below the bottom of the text.
				btnAudio.anchoredPosition = new Vector2 (txtPos.x, txtPos.y - txtChat.preferredHeight - 5);
			}
			else
			{
				// With no text, the button takes the text's place, raised by 10.
				btnAudio.anchoredPosition = new Vector2 (txtPos.x, txtPos.y + 10);
			}
			// Own messages are laid out from the right edge, so the button, its time label and the
			// flipped wave icons follow.
			if (m_chatRecord.m_isMyself) {
				SetToRight (btnAudio);
				SetToRight (m_txtAudioTime.rectTransform);
				m_txtAudioTime.alignment = TextAnchor.MiddleRight;
				for (int k = 0; k < m_imgAudioIcons.Length; k++) {
					MirrirToRight (m_imgAudioIcons [k].rectTransform);
				}
			}
			ExtendFuncHelper.TrySetActive(btnAudio.gameObject, true);
			// Shows the clip length rounded up to whole seconds; for example, 2.1 shows 3.
			m_txtAudioTime.text = Mathf.CeilToInt(m_chatRecord.m_otherInfo.vtime) + "”";
			UGUIClickHandler.Get ((btnAudio as Transform)).onPointerClick += OnAudioBtnClick;
		}

		// 调整Item的尺寸
		m_itemHeight = 98 + txtChat.preferredHeight;
		rect.sizeDelta = new Vector2 (rect.sizeDelta.x, m_itemHeight); 

		if(m_chatRecord.m_isMyself){
			SetToRight(imgHead);
			SetToRight(rkicontrans);
			MirrirToRight(imgChatBg.rectTransform);
			SetToRight((info as Component).GetComponent<RectTransform>());
			info.childAlignment = TextAnchor.MiddleRight;
			SetToRight(txtChat.rectTransform);
			Vector2 anchor = txtChat.rectTransform.anchoredPosition;
			float textWidth = txtChat.rectTransform.sizeDelta.x;
			// Shifts the text right by the unused part of its box. For example, a 400 box with a
			// 250 preferred width moves it by 150.
			anchor.x += textWidth-Mathf.Min(txtChat.preferredWidth, textWidth);
			txtChat.rectTransform.anchoredPosition = anchor;
		}
	}

	/// <summary>
	/// Moves pivot and both anchors to the top-right corner and negates x, so an offset of 20 from
	/// the left edge becomes -20 from the right edge.
	/// </summary>
	private void SetToRight(RectTransform rect){
		Vector2 anchor = rect.anchoredPosition;
		rect.pivot = Vector2.one;
		rect.anchorMin = Vector2.one;
		rect.anchorMax = Vector2.one;
		rect.anchoredPosition = new Vector2(-anchor.x, anchor.y);
	}

	/// <summary>
	/// Flips the rect horizontally around its new right-hand pivot and forces y and z scale to 1.
	/// It then moves x by the width in the direction of the new scale sign: with width 300, x = -20
	/// becomes -320.
	/// </summary>
	private void MirrirToRight(RectTransform rect){
		SetToRight(rect);
		rect.localScale = new Vector3(-rect.localScale.x, 1,1);
		Vector2 anchor = rect.anchoredPosition;
		anchor.x += rect.rect.width*Mathf.Sign(rect.localScale.x);
		rect.anchoredPosition = anchor;
	}

	// 设置频道标识图标
	private void SetChannelIcon(Text label, Image img){
		// Channels not listed here keep whatever label text the prefab has; CC_TEAM and CC_ROOM
		// show the same label.
		if (m_chatRecord.m_eChannel == CHAT_CHANNEL.CC_LOCALSERVER) {
			label.text = "世界";

		} else if (m_chatRecord.m_eChannel == CHAT_CHANNEL.CC_FRIEND) {
			label.text = "好友";
		} else if (m_chatRecord.m_eChannel == CHAT_CHANNEL.CC_TEAM) {
			label.text = "房间";
		} else if (m_chatRecord.m_eChannel == CHAT_CHANNEL.CC_ROOM) {
			label.text = "房间";
		} else if (m_chatRecord.m_eChannel == CHAT_CHANNEL.CC_FIGHT) {
			label.text = "比赛";
		}
	}
		
	// 点击弹出菜单
	private void OnClickOperation(GameObject target, UnityEngine.EventSystems.PointerEventData eventData){
		// Clicking your own avatar does nothing; any other sender's profile is opened through
		// FriendModel.
		if(this.m_chatRecord.m_isMyself == true) {
			return;
		}
		FriendModel.ViewPlayerInfo (this.m_chatRecord.m_iPlayerId);
	}

		
    private bool HasAudio()
    {
        // A record counts as voice only when m_otherInfo exists and its vcode is non-empty.
        return (m_chatRecord.m_otherInfo != null && !string.IsNullOrEmpty(m_chatRecord.m_otherInfo.vcode));
    }

    /// <summary>
    /// 音频按钮点击
    /// </summary>
    private void OnAudioBtnClick(GameObject target, UnityEngine.EventSystems.PointerEventData eventData)
    {
		if(HasAudio() == false) {
			return;
		}
        // When idle, this asks the SDK to load and play the clip. OnResetItem doubles as the
        // end-of-playback callback. The loading dots start only if the request is accepted. While
        // loading, m_playTime is still -1, so another click sends another request.
        if (m_playTime <= 0)
        {
            if (SdkManager.Instance.LoadAndPlaySpeech(m_chatRecord.m_otherInfo.vcode, OnAudioBeginPlay, m_chatRecord.m_otherInfo.vtime, OnResetItem))
            {
                m_startLoadingTime = Time.time;
            }
        }
        else
        {
            // A click while playing stops the SDK speech and returns the row to idle at once.
            SdkManager.Instance.StopSpeech();
            OnResetItem();
        }
    }

    private void OnAudioBeginPlay(bool fileExist)
    {
        // Reset first, so the loading dots stop whether or not the file was found; the wave
        // animation starts only if it was.
        OnResetItem();
        if (fileExist)
        {
            m_playTime = Time.time;
        }
    }

    /// <summary>
    /// Returns the row to idle: all three icons on, both animations off, and the plain duration
    /// text restored.
    /// </summary>
    private void OnResetItem()
    {
        m_playTime = -1f;
        m_audioIconIndex = -1;
        for (int i = 0; i < m_imgAudioIcons.Length; i++)
        {
            m_imgAudioIcons[i].enabled = true;
        }
        m_startLoadingTime = -1f;
        m_audioLoadingIndex = -1;
        m_txtAudioTime.text = (Mathf.CeilToInt(m_chatRecord.m_otherInfo.vtime) + "”");
    }

    /// <summary>
    /// 播放音频的播放音动画
    /// </summary>
    private void Update()
    {
        if (m_playTime > 0 && m_imgAudioIcons != null)
        {
            // The step cycles 0, 1, 2 at three per second, and icons up to that step are lit. At
            // 0.5 s, (int)1.5 = 1, so icons 0 and 1 are on.
            int iconIndex = (int)((Time.time - m_playTime) * 3) % 3;    // 每秒变3次
            if (iconIndex != m_audioIconIndex)
            {
                m_audioIconIndex = iconIndex;
                for (int i = 0; i < m_imgAudioIcons.Length; i++)
                {
                    m_imgAudioIcons[i].enabled = (i <= iconIndex);
                }
            }
        }
        if(m_startLoadingTime > 0 && m_txtAudioTime != null)
        {
            // The dot count cycles 0 to 3 at three steps per second. The text is rewritten only
            // when the count changes.
            int loadingIndex = (int)((Time.time - m_startLoadingTime) * 3) % 4;   // 每秒变3次，0~3
            if (loadingIndex != m_audioLoadingIndex)
            {
                m_audioLoadingIndex = loadingIndex;
                // On right-aligned own messages the dots go before the duration; otherwise they go
                // after it.
                if(m_chatRecord.m_isMyself)
                {
                    m_txtAudioTime.text = "" + "".PadRight(loadingIndex, '.') + " " + Mathf.CeilToInt(m_chatRecord.m_otherInfo.vtime) + "”";
                }
                else
                {
                    m_txtAudioTime.text = Mathf.CeilToInt(m_chatRecord.m_otherInfo.vtime) + "”" + "".PadRight(loadingIndex, '.') ;
                }
            }
        }
    }
}
