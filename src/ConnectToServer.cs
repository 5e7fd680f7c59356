/// <summary>
/// 连接服务器
/// </summary>
public static class ConnectToServer
{
    /// <summary>
    /// Nothing in this class assigns it. GetOtherInfo sends it as "login_server", and the
    /// player-data handler passes it to the select-server and enter-game logs, so it must be set
    /// before LoginVerify.
    /// </summary>
    public static string serverId;
    public static string serverName;

    /// <summary>
    /// This is cleared by ConnectServer and by a failed verify reply. It is set to true only when
    /// the verify reply passes. The public setter lets other code overwrite it at any time.
    /// </summary>
    private static bool m_LoginVerifySuccess = false;       //是否验证成功

    public static bool LoginVerifySuccess
    {
        get
        {
            return ConnectToServer.m_LoginVerifySuccess;
        }
        set
        {
            ConnectToServer.m_LoginVerifySuccess = value;
        }
    }

    /// <summary>
    /// This is true after a verify reply with an empty role list, when the create-role panel was
    /// opened. It is false after a reply with at least one role, when the first role was entered.
    /// Outside code can only read it.
    /// </summary>
    private static bool mCreateRoleLogin = false;   //选完角色后是否马上登录

    public static bool CreateRoleLogin
    {
        get
        {
            return mCreateRoleLogin;
        }
    }

    /// <summary>
    /// 连接服务器
    /// </summary>
    /// <param name="serverData"> 连接的服务器的数据 </param>
    /// <returns></returns>
    public static int ConnectServer(CDict serverData)
    {
        // Missing keys fall back to an empty host and port 0. These values still go to
        // NetLayer.Connect unchanged.
        string host = serverData.Str("host", "");
        int port = serverData.Int("port", 0);

        //请求连接时设为false
        m_LoginVerifySuccess = false;

        // The verify flag was cleared just above, so a reconnect always starts unverified until a
        // new verify reply passes.
        Logger.Log(string.Format("尝试连接服务器[{0}:{1}]", host, port));
        bool bResult = NetLayer.Connect(host, port);

        // The result is 0 when NetLayer.Connect returned true and 1 when it returned false. No
        // other codes are produced.
        if (!bResult)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// 向服务器发送登录验证
    /// </summary>
    public static void LoginVerify(string account)
    {
        // With the SDK disabled, uid and ext are empty and sdkplat is "none". With it enabled,
        // both are read from FnParam by the keys "uid" and "ext".
        string uid = SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.Enable ? SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.FnParam["uid"] : "";
        string ext = SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.Enable ? SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.FnParam["ext"] : "";
        string sdkplat = SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.Enable ? "fn" : "none";
        int platform = 0;
        // TryParse leaves platform at 0 when fnpid does not parse, for example when it is empty.
        int.TryParse(SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.fnpid, out platform);

        Logger.Log("登录验证：[{0}({1})],{2}", account, platform, SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo);

        // GetOtherInfo reads serverId and device data at this moment, so the request reflects the
        // state at send time.
        var proto = new tos_login_verify
        {
            sdkplat = sdkplat,
            platform = platform,
            ext_info = ext,
            plat_uid = uid,
            account = account,
            other_info = GetOtherInfo(),
        };
        // HandleProto(toc_login_verify) below processes the reply type that belongs to this
        // request.
        NetLayer.Send(proto);
    }

    /// <summary>
    /// 登陆验证成功。弹框选择角色信息
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_login_verify proto)
    {
        // The SDK result goes to the manager first, whether or not the check below passes.
        SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.DoOauthResult(proto.sdk_ret);
        FNSDK.Platform.OauthInfo info = proto.sdk_ret;
        // When the SDK is disabled, sdk_ret is not checked and verification always counts as
        // passed.
        if (!SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.Enable || info.isOauthSucc())
        {
            m_LoginVerifySuccess = true;            //登录请求设为true
            // The queue mask is hidden once, and its flag is cleared so a later reply does not
            // hide it again.
            if(Driver.singleton.m_showQueueMask)
            {
                Driver.singleton.m_showQueueMask = false;
                UIManager.HideMask();
            }
            FNSDK.Platform.FLog.LogLoginFinish(proto.uid);
            // Only the first role in the list is entered; any others are ignored. The code expects
            // the list to be non-null.
            if (proto.list.Length > 0)//有角色就登录
            {
                mCreateRoleLogin = false;
                var role = proto.list[0];
                Logger.Log("验证成功，选择角色：{0}, id={1}", role.name, role.id);
                NetLayer.Send(new tos_login_enter_game { id = role.id });
            }
            else//没角色去创建
            {
                mCreateRoleLogin = true;
                Logger.Log("验证成功，准备创建角色");
                // With no role, the client sends no enter-game request. The create-role panel is
                // opened instead, and CreateRoleLogin is set true for code that reads it.
                UIManager.PopPanel<PanelCreateRole>(null, false, null, false, LayerType.Tip, false, 0.5f);
            }
        }
        else
        {
            // On failure only the flag changes: no panel is opened and no request is sent.
            m_LoginVerifySuccess = false;           //验证失败设为false
        }
    }

