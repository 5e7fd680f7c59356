/*
 * Runs one static TCP session to the game server through a single NetConnect. ProtoUpdate drains
 * received messages each frame and sends each one to the HandleProto methods registered by
 * reflection for its runtime type. ProtoUpdate also runs a ping heartbeat whose timestamps are
 * shared with the toc_player_ping handler. Update calls ProtoUpdate and then, once login is
 * verified, reconnects automatically behind a mask and ends with a return-to-login tip.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal static class NetLayer
{
    #region Proto handler
    /// <summary>
    /// 网络消息处理函数签名要求
    /// public void HandleProto(toc_xxx proto);
    /// 或者是
    /// public void HandleProto(toc_xxx other_name);
    /// </summary>
    private class MethodInfoObj
    {
        public object obj;
        public MethodInfo methodInfo;
    }

    /// <summary>
    /// 自动搜索整个程序集，注册所有网络消息处理函数
    /// 此接口不建议使用，因为不可控，且遍历整个程序集，对性能有影响
    /// </summary>
    public static void AddAllHandler()
    {
        // 搜索整个程序集里面的所有网络消息处理函数
        Assembly asm = Assembly.GetCallingAssembly();
        foreach (Type type in asm.GetTypes())
        {
            // Only non-public static methods of each type are scanned, and they are registered
            // with a null target, so public static HandleProto methods are ignored.
            AddHandler(type.GetMethods(BindingFlags.NonPublic | BindingFlags.Static), null);
        }
    }

    /// <summary>
    /// 添加对象内的网络协议处理函数
    /// </summary>
    /// <param name="obj"></param>
    public static void AddHandler(object obj)
    {
        // Only non-public instance methods are taken, and the object stays the invoke target until
        // RemoveHandler.
        AddHandler(obj.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic), obj);
    }

    private static void AddHandler(MethodInfo[] methodInfos, object obj)
    {
        for (int i = 0; i < methodInfos.Length; i++)
        {
            MethodInfo t = methodInfos[i];

            // 方法名必须是 HandleProto
            if (t.Name != "HandleProto")
                continue;

            // 且都不受声明过时属性约束
            bool skip = false;
            foreach (Attribute att in t.GetCustomAttributes(typeof(ObsoleteAttribute), false))
            {
                if (att is ObsoleteAttribute)
                {
                    skip = true;
                    break;
                }
            }
            if (skip)
                continue;

            // Handlers are keyed by the exact declared type of their first parameter, while
            // _HandleProto looks up the runtime type, so a handler taking a base class gets no
            // derived messages.
            Type protoType = t.GetParameters()[0].ParameterType;
            List<MethodInfoObj> lstMethods;

            // 如果字典内还没有这个协议，那么就加入一个集合，但是协议函数还没有
            if (!msProtoHandler.TryGetValue(protoType, out lstMethods))
            {
                msProtoHandler.Add(protoType, lstMethods = new List<MethodInfoObj>());
            }

            // 如果该协议没有注册过，那么开始注册
            for (int j = 0; j < lstMethods.Count; j++)
            {
                // Comparing both the target and the method keeps repeated AddHandler calls from
                // registering the same handler twice.
                if (lstMethods[j].obj == obj && lstMethods[j].methodInfo == t)
                {
                    skip = true;
                    break;
                }
            }
            if (skip)
                continue;

            msProtoHandler[protoType].Add(new MethodInfoObj() { obj = obj, methodInfo = t });
        }
    }

    /// <summary>
    /// 取消对象内所有协议处理函数
    /// </summary>
    /// <param name="obj"></param>
    public static void RemoveHandler(object obj)
    {
        // Removal goes by object only: methods of any name with a parameter are scanned, and each
        // one drops every entry for obj under that parameter's type.
        MethodInfo[] methodInfos = obj.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance);
        // 遍历所有协议处理函数的地方，把那些和obj相同的那些元素都删除
        for (int i = 0; i < methodInfos.Length; i++)
        {
            // 只有带参数的方法才能是协议处理函数
            if (methodInfos[i].GetParameters().Length <= 0)
                continue;

            Type protoType = methodInfos[i].GetParameters()[0].ParameterType;
            if (msProtoHandler.ContainsKey(protoType))
            {
                for (int j = msProtoHandler[protoType].Count - 1; j >= 0; j--)
                {
                    if (msProtoHandler[protoType][j].obj == obj)
                        msProtoHandler[protoType].RemoveAt(j);
                }
            }
        }
    }
    #endregion Proto handler

    /// <summary>
    /// 是否开通协议日志
    /// </summary>
    public static bool ShowProto = false;
    /// <summary>
    /// 是否开启协议详细日志
    /// </summary>
    public static bool ShowDetail = false;

    private static NetConnect msNet = null;
    private static Dictionary<Type, List<MethodInfoObj>> msProtoHandler = new Dictionary<Type, List<MethodInfoObj>>();
    /// <summary>
    /// One argument array is reused for every Invoke, so dispatch allocates nothing per message;
    /// its slot is overwritten before each handler loop.
    /// </summary>
    private static object[] msParam = new object[1];
    private static string msServerHost;
    private static int msServerPort;
    private static NetConnect.ErrorType msLastConnectError;
    public static bool Connected { get { return msNet != null && msNet.Connected; } }
    public static string ServerHost { get { return msServerHost; } }
    public static int ServerPort { get { return msServerPort; } }
    public static NetConnect.ErrorType LastConnectError { get { return msLastConnectError; } }

    public static bool Connect(string host, int port)
    {
        NetConnect conn = new NetConnect(65536);
        if (!conn.Connect(host, port))
        {
            msLastConnectError = conn.LastError;
            conn.Close();
            return false;
        }

        // Closing only after the new link succeeds means a failed Connect keeps the current
        // session, host and port, and records just the error.
        Close();

        msServerHost = host;
        msServerPort = port;
        msNet = conn;
        msLastConnectError = NetConnect.ErrorType.None;
        // Equal timestamps make PingTime 0 and put off the first heartbeat until 10 seconds after
        // connecting.
        msPingRecvTime = msPingSendTime = Time.realtimeSinceStartup;
        mTryReconnectCount = 0;
        beginReconnect = false;
        return true;
    }

    public static void Close()
    {
        if (msNet != null)
        {
            msNet.Close();
            msNet = null;
        }
    }

    public static bool Reconnect()
    {
        if (msNet == null)
        {
            msLastConnectError = NetConnect.ErrorType.ReconnectRefuse;
            return false;
        }

        if (!msNet.Reconnect(msServerHost, msServerPort))
        {
            msLastConnectError = msNet.LastError;
            return false;
        }

        msLastConnectError = NetConnect.ErrorType.None;
        msPingRecvTime = msPingSendTime = Time.realtimeSinceStartup;
        mTryReconnectCount = 0;
        beginReconnect = false;
        return true;
    }

	public static int TCPping {
		get { return (int)(PingTime * 1000f); }
	}

    /// <summary>
    /// A positive receive time means the last heartbeat was answered, so a send at 100.0 answered
    /// at 100.2 gives 0.2 s (TCPping 200). While a reply is pending, the result is the larger of
    /// the time waited and the previous round trip.
    /// </summary>
    private static float PingTime {
        get {
            if(msPingRecvTime > 0f) {
                return msPingRecvTime - msPingSendTime;
            } else {
                return Mathf.Max(Time.realtimeSinceStartup - msPingSendTime, -msPingRecvTime);
            }
        }
    }

    private static float msPingRecvTime = 0f;
    private static float msPingSendTime = 0f;

    [HideInInspector]
    private static bool m_showMask = false;
    private static bool m_lastCanReconnect = false;
	private static int mTryReconnectCount = 0;
	private static float m_lastReconnectTime;
    private static bool beginReconnect = false;

    public static bool Update()
    {
		ProtoUpdate();

        // 通过判断登录成功的情况来判断连接是否可用
        // 进入登录界面或进入游戏大厅时，登录判断无效
        if (ConnectToServer.LoginVerifySuccess)
        {
            // Entered when the link is down or ProtoUpdate flagged a slow ping, unless a refusal
            // already ended retries; the first frame tries at once as attempt 1.
            if(LastConnectError != NetConnect.ErrorType.ReconnectRefuse && (!Connected || beginReconnect)) {
                if(!m_showMask) {
                    m_showMask = true;
                    m_lastReconnectTime = Time.time;
                    mTryReconnectCount = 1;
                    if(Reconnect()) {
                        mTryReconnectCount = 0;
                        beginReconnect = false;
                    }
                }

                // Retries every 3 seconds of Time.time, which follows the time scale, so attempts
                // 2, 3 and 4 come at about 3, 6 and 9 seconds.
                if(m_showMask && Time.time > m_lastReconnectTime + 3f) {
                    m_lastReconnectTime = Time.time;
    				mTryReconnectCount++;
                    if(Reconnect()) {
                        mTryReconnectCount = 0;
                        beginReconnect = false;
                    }
    				if (!Connected) {
    					UIManager.ShowMask ("网络不给力啊~ 努力重连中...", float.PositiveInfinity);
    				} else if(beginReconnect || beginReconnect) {
                        UIManager.ShowMask ("当前网络状况不佳，将尝试重新连接...", float.PositiveInfinity);
                    }
					Logger.Warning(LastConnectError.ToString());
                }
            } else if(m_showMask) {
                if(Connected || !beginReconnect) {
                    UIManager.HideMask();
                    m_showMask = false;
                }
            }

			// m_lastCanReconnect holds the previous frame's state, so a refusal opens the tip only
			// on the frame it first appears; a count past 3 opens it too.
			if ((m_lastCanReconnect && LastConnectError == NetConnect.ErrorType.ReconnectRefuse) || 
				mTryReconnectCount > 3) {
                // Marking the connection refused stops further attempts. The counter is reset here
                // so the tip is opened once per cycle.
                msLastConnectError = NetConnect.ErrorType.ReconnectRefuse;
                mTryReconnectCount = 0;
                if(m_showMask) {
                    UIManager.HideMask();
                    m_showMask = false;
                }
                
                string tip = "无法重连服务器，请重新登录";
                PanelTip panelTip = UIManager.ShowTipPanel(tip, () => {
					mTryReconnectCount = 0;
					beginReconnect = false;
					Driver.singleton.ReturnToLogin(PanelHall.LoginType.Reconnect);
	                }, null, false);
                if (panelTip != null) {
                    panelTip.DontDestroyOnLoad = true;
                }
            }
            m_lastCanReconnect = (LastConnectError != NetConnect.ErrorType.ReconnectRefuse);
        }

        return true;
    }

    public static bool ProtoUpdate()
    {
        // 如果未連接上則不響應
        if (!Connected)
            return false;

        // 接收對方Proto消息
        toc_base proto;
        // Drains every queued message this frame; a Lua hook returning true consumes the message
        // and skips the C# handlers.
        while((proto = msNet.Recv()) != null) {
            // 使用Lua優先
            if(LuaHook.CheckHook(HookType.Net_TcpRecv, 0, proto)) {
                continue;
            }

            _HandleProto(proto);
        }

        // ping的处理
        float time = UnityEngine.Time.realtimeSinceStartup;
        // TCPping includes waiting on an unanswered heartbeat, so no reply for over 2 seconds also
        // flags a reconnect, but only while no mask is up.
        if (!m_showMask && TCPping > 2000)
        {
            beginReconnect = true;
        }

        // A heartbeat goes out only when the last one is answered (receive time positive) and 10
        // realtime seconds have passed since that answer.
        if (msPingRecvTime > 0f && time > msPingRecvTime + 10f) // 10秒一次
        {
            // 心跳过程 tos_player_ping -> toc_player_ping -> 计算并设置ping值
            PingInfo info = new PingInfo
            {
                tcpPing = PingTime,
            };
            tos_player_ping proto2 = new tos_player_ping() { lastTime = msPingRecvTime, clientTime = time, info = info };
            Send(proto2);

            // Stores minus the last round trip as the pending marker: sent at 100.0, answered at
            // 100.2 and resent at 110.3 leaves -0.2 here.
            msPingRecvTime = msPingSendTime - msPingRecvTime;
            msPingSendTime = time;
        }

        return true;
    }

    private static bool _HandleProto(toc_base proto)
    {
        if (ShowProto)
            WriteLine("\tRecv[{0}]:\t{1}\n", proto.GetType().Name, ShowDetail ? Util.InfoVO(2, proto) : "");

        // 处理proto请求
        List<MethodInfoObj> lstMethod;
        // Returns false when no handler is registered for the exact type, and the message is
        // dropped.
        if (!msProtoHandler.TryGetValue(proto.GetType(), out lstMethod)) return false;

        msParam[0] = proto;
        for (int i = 0; i < lstMethod.Count; i++)
        {
            MethodInfo method = lstMethod[i].methodInfo;
            try
            {
                method.Invoke(lstMethod[i].obj, msParam);
            }
            catch (TargetInvocationException e)
            {
                // Rethrowing the inner exception passes the handler's own error to the caller and
                // skips the remaining handlers and queued messages this frame.
                throw e.InnerException;
            }
        }

        return true;
    }

    /// <summary>
    /// 心跳包
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_player_ping proto)
    {
        // A positive receive time marks the heartbeat as answered, so PingTime reports the round
        // trip.
        msPingRecvTime = UnityEngine.Time.realtimeSinceStartup;
    }

    /// <summary>
    /// 重复登录被挤下线
    /// </summary>
    /// <param name="proto"></param>
    private static void HandleProto(toc_player_kickout proto)
    {
		// Clearing the login flag turns off Update's automatic reconnection; the tip's callback
		// then returns to login.
		ConnectToServer.LoginVerifySuccess = false;

        UIManager.ShowTipPanel(proto.msg, () => {
			Driver.singleton.ReturnToLogin(PanelHall.LoginType.Kickout);
        }, null, true);
    }

    public static bool Send(tos_base proto)
    {
        // Checks only for a connection object, not Connected; a Lua hook returning true counts as
        // sent without reaching the connection.
        if (msNet == null)
            return false;

        if (ShowProto)
            WriteLine("Send[{0}]:\t{1}\n", proto.GetType().Name, ShowDetail ? Util.InfoVO(1, proto) : "");
        // 使用Lua优先
        if(LuaHook.CheckHook(HookType.Net_TcpSend, 0, proto)) {
            return true;
        }

        return msNet.Send(proto);
    }

    private static void WriteLine(string msg, params object[] args)
    {
        if (args.Length > 0)
            msg = string.Format(msg, args);
		// The formatted text contains the message type name, so heartbeat traffic is kept out of
		// the log here.
		if (msg.IndexOf("player_ping") != -1)
			return;
		
        Debug.LogWarning("[net]" + msg);
    }
}
