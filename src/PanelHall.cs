/*
 * Drives the hall screen, which also serves as the login screen. On show it reads a LoginType from
 * its parameters, downloads the server list, and either waits for a login click or starts login
 * itself. LoadServerList fetches and filters the list into GlobalConfig.serverlist.
 * UpdateServerView picks and displays m_selectedData, and LoginCore connects to that entry and
 * records it at the head of the recent-server list in PlayerPrefs. Events then switch between the
 * login form, the logging-in view and PanelMain, and role updates refresh the currency texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using System;

using FNSDK;
using Thrift.Protocol;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;



/// <summary>
/// Login state outlasts each show: m_selectedData survives hides, and the static m_account and
/// m_serverListText are shared with the static coroutine.
/// </summary>
public class PanelHall : BasePanel
{
    private Text m_Vounch;
    private Text m_Diamond;
    private Text m_Coin;
    private Text m_SkillPoint;

    private Button m_btnMail;
    private Button m_btnFriend;
    private Button m_btnSetting;

    private Image m_imgPing;
    private GameObject m_goDiamond;
    private GameObject m_goCoin;
    private GameObject m_goSkillPoint;

    private GameObject m_goBtnGroup;

    private GameObject m_goSimulateLogin;
    private GameObject m_goLogining;

    private GameObject m_goSkillEffect;

    private Button m_btnServer;
    private Button m_btnLogin;
    private Button m_btnNotice;
    private Text m_txtBanshu;

    private Text m_txtServerStatus;
    private Text m_txtServerName;
    private Image m_imgServerStatus;

    private InputField m_inputAccount;

    private UIEffect mSkillEffect;

    /// <summary>
    /// Holds the account typed into the input field, copied on each login click. LoginCore sends it
    /// as the id only when the SDK is disabled.
    /// </summary>
    public static string m_account;
    /// <summary>
    /// Holds the raw text of the last downloaded server list. ReloadServerList reparses it when
    /// called without text.
    /// </summary>
    private static string m_serverListText;

    /// <summary>
    /// Holds the server entry shown and used for login. It is kept across shows, and each
    /// UpdateServerView swaps it for the freshly listed entry with the same id.
    /// </summary>
    private CDict m_selectedData;

    /// <summary>
    /// Counts seconds since the last ping redraw and is reset to 0 once it reaches 2.
    /// </summary>
    private float mRefresh;
    /// <summary>
    /// Passed as the first panel parameter to choose how OnShow enters the login flow.
    /// </summary>
    public enum LoginType
    {
        Normal,
        ChangeServer,
        Reconnect,
        SwitchUser,
        Kickout,
    }
    /// <summary>
    /// Registers the prefab, atlases and panels to preload for this panel.
    /// </summary>
    public PanelHall()
    {
        SetPanelPrefabPath("UI/Main/PanelHall");

        AddPreLoadRes("UI/Main/PanelHall", EResType.UI);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
        AddPreLoadRes("Atlas/Login", EResType.Atlas);

        AddPreLoadPanel<PanelMiniTip>();
        AddPreLoadPanel<PanelRewardHeroTip>();
        AddPreLoadPanel<PanelRewardItemTip>();
        AddPreLoadPanel<PanelRoleLvlUp>();
        AddPreLoadPanel<PanelAchievementGet>();
    }

    /// <summary>
    /// Caches widgets by hierarchy path. A renamed or moved child makes Find return null, and the
    /// GetComponent call then throws here.
    /// </summary>
    public override void Init()
    {
        m_Vounch = m_tran.Find("UnChange/gridGo/moneyGroup/Vounch/Num").GetComponent<Text>();
        m_Diamond = m_tran.Find("UnChange/gridGo/moneyGroup/Diamond/Num").GetComponent<Text>();
        m_Coin = m_tran.Find("UnChange/gridGo/moneyGroup/Coin/Num").GetComponent<Text>();
        m_SkillPoint = m_tran.Find("UnChange/gridGo/moneyGroup/SkillPoint/Num").GetComponent<Text>();

        m_btnMail = m_tran.Find("UnChange/gridGo/btnGroup/btnMail").GetComponent<Button>();
        m_btnFriend = m_tran.Find("UnChange/gridGo/btnGroup/btnFriend").GetComponent<Button>();
        m_btnSetting = m_tran.Find("UnChange/gridGo/btnGroup/btnSetting").GetComponent<Button>();

        m_imgPing = m_tran.Find("UnChange/statusGroup/Ping/Image").GetComponent<Image>();
        m_goDiamond = m_tran.Find("UnChange/gridGo/moneyGroup/Diamond").gameObject;
        m_goCoin = m_tran.Find("UnChange/gridGo/moneyGroup/Coin").gameObject;
        m_goSkillPoint = m_tran.Find("UnChange/gridGo/moneyGroup/SkillPoint").gameObject;

        m_goBtnGroup = m_tran.Find("UnChange/gridGo/btnGroup").gameObject;

        m_goSimulateLogin = m_tran.Find("UnChange/simulateLogin").gameObject;
        m_goLogining = m_tran.Find("UnChange/logining").gameObject;

        m_goSkillEffect = m_tran.Find("UnChange/effectPoint/skillEffect").gameObject;

        m_btnServer = m_tran.Find("UnChange/simulateLogin/btnServer").GetComponent<Button>();
        m_btnLogin = m_tran.Find("UnChange/simulateLogin/btnLogin").GetComponent<Button>();
        m_btnNotice = m_tran.Find("UnChange/simulateLogin/btnNotice").GetComponent<Button>();
        m_txtBanshu = m_tran.Find("UnChange/simulateLogin/txtBanshu").GetComponent<Text>();

        m_txtServerStatus = m_tran.Find("UnChange/simulateLogin/btnServer/serverItem/txtStatus").GetComponent<Text>();
        m_txtServerName = m_tran.Find("UnChange/simulateLogin/btnServer/serverItem/txtName").GetComponent<Text>();
        m_imgServerStatus = m_tran.Find("UnChange/simulateLogin/btnServer/serverItem/iconStatus").GetComponent<Image>();

        m_inputAccount = m_tran.Find("UnChange/simulateLogin/inputAccount").GetComponent<InputField>();
        // Passes each typed character through Util.OnValidateEmojiInput before it enters the
        // account field.
        m_inputAccount.onValidateInput += Util.OnValidateEmojiInput;

    }

    /// <summary>
    /// Colors for the server status text, with 0-255 channels scaled to 0-1; for example, 244/255
    /// is about 0.957.
    /// </summary>
    private Color fullColor = new Color(244f/ 255, 32f / 255, 93f / 255);
    private Color normalColor = new Color(117f/ 255, 231f / 255, 120f / 255);
    private Color maintenanceColor = new Color(160f / 255, 199f / 255, 216f / 255);
    /// <summary>
    /// Wires game events and button clicks to this panel's handlers. Because
    /// sdk_login_platform_success calls LoginVerify, an SDK login started from OnShow or LoginCore
    /// resumes the login flow once it completes.
    /// </summary>
    public override void InitEvent()
    {
        AddEventListener("ui_bubble_change", UpdateBubble);
        AddEventListener("hero_skill_update", ShowEffect);
        AddEventListener<bool>("ui_show_skill_point", ShowSkillPoint);
        AddEventListener<bool>("ui_show_btn_group", ShowBtnGroup);
        AddEventListener("role_info_update", UpdateView);
        AddEventListener("login_success", OnLoginSuccess);
        AddEventListener("login_error", OnLoginError);
        AddEventListener<CDict>("ui_login_server_change", UpdateServerView);
        AddEventListener("sdk_login_platform_success", LoginVerify);

        UGUIClickHandler.Get(m_btnMail).onPointerClick += OnClickBtnMail;
        UGUIClickHandler.Get(m_btnFriend).onPointerClick += OnClickBtnFriend;
        UGUIClickHandler.Get(m_btnSetting).onPointerClick += OnClickBtnSetting;

        UGUIClickHandler.Get(m_btnServer).onPointerClick += OnClickBtnServer;
        UGUIClickHandler.Get(m_btnLogin, "System/aud_match").onPointerClick += OnClickBtnLogin;
        UGUIClickHandler.Get(m_btnNotice).onPointerClick += OnClickBtnNotice;

        // Tip content for the currency icons comes from the item config, and a missing item gives
        // a null tip.
        MiniTipsManager.get(m_goDiamond).miniTipsDataFunc = delegate (GameObject go)
        {
            ConfigItemLine line = ItemDataManager.GetItem(6002);
            if (line == null)
            {
                return null;
            }
            MiniTipsData msg = new MiniTipsData();
            msg.name = line.Name;
            msg.dec = line.Descript;

            return msg;
        };

        MiniTipsManager.get(m_goCoin).miniTipsDataFunc = delegate (GameObject go)
        {
            ConfigItemLine line = ItemDataManager.GetItem(6001);
            if (line == null)
            {
                return null;
            }
            MiniTipsData msg = new MiniTipsData();
            msg.name = line.Name;
            msg.dec = line.Descript;

            return msg;
        };
    }

    public override void OnShow()
    {
        ExtendFuncHelper.TrySetActive(m_goLogining, false);
        // The login form appears only when HasParams(1) holds; otherwise the panel opens as the
        // plain hall.
        ExtendFuncHelper.TrySetActive(m_goSimulateLogin, HasParams(1));
        if (HasParams(1))
        {
            // The first parameter is read as a LoginType. The server button is shown and the
            // account field hidden, and only the Normal branch without the SDK shows the field
            // again.
            LoginType type = (LoginType)m_params[0];
            ExtendFuncHelper.TrySetActive(m_btnServer.gameObject, true);
            ExtendFuncHelper.TrySetActive(m_inputAccount.gameObject, false);
            if (type == LoginType.ChangeServer)
            {
                // ChangeServer opens the server list with the current selection and does not
                // reload the list.
                UIManager.PopPanel<PanelServerList>(new object[] { m_selectedData }, false);
            }
            else if (type == LoginType.Reconnect)
            {
                // Reconnect skips the login click and starts LoginVerify at once, which reloads
                // the list and then runs LoginCore.
                LoginVerify();
            }
            else if (type == LoginType.Kickout)
            {
                // Kickout and SwitchUser only reload the list and refresh the shown server,
                // leaving the user to click Login.
                Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView));
            }
            else if (type == LoginType.SwitchUser)
            {
                Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView));
            }
            else if (type == LoginType.Normal)
            {
                Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView));
                // Without the SDK, the account comes from PlayerPrefs. A first run gets a new
                // GUID, which LoginCore saves under AccountKey once a connection succeeds.
                if (!SdkManager.Instance.Enable)
                {
                    string account = PlayerPrefs.GetString(AccountKey);
                    if (string.IsNullOrEmpty(account) == true)
                    {
                        account = System.Guid.NewGuid().ToString();
                    }
                    m_inputAccount.text = account;
                    ExtendFuncHelper.TrySetActive(m_inputAccount.gameObject, true);
                }
                else if (!Global.useDebugServerlistUrl && FNSDK.Platform.SpecialApi4399jm.Is4399jm()) //4399channel
                {
                    // When the release list is in use and the FNSDK platform check passes, the SDK
                    // login starts immediately, and its success event reaches LoginVerify through
                    // InitEvent.
                    SdkManager.Instance.Login();
                }
                if (!FNSDK.Platform.SpecialApi4399jm.Is4399jm())
                {
                    Driver.singleton.CheckPopupLogPanel();
                }
                // The address mapping is fetched alongside the server list, and its failures are
                // only reported to the log server.
                Driver.singleton.StartCoroutine(LoadAddressMapping());
            }
        }
        // The platform text stores line breaks as a backslash-n pair, which are turned into real
        // newlines here.
        m_txtBanshu.text = Util.GetPlatformContent("BanShuText").Replace("\\n","\n");
        UpdateView();
        UpdateBubble();
        // This is called after the form's visibility is set, because UpdateBGM picks the track
        // from that visibility.
        UpdateBGM();
    }

    /// <summary>
    /// Only hides the skill effect, so it can reappear; OnDestroy destroys it.
    /// </summary>
    public override void OnHide()
    {
        HideEffect();
    }

    public override void OnDestroy()
    {
        DestroyEffect();
    }

    /// <summary>
    /// Redraws the ping bar every 2 s while the panel is open. Below 100 the bar is full, 100-199
    /// gives 0.7, 200-299 gives 0.5, and anything higher 0.25; for example, a TCPping of 150 fills
    /// 0.7 of the bar.
    /// </summary>
    public override void Update()
    {
        if (IsOpen())
        {
            mRefresh += Time.deltaTime;
            if (mRefresh >= 2.0f) //2s刷新一次
            {
                mRefresh = 0.0f;
                if (NetLayer.TCPping < 100)
                {
                    m_imgPing.fillAmount = 1.0f;
                }
                else if (100 <= NetLayer.TCPping && NetLayer.TCPping < 200)
                {
                    m_imgPing.fillAmount = 0.7f;
                }
                else if (200 <= NetLayer.TCPping && NetLayer.TCPping < 300)
                {
                    m_imgPing.fillAmount = 0.5f;
                }
                else
                {
                    m_imgPing.fillAmount = 0.25f;
                }
            }
        }
    }

    private void OnClickBtnMail(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelMail>();
    }

    private void OnClickBtnFriend(GameObject target, PointerEventData eventData)
    {
        UIManager.ShowPanel<PanelFriend>();
    }

    private void OnClickBtnSetting(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelSetting>();
    }

    private void OnClickBtnServer(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelServerList>(new object[] { m_selectedData }, false);
    }

    /// <summary>
    /// Copies the typed account before verification so LoginCore can use it as the id when the SDK
    /// is off.
    /// </summary>
    private void OnClickBtnLogin(GameObject target, PointerEventData eventData)
    {
        m_account = m_inputAccount.text;
        LoginVerify();
    }

    private void OnClickBtnNotice(GameObject target, PointerEventData eventData)
    {
        UIManager.PopPanel<PanelNotice>();
    }

    /// <summary>
    /// Starts login by reloading the server list and running LoginCore after a successful download.
    /// Under the FNSDK platform check or in the editor, the form gives way to the logging-in view;
    /// elsewhere the form stays visible. If the download fails LoginCore does not run, but the
    /// retry tip restarts the coroutine with LoginCore still attached.
    /// </summary>
    private void LoginVerify()
    {
        if (FNSDK.Platform.SpecialApi4399jm.Is4399jm() || Application.isEditor) //4399channel
        {
            ExtendFuncHelper.TrySetActive(m_goSimulateLogin, false);
            ExtendFuncHelper.TrySetActive(m_goLogining, true);
            Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView, LoginCore));
        }
        else //分包渠道
        {
            ExtendFuncHelper.TrySetActive(m_goSimulateLogin, true);
            ExtendFuncHelper.TrySetActive(m_goLogining, false);
            Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView, LoginCore));
        }
    }

    /// <summary>
    /// In builds, or in the editor with ForceContinueGuide, a newly created role starts chapter1-1,
    /// and other roles begin the configured main chapter if one is set. A battle chapter returns
    /// early, leaving the hall views as they are and PanelMain unopened.
    /// </summary>
    private void OnLoginSuccess()
    {
        if (!Application.isEditor || Driver.singleton.ForceContinueGuide)
        {
            if (ConnectToServer.CreateRoleLogin == true)
            {
                GuideManager.Chapter chapter = GuideManager.Instance.GetChapter("chapter1-1");
                GuideManager.Instance.BeginChapter(chapter.Name);
                if (chapter.IsBattle)
                {
                    return;
                }
            }
            else if (!string.IsNullOrEmpty(GlobalConfig.clientValue.mainChapterName))
            {
                GuideManager.Chapter chapter = GuideManager.Instance.GetChapter(GlobalConfig.clientValue.mainChapterName);
                GuideManager.Instance.BeginChapter(chapter.Name);
                if (chapter.IsBattle)
                {
                    return;
                }
            }
        }
        ExtendFuncHelper.TrySetActive(m_goSimulateLogin, false);
        ExtendFuncHelper.TrySetActive(m_goLogining, false);
        UpdateView();
        // This is called after the login form is hidden, so the second hall track plays.
        UpdateBGM();
        UIManager.ShowPanel<PanelMain>();
    }

    /// <summary>
    /// Returns to the login form so the user can try again.
    /// </summary>
    private void OnLoginError()
    {
        ExtendFuncHelper.TrySetActive(m_goSimulateLogin, true);
        ExtendFuncHelper.TrySetActive(m_goLogining, false);
    }

    /// <summary>
    /// Runs after a fresh server list, so m_selectedData already matches its latest entry. It
    /// refuses to connect when there is no host, or when the SDK is enabled but not logged in; in
    /// that case it starts the SDK login, whose success event comes back to LoginVerify.
    /// </summary>
    private void LoginCore()
    {
        var data = m_selectedData;
        if (data == null ||
            string.IsNullOrEmpty(data.Str("host", "")))
        {
            UIManager.ShowTipPanel("服务器地址为空，请尝试重新选择服务器", () =>
            {
                Driver.singleton.StartCoroutine(LoadServerList(UpdateServerView));
            });
            OnLoginError();
            return;
        }

        if (SdkManager.Instance.Enable && !SdkManager.Instance.IsFnLogin())
        {
            SdkManager.Instance.Login();
            OnLoginError();
            return;
        }

        // A server whose open flag is false (the default) never connects and is treated as code 2.
        // Otherwise ConnectServer's result picks the branch: 0 is success, 1 is a connection
        // failure, and anything else is unrecognized.
        int result = data.Bool("open", false) ? ConnectToServer.ConnectServer(data) : 2;
        if (result == 0)
        {
            ConnectToServer.serverId = data.Str("id", "");
            ConnectToServer.serverName = data.Str("name", "");
            // With the SDK, the id is the name field of its FnParam; without it, the id is the
            // account typed into the field.
            string fnid = SdkManager.Instance.Enable ? (SdkManager.Instance.FnParam as FNEntity)["name"] : m_account;
            ConnectToServer.LoginVerify(fnid);
            // The id is saved so that the next show without the SDK pre-fills the account field.
            PlayerPrefs.SetString(AccountKey, fnid);

            List<string> list = new List<string>();
            //获取最近登录服务器列表
            var recentServerIdListStr = PlayerPrefs.GetString(RecentServerIdListKey);
            if (!string.IsNullOrEmpty(recentServerIdListStr))
            {
                var recentServerIdListArr = recentServerIdListStr.Split(',');
                list = new List<string>(recentServerIdListArr);
            }
            //把服务器插到第一个去
            list.Remove(data.Str("id", ""));
            // Remove then Insert keeps each id only once, at the head: a list of 3,5,7 with a
            // login to 5 becomes 5,3,7.
            list.Insert(0, data.Str("id", ""));
            GlobalConfig.recentServerIdList = list.ToArray();

            PlayerPrefs.SetString(RecentServerIdListKey, string.Join(",", GlobalConfig.recentServerIdList));
            PlayerPrefs.Save();
            // The same list goes to the SDK, and LoadServerList reads it back from there when
            // PlayerPrefs has none.
            SdkManager.Instance.SetRecentLoginServer(string.Join(",", GlobalConfig.recentServerIdList));
        }
        else if (result == 1)
        {
            UIManager.ShowTipPanel("连接服务器失败");
            OnLoginError();

            // Clears the queue mask flag and hides the mask so a failed login does not leave it on
            // screen.
            if (Driver.singleton.m_showQueueMask)
            {
                Driver.singleton.m_showQueueMask = false;
                UIManager.HideMask();
            }
        }
        else if (result == 2)
        {
            // Shows the entry's own msg, or the list-wide defalutMsg when the entry has none.
            UIManager.ShowTipPanel(string.IsNullOrEmpty(data.Str("msg", "")) ? GlobalConfig.defalutMsg : data.Str("msg", ""));
            OnLoginError();

            if (Driver.singleton.m_showQueueMask)
            {
                Driver.singleton.m_showQueueMask = false;
                UIManager.HideMask();
            }
        }
        else
        {
            UIManager.ShowTipPanel("连接服务器失败，未识别错误码");
            OnLoginError();

            if (Driver.singleton.m_showQueueMask)
            {
                Driver.singleton.m_showQueueMask = false;
                UIManager.HideMask();
            }
        }
    }

    /// <summary>
    /// Static; apart from the two delegates it touches only static state. After a successful
    /// download it parses the list and restores the recent-server ids, from PlayerPrefs first and
    /// from the SDK only when PlayerPrefs has none. It then calls UpdateView(null) and finally
    /// callBack.
    /// </summary>
    public static IEnumerator LoadServerList(System.Action<CDict> UpdateView, System.Action callBack = null)
    {
        WWW www = new WWW(GetServerListUrl());
        yield return www;
        Logger.Log("服务器列表地址：" + www.url);
        if (string.IsNullOrEmpty(www.error))
        {
            ReloadServerList(www.bytes.GetUTF8String());
            var historyServerIdListStr = PlayerPrefs.GetString(RecentServerIdListKey);
            if (!string.IsNullOrEmpty(historyServerIdListStr))
            {
                GlobalConfig.recentServerIdList = historyServerIdListStr.Split(',');
            }
            else if (SdkManager.Instance.Enable)
            {
                var historyServerIdListStrX = SdkManager.Instance.GetRecentLoginServer();
                if (!string.IsNullOrEmpty(historyServerIdListStrX))
                {
                    GlobalConfig.recentServerIdList = SdkManager.Instance.GetRecentLoginServer().Split(',');
                }
            }
            // Passing null makes UpdateServerView keep or pick a selection rather than replace it.
            UpdateView(null);
            if (callBack != null)
            {
                callBack();
            }
        }
        else
        {
            Logger.Error(www.error);
            // The retry button restarts this coroutine with the same delegates, so a pending
            // LoginCore still runs after a later successful download.
            UIManager.ShowTipPanel("服务器列表加载失败", () =>
            {
                Driver.singleton.StartCoroutine(LoadServerList(UpdateView, callBack));
            },
            null, false, false, "重试");
            //加载错误，检测是否Dns服务器问题
            try
            {
                // Resolves the list host and sends its addresses along with the error under log
                // code 1104; if resolving fails, the exception's stack trace is sent instead.
                var url = GetServerListUrl();
                var host = new Uri(url).Host;
                var dnsList = System.Net.Dns.GetHostAddresses(host);
                var strAry = new string[dnsList.Length];
                for (int i = 0; i < strAry.Length; ++i)
                {
                    strAry[i] = dnsList[i].ToString();
                }
                Driver.SendLogServer(1104, string.Format("服务器列表加载失败{0}，域名{1}解析为{2}，{3}", GetServerListUrl(), host, string.Join(";", strAry), www.error));
            }
            catch (Exception ex)
            {
                Driver.SendLogServer(1104, "解析地址{0}出错:\n{1}", GetServerListUrl(), UnityEngine.StackTraceUtility.ExtractStringFromException(ex));
            }
        }
        // The request is disposed on both paths once the response has been handled.
        www.Dispose();
    }

    /// <summary>
    /// Parses the cached list into GlobalConfig: the default message, the default ids and the
    /// server entries. An entry is kept only if its id is nonzero and its platList is missing,
    /// empty or contains the platform's fnpid; for example, platList 101,102 with fnpid 102 is
    /// kept. Null text reparses the cached copy, and an empty cache leaves GlobalConfig untouched.
    /// </summary>
    private static void ReloadServerList(string text = null)
    {
        if (text != null)
        {
            m_serverListText = text;
        }
        if (string.IsNullOrEmpty(m_serverListText))
        {
            return;
        }
        CDict dict = CJsonHelper.LoadCDict(m_serverListText);
        GlobalConfig.defalutMsg = dict.Str("defalutMsg", "");
        GlobalConfig.defalutId = dict.Ary<int>("defalutId");
        CDict[] serversUnRegular = dict.Ary<CDict>("servers");
        List<CDict> servers = new List<CDict>();
        for (int i = 0; i < serversUnRegular.Length; i++)
        {
            CDict serverUnRegular = serversUnRegular[i];
            var id = serverUnRegular.Int("id", 0);
            if (id != 0)
            {
                bool addServer = false;
                var platList = serverUnRegular.Ary<int>("platList");
                if (platList == null || platList.Length == 0)
                {
                    addServer = true;
                }
                else
                {
                    for (int j = 0; j < platList.Length; ++j)
                    {
                        // fnpid is a string, so each int is compared as its decimal text.
                        if (platList[j].ToString() == SdkManager.Instance.PlatformInfo.fnpid)
                        {
                            addServer = true;
                            break;
                        }
                    }
                }
                if (addServer)
                {
                    servers.Add(serverUnRegular);
                }
            }
        }
        GlobalConfig.serverlist = servers.ToArray();
    }

    /// <summary>
    /// Does nothing until a list is loaded. A passed entry becomes the selection; null keeps the
    /// current selection or, when there is none, picks one through GetLastLoginServerConfig. A
    /// selection whose id is no longer listed is replaced the same way and then swapped for the
    /// list's own entry, so status, host and open flag are current.
    /// </summary>
    private void UpdateServerView(CDict data = null)
    {
        if (GlobalConfig.serverlist == null || GlobalConfig.serverlist.Length == 0)
        {
            return;
        }
        if (data != null)
        {
            m_selectedData = data;
        }
        else if (m_selectedData == null)
        {
            m_selectedData = GetLastLoginServerConfig();
        }

        bool b = false;
        for (int i = 0; i < GlobalConfig.serverlist.Length; ++i)
        {
            if (GlobalConfig.serverlist[i].Int("id", 0) == m_selectedData.Int("id", 0))
            {
                b = true;
                break;
            }
        }
        if (!b)//服务器不在列表里了
        {
            m_selectedData = GetLastLoginServerConfig();
        }

        UpdateCurrentServerConfig(ref m_selectedData);

        if (m_selectedData != null)
        {
            // Icon values other than Full, Normal and Maintenance leave the status text as it was,
            // though the sprite is still looked up by name.
            if (m_selectedData.Str("icon", "") == "Full")
            {
                m_txtServerStatus.color = fullColor;
                m_txtServerStatus.text = "爆满";
            }
            else if (m_selectedData.Str("icon", "") == "Normal")
            {
                m_txtServerStatus.color = normalColor;
                m_txtServerStatus.text = "流畅";
            }
            else if (m_selectedData.Str("icon", "") == "Maintenance")
            {
                m_txtServerStatus.color = maintenanceColor;
                m_txtServerStatus.text = "维护";
            }
            m_txtServerName.text = m_selectedData.Str("name", "");
            // The sprite name is "icon" plus the icon value, for example iconFull from the Login
            // atlas.
            ExtendFuncHelper.SetSprite(m_imgServerStatus, ResourceManager.LoadSprite("Login", string.Format("icon{0}", m_selectedData.Str("icon", ""))));
        }
    }

    /// <summary>
    /// Picks a default server: first the entry matching the first recent id, then the first listed
    /// id in defalutId, and otherwise the last entry in the list. With no recent ids it goes
    /// straight to the last entry. For example, recent ids 9,3 with 9 unlisted and defalutId 4,2
    /// where only 2 is listed give server 2. It returns null only for an empty list.
    /// </summary>
    private CDict GetLastLoginServerConfig()
    {
        var serverList = GlobalConfig.serverlist;
        if (serverList == null || serverList.Length == 0)
        {
            return null;
        }
        CDict selectedData = null;
        if (GlobalConfig.recentServerIdList != null && GlobalConfig.recentServerIdList.Length > 0)
        {
            // Only the first recent id is tried, and it is parsed with int.Parse.
            var lastLoginServerId = GlobalConfig.recentServerIdList != null && GlobalConfig.recentServerIdList.Length > 0 ? int.Parse(GlobalConfig.recentServerIdList[0]) : 0;
            for (int i = 0; i < serverList.Length; i++)
            {
                var serverConfig = serverList[i];
                if (serverConfig.Int("id", 0) == lastLoginServerId)
                {
                    selectedData = serverConfig;
                    break;
                }
            }

            if (selectedData == null)
            {
                var defalutID = GlobalConfig.defalutId;
                for (int k = 0; k < defalutID.Length; k++)
                {
                    bool b = false;
                    for (int i = 0; i < serverList.Length; i++)
                    {
                        var serverConfig = serverList[i];
                        if (serverConfig.Int("id", 0) == defalutID[k])
                        {
                            selectedData = serverConfig;
                            b = true;
                            break;
                        }
                    }
                    if (b)
                    {
                        break;
                    }
                }
            }
        }
        return selectedData ?? serverList[serverList.Length - 1];
    }

    /// <summary>
    /// Replaces config, through ref, with the listed entry of the same id; an unlisted id leaves
    /// config unchanged.
    /// </summary>
    private void UpdateCurrentServerConfig(ref CDict config)
    {
        if (GlobalConfig.serverlist == null || GlobalConfig.serverlist.Length == 0)
        {
            return;
        }
        for (int i = 0; i < GlobalConfig.serverlist.Length; ++i)
        {
            if (GlobalConfig.serverlist[i].Int("id", 0) == config.Int("id", 0))
            {
                config = GlobalConfig.serverlist[i];
                break;
            }
        }
    }

    /// <summary>
    /// Downloads the address mapping into GlobalConfig.addressMapping. A download or parse error is
    /// sent to the log server under code 1103 and leaves the previous mapping in place.
    /// </summary>
    private IEnumerator LoadAddressMapping()
    {
        using (var request = new WWW(GetAddressMappingUrl()))
        {
            yield return request;
            Logger.Log("映射列表地址：" + request.url);
            if (string.IsNullOrEmpty(request.error))
            {
                try
                {
                    GlobalConfig.addressMapping = CJsonHelper.LoadCDict(request.bytes.GetUTF8String());
                }
                catch (Exception e)
                {
                    Driver.SendLogServer(1103, e.Message);
                }
            }
            else
            {
                Driver.SendLogServer(1103, request.error);
            }
        }
    }

    /// <summary>
    /// Chooses which list file to fetch. Debug mode uses the test list, and
    /// Driver.m_hasInnerServerlist uses the app's bundled list. A check list is used when the app
    /// version is newer than the current one or is a key in VersionCheckDic; otherwise
    /// serverlist.txt is used. The editor reads a local file instead, and every URL except the
    /// bundled one gets a time-based id query.
    /// </summary>
    public static string GetServerListUrl()
    {
        var url = ResourceManager.UpdateUrl + "serverlist.txt";
        if (Global.useDebugServerlistUrl)
        {
            url = ResourceManager.UpdateUrl + "serverlistTest.txt";
        }
        else
        {
            if (Driver.m_hasInnerServerlist)
            {
                // This early return skips both the editor override and the query suffix.
                return UpdateWorker.AppRootPathWww + "serverlist.txt";
            }

            Dictionary<string, string> versionCheckServerlistDic = null;
            if (Global.Dic.ContainsKey("VersionCheckServerlistDic"))
            {
                versionCheckServerlistDic = Global.Dic["VersionCheckServerlistDic"] as Dictionary<string, string>;
            }
            // The versions compare part by part as numbers. An app version newer than the current
            // version gets the check list: a per-version file if one is mapped, otherwise
            // serverlistCheck.txt.
            if (Global.appVersion != null && new Version(Global.appVersion) > new Version(Global.currentVersion))
            {
                if (versionCheckServerlistDic != null &&
                    versionCheckServerlistDic.ContainsKey(Global.appVersion) &&
                    !string.IsNullOrEmpty(versionCheckServerlistDic[Global.appVersion]))
                {
                    url = ResourceManager.UpdateUrl + versionCheckServerlistDic[Global.appVersion];
                }
                else
                {
                    url = ResourceManager.UpdateUrl + "serverlistCheck.txt";
                }
            }
            else
            {
                // For a version that is not newer, the check list is used only if VersionCheckDic
                // contains the app version.
                Dictionary<string, string> versionCheckDic = null;
                if (Global.Dic.ContainsKey("VersionCheckDic"))
                {
                    versionCheckDic = Global.Dic["VersionCheckDic"] as Dictionary<string, string>;
                }
                if (versionCheckDic != null && versionCheckDic.ContainsKey(Global.appVersion))
                {
                    if (versionCheckServerlistDic != null &&
                        versionCheckServerlistDic.ContainsKey(Global.appVersion) &&
                        !string.IsNullOrEmpty(versionCheckServerlistDic[Global.appVersion]))
                    {
                        url = ResourceManager.UpdateUrl + versionCheckServerlistDic[Global.appVersion];
                    }
                    else
                    {
                        url = ResourceManager.UpdateUrl + "serverlistCheck.txt";
                    }
                }
            }
        }
        if (Application.isEditor)
        {
            url = "file://" + Application.dataPath + "/Serverlist/serverlistInner.txt";
        }
        // The id is whole seconds of UTC time one day ahead (ticks divided by 10^7), so the query
        // string changes each second.
        url = string.Format("{0}{1}{2}", url, "?id=", DateTime.Now.AddDays(1).ToUniversalTime().Ticks / 10000000);
        return url;
    }

    private static string GetAddressMappingUrl()
    {
        string url = ResourceManager.UpdateUrl + "addressMapping.txt";
        if (Application.isEditor)
        {
            url = "file://" + Application.dataPath + "/Serverlist/addressMapping.txt";
        }
        // Uses the same second-based id as the list URL, without the one-day offset.
        url = string.Format("{0}{1}{2}", url, "?id=", DateTime.Now.ToUniversalTime().Ticks / 10000000);
        return url;
    }

    /// <summary>
    /// In the editor the key includes the working directory, so separate project copies on one
    /// machine keep separate saved accounts.
    /// </summary>
    private static string AccountKey
    {
        get
        {
            if (Application.isEditor)
                return "account_" + System.IO.Directory.GetCurrentDirectory();
            else
                return "account";
        }
    }
    /// <summary>
    /// Splits the recent-server key per directory in the editor, the same way as AccountKey.
    /// </summary>
    private static string RecentServerIdListKey
    {
        get
        {
            if (Application.isEditor)
                return "recentServerIdList_" + System.IO.Directory.GetCurrentDirectory();
            else
                return "recentServerIdList";
        }
    }
    private void UpdateBubble()
    {
        BubbleManager.UpdateBubble("Mail", m_btnMail.transform);
    }

    /// <summary>
    /// Runs only while PanelHeroSkill is open, and destroys any previous effect first so that one
    /// instance exists at a time.
    /// </summary>
    private void ShowEffect()
    {
        if (UIManager.IsOpen<PanelHeroSkill>())
        {
            if (mSkillEffect != null)
            {
                mSkillEffect.Destroy();
            }
            mSkillEffect = UIEffect.ShowEffect(m_goSkillEffect.transform, "ui_jinengshengji", 2.0f, Vector3.zero);
        }
    }

    private void ShowSkillPoint(bool IsShow)
    {
        ExtendFuncHelper.TrySetActive(m_goSkillPoint, IsShow);
    }

    private void ShowBtnGroup(bool IsShow)
    {
        ExtendFuncHelper.TrySetActive(m_goBtnGroup, IsShow);
    }

    /// <summary>
    /// Skips until role data exists, for example before the first login; it runs again on
    /// role_info_update and after login.
    /// </summary>
    private void UpdateView()
    {
        if (PlayerSystem.roleData == null)
        {
            return;
        }
        m_Vounch.text = PlayerSystem.roleData.vounch.ToString();
        m_Diamond.text = PlayerSystem.roleData.diamond.ToString();
        m_Coin.text = PlayerSystem.roleData.coin.ToString();
        m_SkillPoint.text = PlayerSystem.roleData.skill_point.ToString();
    }

    /// <summary>
    /// Picks the track from whether the login form is visible: aud_bghall while it is shown,
    /// aud_bghall2 once it is hidden.
    /// </summary>
    private void UpdateBGM()
    {
        if (m_goSimulateLogin.activeSelf)
        {
            AudioManager.PlayBGM("BGM/aud_bghall");
        }
        else
        {
            AudioManager.PlayBGM("BGM/aud_bghall2");
        }
    }

    private void HideEffect()
    {
        if (mSkillEffect != null)
        {
            mSkillEffect.Hide();
        }
    }

    private void DestroyEffect()
    {
        if (mSkillEffect != null)
        {
            mSkillEffect.Destroy();
        }
    }
    //*************************处理Proto消息函数*************************

    private void HandleProto(toc_player_notice proto)
    {
        // Only notices of type 2 are shown through UIManager.ShowTv; other types are ignored.
        if (proto.type == 2)
        {
            UIManager.ShowTv(proto.msg);
        }
    }
}