    /// <summary>
    /// 登录服务器成功。
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_login_enter_game proto)
    {
        //////////转化时间
        //服务器时间
        var serverTime = proto.server_time;
        // The value passed to UpdateTime is the server stamp plus one minus the local stamp. For
        // example, server 1000 and local 995 give 6.
        var timeInt = TimeUtil.GetNowTimeStamp();

        TimeUtil.UpdateTime((proto.server_time + 1) - timeInt);

        // The log prints the corrected time after UpdateTime. The player-data request follows, and
        // its reply is handled by the next overload.
        Logger.Log("[id={0}]登录服务器，服务端时间({1})：{2}，客户端时间：{3}，时间修正：{4}=>{5}", proto.playerid,
                    serverTime, TimeUtil.GetTime(serverTime), TimeUtil.GetTime(timeInt), timeInt, TimeUtil.GetNowTime());

        //发送主界面请求
        NetLayer.Send(new tos_player_player_data { playerid = proto.playerid });
    }

    /// <summary>
    /// 收到主界面消息
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_player_player_data proto)
    {
        // PlayerSystem.roleId is read here but not set in this class.
        Logger.Log("[{0}({1})]进入主界面", proto.data.name, PlayerSystem.roleId);
        //FSDK stat
        FNSDK.Platform.FLog.LogSelectServer(proto.data.level.ToString(), proto.data.name, serverId);
        // Both the select-server and enter-game logs use the static serverId and serverName as
        // they stand at this point.
        FNSDK.Platform.FLog.LogEnterGame(PlayerSystem.roleId.ToString(), proto.data.name, proto.data.level.ToString(), serverId, serverName);
        //bugly
        SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.BuglySetUser(string.Format("{0}({1})", proto.data.name, PlayerSystem.roleId));
        // The account part is empty when FnUser is null.
        Driver.singleton.SetUDBStatus(string.Format("acc:{0} id:{1} name:{2} ver:{3}", SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.FnUser != null ? SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.FnUser.name : "", PlayerSystem.roleId, proto.data.name, Global.currentVersion));
        //通知服务器开关状态
        int platform;
        // This reads fnpidraw, not the fnpid used in LoginVerify. A value that does not parse
        // gives 0, and the same holds for channelSY below.
        int.TryParse(SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.fnpidraw, out platform);
        int channelId;
        int.TryParse(SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.channelSY, out channelId);
        NetLayer.Send(new tos_player_system_open_state { platform_id = platform, channel_id = channelId });
        //发射进入游戏事件
        GameDispatcher.Dispatch("login_success");
    }

    /// <summary>
    /// 获取otherinfo（服务器需要）
    /// </summary>
    /// <returns></returns>
    private static CDict GetOtherInfo()
    {
        // Builds the client description sent as other_info. String values fall back to "" where a
        // null is guarded.
        var other_info = new CDict();

        other_info["login_server"] = ConnectToServer.serverId;
        other_info["device_id"] = UnityEngine.SystemInfo.deviceUniqueIdentifier ?? "";
        other_info["pack_ver"] = Global.appVersion ?? "";
        other_info["version"] = Global.currentVersion ?? "";
        other_info["raw_platform"] = SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.fnpidraw ?? "";
        // The OS keys are written only when the string splits into at least three space-separated
        // parts. For example, "iPhone OS 9.3" gives os "IOS" and os_version "9.3"; shorter strings
        // leave both keys out.
        var osStr = UnityEngine.SystemInfo.operatingSystem.Split(' ');
        if (osStr.Length > 2)
        {
            other_info["os"] = osStr[0].Replace("iPhone", "IOS");
            other_info["os_version"] = osStr[2];
        }
        other_info["device_name"] = UnityEngine.SystemInfo.deviceModel ?? "";
        // The value is width and height joined by "*", for example "1920*1080".
        other_info["screen"] = UnityEngine.Screen.width + "*" + UnityEngine.Screen.height;
        // Anything other than local-network reachability, including no connection, is reported as
        // "CarrierData".
        other_info["network"] = UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork ? "WIFI" : "CarrierData";
        other_info["game_id"] = SingletonMonoBehaviour<FNSDK.SdkManager>.Instance.PlatformInfo.fngid ?? "";

        // The "device" key comes from Driver.m_platform; EnumPlatform.other is reported as "ios".
        // Any value not listed throws ArgumentOutOfRangeException.
        switch (Driver.m_platform)
        {
            case EnumPlatform.android:
                other_info["device"] = "android";
                break;
            case EnumPlatform.ios:
                other_info["device"] = "ios";
                break;
            case EnumPlatform.web:
                other_info["device"] = "web";
                break;
            case EnumPlatform.pc:
                other_info["device"] = "pc";
                break;
            case EnumPlatform.other:
                other_info["device"] = "ios";
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        // In the editor, device_type is always "Editor", whatever Driver.m_platform says.
        if (UnityEngine.Application.isEditor)
        {
            other_info["device_type"] = "Editor";
        }
        else
        {
            switch (Driver.m_platform)
            {
                case EnumPlatform.android:
                    other_info["device_type"] = "Android";
                    break;
                case EnumPlatform.ios:
                    // The model string is tested in this order and the first match wins. A model
                    // containing none of the names becomes "Other IOS".
                    if (UnityEngine.SystemInfo.deviceModel.Contains("iPhone"))
                    {
                        other_info["device_type"] = "iPhone";
                    }
                    else if (UnityEngine.SystemInfo.deviceModel.Contains("iPad"))
                    {
                        other_info["device_type"] = "iPad";
                    }
                    else if (UnityEngine.SystemInfo.deviceModel.Contains("iPod"))
                    {
                        other_info["device_type"] = "iPod";
                    }
                    else if (UnityEngine.SystemInfo.deviceModel.Contains("iTouch"))
                    {
                        other_info["device_type"] = "iTouch";
                    }
                    else
                    {
                        other_info["device_type"] = "Other IOS";
                    }
                    break;
                case EnumPlatform.web:
                    other_info["device_type"] = "WebPlayer";
                    break;
                case EnumPlatform.pc:
                    other_info["device_type"] = "PC";
                    break;
                case EnumPlatform.other:
                    other_info["device"] = "ios";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        return other_info;
    }

}
