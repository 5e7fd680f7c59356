/*
 * Drives the matchmaking popup through two views: a matching view that counts elapsed seconds up
 * while the client waits, and a success view that lists the matched players and counts down the
 * confirm window. OnShow reads the match type and camp from m_params, then calls Reset to show the
 * matching view. The server's match reply fills the player slots and switches to the success view,
 * and each confirmation message marks one slot. The over-match message either closes the panel or
 * calls Reset for another round, while Update animates both timers every frame the panel is open.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Logic;

public class PanelQuickMatch : BasePanel
{
    /// <summary>
    /// Classic matches hold 6 survivors plus 2 killers, which equals GAME_HIDE_NUM, so both modes
    /// expect 8 players.
    /// </summary>
    public const int SURVIVOR_NUM = 6;

    public const int KILLER_NUM = 2;

    public const int GAME_HIDE_NUM = 8;

    private const int TIMING = 5;

    /// <summary>
    /// One player slot in the success view; Init must run before either property is used, since the
    /// checkmark object and portrait image are looked up there.
    /// </summary>
    public class PlayerItem
    {
        private GameObject m_checkmark; //当前玩家字样

        private long m_playerId;

        private Image m_headImg;



        public bool Checkmark
        {
            get { return m_checkmark.activeSelf; }
            // Turning the mark on also shows the portrait in full color, and turning it off grays
            // it, so unconfirmed players stand out.
            set
            {
                ExtendFuncHelper.TrySetActive(m_checkmark, value);
                m_headImg.color = value ? Color.white : Color.gray;
            }
        }

        public long PlayerId
        {
            get { return m_playerId; }
            set { m_playerId = value; }
        }

        public void Init(GameObject go)
        {
            Transform trans = go.transform;
            m_checkmark = trans.Find("Checkmark").gameObject;
            m_headImg = trans.Find("headPortrait/headImage").GetComponent<Image>();
        }

        public void SetPortrait(int roleIcon)
        {
            ConfigRoleIconLine iconLine;
            // An icon id missing from the role icon config skips the sprite change and leaves the
            // previous portrait in place.
            if(Logic.ConfigMgr.GetTextCfg<ConfigRoleIcon>().TryGet(roleIcon, out iconLine))
            {
                ExtendFuncHelper.SetSprite(m_headImg, ResourceManager.LoadSprite("RoleIcon", iconLine.Icon));
            }
        }
    }


    private Text m_txtCamp; //当前阵营

    private Text m_txtTitle;

    /// <summary>
    /// Five single-character boxes that together show the elapsed matching time.
    /// </summary>
    private Text[] m_txtTime;

    private Text m_txtReady; //已就绪玩家数

    private Text m_txtCountdown; //倒计时

    private Button m_btnCancel; //取消按钮

    private Button m_btnConfirm; //确认按钮

    private GameObject m_goMatching; //匹配中
    private GameObject m_goSuccess; //匹配成功

    private GameObject[] m_survivorGo; //给mtest 
    private PlayerItem[] m_survivorItem; //求生
    private GameObject[] m_killerGo; //给mtest 
    private PlayerItem[] m_killerItem; //杀手

    private GameObject[] m_allGo; //给mtest（隐藏者
    private PlayerItem[] m_allItem; //所有人（隐藏者

    private GameObject m_classicGo; //经典模式
    private GameObject m_hideModeGo; //隐藏模式

    private string strTime = "";

    /// <summary>
    /// Room id from the latest match reply, sent back with the confirm request.
    /// </summary>
    private int ROOM_ID;
    /// <summary>
    /// Seconds spent in the matching view, counted up in Update.
    /// </summary>
    private float m_costTime;
    /// <summary>
    /// Seconds left in the confirm window, counted down in Update and overwritten by server sync
    /// messages.
    /// </summary>
    private float m_waitTime;

    /// <summary>
    /// Set in OnShow before Reset, which reads it to pick which slots to clear.
    /// </summary>
    bool isClassic; //是否经典模式

    public PanelQuickMatch()
    {
        SetPanelPrefabPath("UI/Main/PanelQuickMatch");
        
        AddPreLoadRes("UI/Main/PanelQuickMatch", EResType.UI);   
    }

    public override void Init()
    {
        m_txtCamp = m_tran.Find("bg/Matching/txtCamp").GetComponent<Text>();
        m_txtTitle = m_tran.Find("bg/Matching/Text").GetComponent<Text>();
        // The matching view has exactly five time boxes, named txtTime_0 to txtTime_4.
        m_txtTime = new Text[5];
        for(int i = 0; i < 5; i++)
        {
            m_txtTime[i] = m_tran.Find(string.Format("bg/Matching/countdownBg/txtTime_{0}", i)).GetComponent<Text>();
        }
        m_txtReady = m_tran.Find("bg/Success/txtReady").GetComponent<Text>();
        m_txtCountdown = m_tran.Find("bg/Success/txtCountdown").GetComponent<Text>();
        m_btnCancel = m_tran.Find("bg/Matching/btnCancel").GetComponent<Button>();
        m_btnConfirm = m_tran.Find("bg/Success/btnConfirm").GetComponent<Button>();

        m_goMatching = m_tran.Find("bg/Matching").gameObject;
        m_goSuccess = m_tran.Find("bg/Success").gameObject;

        m_classicGo = m_tran.Find("bg/Success/classic").gameObject;
        m_hideModeGo = m_tran.Find("bg/Success/hideMode").gameObject;


        // Slots are found by index-suffixed names, so the prefab must hold survivorItem_0 to
        // survivorItem_5, killerItem_0 to killerItem_1 and allItem_0 to allItem_7.
        m_survivorGo = new GameObject[SURVIVOR_NUM];
        m_survivorItem = new PlayerItem[SURVIVOR_NUM];
        for (int i = 0; i < SURVIVOR_NUM; i++)
        {
            m_survivorGo[i] = m_tran.Find(string.Format("bg/Success/classic/survivorList/survivorItem_{0}", i)).gameObject;
            m_survivorItem[i] = new PlayerItem();
            m_survivorItem[i].Init(m_survivorGo[i]);
        }

        m_killerGo = new GameObject[KILLER_NUM];
        m_killerItem = new PlayerItem[KILLER_NUM];
        for (int i = 0; i < KILLER_NUM; i++)
        {
            m_killerGo[i] = m_tran.Find(string.Format("bg/Success/classic/killerList/killerItem_{0}", i)).gameObject;
            m_killerItem[i] = new PlayerItem();
            m_killerItem[i].Init(m_killerGo[i]);
        }

        int _num = GAME_HIDE_NUM;
        m_allGo = new GameObject[_num];
        m_allItem = new PlayerItem[_num];
        for (int i = 0; i < _num; i++)
        {
            m_allGo[i] = m_tran.Find(string.Format("bg/Success/hideMode/allList/allItem_{0}", i)).gameObject;
            m_allItem[i] = new PlayerItem();
            m_allItem[i].Init(m_allGo[i]);
        }
    }

    public override void InitEvent()
    {
        UGUIClickHandler.Get(m_btnCancel, true).onPointerClick += OnClickBtnCancel;
        UGUIClickHandler.Get(m_btnConfirm, "System/aud_confirm").onPointerClick += OnClickBtnConfirm;
    }

    public override void OnShow()
    {
        // m_params[0] is the match type string and m_params[1] the camp; without both, the panel
        // keeps whatever it showed before.
        if (!HasParams(2))
            return;
        // Every match type except "leisure" uses the classic 6 plus 2 layout, and this must be set
        // before Reset, which reads it.
        isClassic = !(m_params[0] as string).Equals("leisure");

        Reset();
        // Locks the cancel button for 3 seconds after the panel opens.
        DelayBtn();
        
        //显示比赛类型（经典 排位 隐藏者
        m_txtTitle.text = isClassic ?
            (m_params[0] as string).Equals("rank") ? "排位匹配" : "快速匹配"
            : "躲猫猫";
        if(isClassic)
        {
            //显示阵营
            m_txtCamp.text = (int)m_params[1] == (int)CAMP.Killer ? "馆长" : "挑战者";

            ExtendFuncHelper.TrySetActive(m_classicGo, true);
            ExtendFuncHelper.TrySetActive(m_hideModeGo, false);
        }
        else
        {
            m_txtCamp.text = "随机阵营";

            ExtendFuncHelper.TrySetActive(m_hideModeGo, true);
            ExtendFuncHelper.TrySetActive(m_classicGo, false);
        }
    }

    public override void OnHide()
    {
        // Params are dropped on hide, so OnShow must be given fresh ones each time.
        m_params = null;
        AudioManager.PlayBGM("BGM/aud_bghall2");
    }

    public override void OnDestroy()
    {
            
    }

    public override void Update()
    {
        if (IsOpen()&&m_goMatching.activeSelf)
        {
            // Elapsed time is truncated to whole seconds; only a five-character result is spread
            // across the boxes, and any other length leaves them showing the previous value.
            strTime = TimeUtil.FormatTime((int)m_costTime, 1);
            if(strTime.Length == 5)
            {
                for (int i = 0; i < 5; ++i)
                    m_txtTime[i].text = strTime[i].ToString();
            }
            // Time advances after drawing, so the first frame shows 0.
            m_costTime += Time.deltaTime;
        }

        // Once m_waitTime drops below 0 the text stops updating and keeps its last value;
        // CeilToInt rounds up, so 4.3 seconds left shows as 5.
        if (IsOpen()&&m_goSuccess.activeSelf && m_waitTime >= 0)
        {
            m_txtCountdown.text = string.Format("倒计时 <size=23><color=yellow>{0}</color></size> 秒", TimeUtil.FormatTime(Mathf.CeilToInt(m_waitTime),0));
            
            m_waitTime -= Time.deltaTime;
        }
    }

    //按下取消按钮  typ=3,所有玩家都会退出匹配
    private void OnClickBtnCancel(GameObject target, PointerEventData eventData)
    {
        if (!m_btnCancel.enabled) //刚点击进来3s冷却时间
            return;
        // Sends the same match type string the panel was opened with, then closes without waiting
        // for a reply.
        NetLayer.Send(new tos_player_cancel_match()
        {
            match_type = m_params[0] as string
        });
        HidePanel();
    }

    //按下确认按钮
    private void OnClickBtnConfirm(GameObject target, PointerEventData eventData)
    {
        if (!m_btnConfirm.enabled)
            return;
        // Disabling the confirm button here makes a second click return early, so only one confirm
        // request goes out per round.
        SetBtn(m_btnConfirm, false);

        // ROOM_ID comes from the latest match reply, so confirm only makes sense after that reply
        // has switched to the success view.
        NetLayer.Send(new tos_player_match_confirm()
        {
            playerid = PlayerSystem.roleId, roomid = ROOM_ID
        });
    }

    /// <summary>
    /// 重置匹配区域，准备下一轮匹配
    /// </summary>
    private void Reset()
    {
        ExtendFuncHelper.TrySetActive(m_goMatching, true);
        ExtendFuncHelper.TrySetActive(m_goSuccess, false);
        // Re-enables confirm for the new round, restarts the elapsed counter and reloads the
        // confirm window length from the Match_Wait_Time config entry.
        SetBtn(m_btnConfirm, true);
        m_costTime = 0;
        m_waitTime = ConfigMgr.GetTextCfg<ConfigMisc>()["Match_Wait_Time"].ValueInt;
        // Only the current mode's slots are cleared; player ids stay until the next match reply
        // overwrites them.
        if (isClassic)
        {
            for (int i = 0; i < SURVIVOR_NUM; i++)
            {
                m_survivorItem[i].Checkmark = false;
            }
            for (int i = 0; i < KILLER_NUM; i++)
            {
                m_killerItem[i].Checkmark = false;
            }
        }
        else
        {
            for (int i = 0; i < GAME_HIDE_NUM; i++)
            {
                m_allItem[i].Checkmark = false;
            }
        }

        AudioManager.PlayBGM("BGM/aud_matching");
    }

    /// <summary>
    /// 禁用按钮再放开
    /// </summary>
    private void DelayBtn()
    {
        SetBtn(m_btnCancel, false);
        // SetBtn disables and hides the button now, and the timer restores it after 3 seconds.
        TimerManager.SetTimeOut(3, () => SetBtn(m_btnCancel, true));
    }

    private void SetBtn(Button _btn, bool isShow)
    {
        // Both enabled and active follow the flag, so click handlers can test enabled to tell
        // whether a button is locked.
        _btn.enabled = isShow;
        ExtendFuncHelper.TrySetActive(_btn.gameObject, isShow);
        Util.SetGoGrayShader(m_btnCancel.gameObject, !isShow);
    }

    private void HandleProto(toc_player_response_match proto)
    {
        // Because 6 plus 2 equals 8, this check accepts only replies with exactly 8 players in
        // either mode; any other count throws before the view changes.
        if(proto.players.Length != SURVIVOR_NUM + KILLER_NUM && proto.players.Length != GAME_HIDE_NUM)
        {
            throw new Exception(string.Format("[toc_player_response_match]返回匹配人数有误：{0}", proto.players.Length));
        }
        if(isClassic) //经典模式
        {
            List<Player> _s = new List<Player>();
            List<Player> _k = new List<Player>();

            // Players are split by camp in list order, and anyone not marked Survivor counts as a
            // killer, so slot order follows the server's list.
            for (int i = 0; i < proto.players.Length; i++)
            {
                if (proto.players[i].camp == (int)Logic.CAMP.Survivor)
                {
                    _s.Add(proto.players[i]);
                }
                else
                {
                    _k.Add(proto.players[i]);
                }
            }
            for (int i = 0; i < _s.Count; i++)
            {
                m_survivorItem[i].PlayerId = _s[i].playerid;
                m_survivorItem[i].SetPortrait(_s[i].icon);
            }
            for (int i = 0; i < _k.Count; i++)
            {
                m_killerItem[i].PlayerId = _k[i].playerid;
                m_killerItem[i].SetPortrait(_k[i].icon);
            }
        }
        else //隐藏者
        {
            for (int i = 0; i < proto.players.Length; i++)
            { 
                m_allItem[i].PlayerId = proto.players[i].playerid;
                m_allItem[i].SetPortrait(proto.players[i].icon);
            }
        }
       

        // Every reply starts the ready count at 0 of 8 in both modes, and confirmation messages
        // then raise it.
        ROOM_ID = proto.roomid;
        ExtendFuncHelper.TrySetActive(m_goMatching, false);
        ExtendFuncHelper.TrySetActive(m_goSuccess, true);
        SetBtn(m_btnConfirm, true);
        m_txtReady.text = string.Format("{0}/{1}已就绪", 0, isClassic ? (SURVIVOR_NUM + KILLER_NUM) : GAME_HIDE_NUM);

        AudioManager.PlayUISound("System/aud_success", false);

        // The Vibrate setting is stored as a float, and any non-zero value turns vibration on.
        float isVibrate = PlayerSetting.Instance.ReadSetting("Vibrate");
        if (isVibrate != 0)
            Handheld.Vibrate();
    }

    /// <summary>
    /// 已确认
    /// </summary>
    /// <param name="proto"></param>
    private void HandleProto(toc_player_match_confirm proto)
    {
        // Recounts all marked slots instead of adding one, so a repeated confirm for the same
        // player doesn't raise the total; e.g. three marked slots plus a new id give 4/8.
        int _num = 0;
        if(isClassic) //经典
        {
            for (int i = 0; i < SURVIVOR_NUM; i++)
            {
                // An id found in no slot marks nothing but still refreshes the count.
                if (m_survivorItem[i].PlayerId == proto.playerid)
                    m_survivorItem[i].Checkmark = true;
                if (m_survivorItem[i].Checkmark)
                    _num++;
            }
            for (int i = 0; i < KILLER_NUM; i++)
            {
                if (m_killerItem[i].PlayerId == proto.playerid)
                    m_killerItem[i].Checkmark = true;
                if (m_killerItem[i].Checkmark)
                    _num++;
            }
        }
        else
        {
            for (int i = 0; i < GAME_HIDE_NUM; i++)
            {
                if (m_allItem[i].PlayerId == proto.playerid)
                    m_allItem[i].Checkmark = true;
                if (m_allItem[i].Checkmark)
                    _num++;
            }
        }
        
        m_txtReady.text = string.Format("{0}/{1}已就绪", _num, isClassic ? (SURVIVOR_NUM + KILLER_NUM) : GAME_HIDE_NUM);
    }

    private void HandleProto(toc_player_over_match proto)
    {
        //typ 1 30s倒计时没确认人员操作
        //typ 2 返回匹配，说明有人没有确认，未确认该玩家需要重新继续匹配
        //typ 3 比赛取消，该玩家取消了匹配
        
        if (proto.over_typ == 1)
        {
            HidePanel();
            TipsManager.Instance.showTips("30秒内未确认，退出匹配");
        }
        else if (proto.over_typ == 3)
        {
            HidePanel();
            TipsManager.Instance.showTips(string.Format("{0}取消了匹配", proto.name));
        }
        else
        {
            Reset();
            TipsManager.Instance.showTips("有玩家未确认，重新匹配");
        }
    }
    /// <summary>
    /// 选择阵营同步倒计时
    /// </summary>
    /// <param name="proto"></param>
    private void HandleProto(toc_player_sync_time proto)
    {
        // Type 1 replaces the local countdown with the server's remaining time, which Update then
        // counts down from; other types are ignored.
        if (proto.typ == 1) //1-馆长/挑战者选择
        {
            m_waitTime = proto.remain_time;
        }
    }
}
