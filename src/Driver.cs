using System;
using System.Collections.Generic;
using System.IO;
using Logic;
using UnityEngine;

/// <summary>
/// The component on the boot scene's GameObject that starts the game: it runs the start-up in
/// order (settings, SDK, Lua, resources, tables, managers, UI) up to the login screen, ticks the
/// managers every frame, and starts, stops and leaves battles.
/// </summary>
public class Driver : MonoBehaviour
{
    /// <summary>
    /// A remote-debug (UDB) client that takes the error log; none is attached on this build.
    /// </summary>
    public interface IUdbClient
    {
        void LogCallBack(string condition, string stackTrace, LogType type);
    }

    public static Driver singleton;
    public static EnumPlatform m_platform = EnumPlatform.pc;
    public static bool isMobilePlatform;
    /// <summary>
    /// The server list ships with the app's data (serverlist.txt) and is read from there, unless
    /// the launcher names an update host (Global.Dic["UpdateUrl"]), which then serves it.
    /// </summary>
    public static bool m_hasInnerServerlist = true;
    public static int LastFps;
    public static int LastBattleAvgFps;
    public static int LastBattleAvgPing;

    internal ViewGame mViewGame;
    public bool m_showQueueMask;
    public bool ForceContinueGuide;
    public IUdbClient Udb;
    /// <summary>
    /// A frame longer than this (seconds) counts as a hitch in GetDebugInfo.
    /// </summary>
    public float mPauseTimeThreshold = 0.1f;

    private string mUdbStatus = "";
    private readonly List<AsyncItem> mAsyncList = new List<AsyncItem>();
    private int mFpsFrames;
    private float mFpsStartTime;
    private int mPauseCount;
    private bool mStarted;

    void Awake()
    {
        singleton = this;
        m_hasInnerServerlist = !Global.Dic.ContainsKey("UpdateUrl");
        isMobilePlatform = m_platform == EnumPlatform.android || m_platform == EnumPlatform.ios;
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 30;

        Layer.Init();
        Logger.Init();
        // Lua's auto-test sees the engine's log lines that its mask picks (autotest.cs set_log_mask).
        Application.logMessageReceived += LuaAutoTest.LogCallBack;
        GlobalConfig.Init();
        FNSDK.SdkManager.Init();
        LuaHook.Init(this);
        ResourceManager.Init(this, OnResourceReady);
    }

    /// <summary>
    /// Runs once the dependency list is read: the tables and the battle's operating areas go to
    /// the logic, then the managers start and the login screen opens.
    /// </summary>
    private void OnResourceReady()
    {
        ResourceManager.LoadConfigs("Config", assets =>
        {
            foreach (var asset in assets)
            {
                LogicUtil.TxtCfg[asset.name] = asset.ToString();
            }
            LoadResourceBytes("Scenes/OperatingArea", bytes =>
            {
                LogicUtil.BinCfg["OperatingArea"] = bytes;
                LogicUtil.mWriteLog = WriteLogicLog;
                LogicUtil.mGetKeyCode = name => (int)(KeyCode)Enum.Parse(typeof(KeyCode), name);
                LogicUtil.Init();
                // The battle views take these materials from the cache (MatManager.Init).
                ResourceManager.LoadMulti(new[] { StringMapping.GetMaterialPath("mat_XRay"), StringMapping.GetMaterialPath("mat_RongJie"), StringMapping.GetMaterialPath("mat_Stealth") }, null, null);
                // Tips take the font from the cache.
                ResourceManager.LoadFont("Normal", font => { });

                AudioManager.Init();
                WordFiterManager.Init();
                // ImageReferManager reads its table from the cache.
                ResourceManager.LoadText("Text/ImageRefer", text => ImageReferManager.Init());
                UIManager.Init();
                PopMenu.Init();
                Singleton<GuideManager>.Instance.Init();
                NetLayer.AddAllHandler();
                // The voice service's token comes before any speech-to-text request.
                StartCoroutine(BaiduVoiceProxy.Instance.GetAccessToken());
                // The models whose static handlers read their singleton are made before any
                // server message can arrive.
                new PlayerMissionData();
                new AchievementDataMananger();
                new NetworkManager();
                mStarted = true;

                ShowHall(PanelHall.LoginType.Normal);
            });
        });
    }

    private static void WriteLogicLog(LogicUtil.LogLevel level, string msg)
    {
        if (level == LogicUtil.LogLevel.Error)
            Logger.Error(msg);
        else if (level == LogicUtil.LogLevel.Warning)
            Logger.Warning(msg);
        else
            Logger.Log(msg);
    }

    private static void LoadResourceBytes(string path, Action<byte[]> callBack)
    {
        ResourceManager.LoadText(path, text => callBack(ResourceManager.LoadBytes(path)));
    }

    /// <summary>
    /// PanelHall is the root panel; it is given its parameters before it opens, because
    /// PopRootPanel sets none.
    /// </summary>
    private static void ShowHall(PanelHall.LoginType loginType)
    {
        UIManager.CreatePanel<PanelHall>().SetParams(new object[] { loginType });
        UIManager.PopRootPanel<PanelHall>();
    }

    void Update()
    {
        ResourceManager.Update();
        if (!mStarted)
            return;
        NetLayer.Update();
        UIManager.Update();
        UISystem.Update();
        AudioManager.Update();
        SoundManager.Instance.Update();
        Singleton<GuideManager>.Instance.Update();
        VoiceRecord.Update();
        BaiduVoiceProxy.Instance.Update();
        NetworkManager.singleton.Update();
        if (mViewGame != null)
            mViewGame.Update();

        for (int i = mAsyncList.Count - 1; i >= 0; i--)
        {
            var item = mAsyncList[i];
            if (item.@async.isDone)
            {
                mAsyncList.RemoveAt(i);
                item.callBack();
            }
        }

        if (Time.unscaledDeltaTime > mPauseTimeThreshold)
            mPauseCount++;
        mFpsFrames++;
        if (Time.realtimeSinceStartup - mFpsStartTime >= 1f)
        {
            LastFps = mFpsFrames;
            mFpsFrames = 0;
            mFpsStartTime = Time.realtimeSinceStartup;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
            FNSDK.SdkManager.Instance.ShowExitDialog();
    }

    void LateUpdate()
    {
        Logger.ClearLogCountPerFrame();
    }

    void OnApplicationQuit()
    {
        StopGame();
        NetLayer.Close();
    }

    public bool InBattle()
    {
        return mViewGame != null;
    }

    public void ExecuteAsync(AsyncOperation operation, Action callBack)
    {
        mAsyncList.Add(new AsyncItem(operation, callBack));
    }

    /// <summary>
    /// Sets up a battle view for the map without starting the logic: the map's collision and path
    /// data go to the logic, the hall's panels close and the battle panel opens.
    /// </summary>
    public void StartGameCommon(string mapId)
    {
        var model = ConfigMgr.GetTextCfg<ConfigMapList>()[mapId].Model;
        LogicUtil.BinCfg[StringMapping.GetSceneCfgName(model)] = ResourceManager.LoadBytes(StringMapping.GetSceneConfigPath(model));
        LogicUtil.BinCfg[StringMapping.GetSceneTiledMapName(model)] = ResourceManager.LoadBytes(StringMapping.GetSceneTileMapPath(model));
        // The hall's panels close before the battle view exists: a panel that closes reads it.
        UIManager.DestroyAllPanel();
        mViewGame = new ViewGame();
        UIManager.ShowPanel<PanelBattle>();
        // A guide waiting to enter this map's battle goes on, and the map's own chapter starts.
        Singleton<GuideManager>.Instance.CheckEnterBattle(mapId);
        Singleton<GuideManager>.Instance.AutoTriggerMap(mapId);
    }

    public void StopGame()
    {
        if (mViewGame == null)
            return;
        LastBattleAvgFps = mViewGame.LastBattleAvgFps;
        LastBattleAvgPing = mViewGame.LastBattleAvgPing;
        mViewGame.StopGame();
        mViewGame = null;
    }

    /// <summary>
    /// An offline game on the map: the local player plays actorId under the game rule.
    /// </summary>
    public void StartGame(string mapId, int actorId, string gameRule)
    {
        StopGame();
        ResourceManager.LoadMap(mapId, () =>
        {
            StartGameCommon(mapId);
            mViewGame.Dbg_StartGame(mapId, gameRule, actorId);
        });
    }

    /// <summary>
    /// The tutorial's battle: the loading screen has already loaded the map.
    /// </summary>
    public void StartGuideGame(string mapId, int actorId)
    {
        StopGame();
        var rules = ConfigMgr.GetTextCfg<ConfigMapList>()[mapId].GameRule;
        StartGameCommon(mapId);
        mViewGame.Dbg_StartGame(mapId, rules != null && rules.Length > 0 ? rules[0] : "Classic_1", actorId);
    }

    /// <summary>
    /// A GM test of a networked battle; an empty host and port 0 mean the battle server at the
    /// game server's address (the server list's entry), on UDP.
    /// </summary>
    public void StartNetGame(string mapId, string gm, string host, int port)
    {
        StopGame();
        if (string.IsNullOrEmpty(host))
            host = NetLayer.ServerHost;
        if (port == 0)
            port = NetLayer.ServerPort;
        ResourceManager.LoadMap(mapId, () =>
        {
            StartGameCommon(mapId);
            mViewGame.Dbg_StartNetGame(mapId, gm, host, port, 0);
        });
    }

    /// <summary>
    /// Replays a recorded battle; its map is the one the record's first command starts.
    /// </summary>
    public void PlayRecord(byte ctrlId, FileStream recStream)
    {
        var playback = new PlaybackStream(recStream);
        playback.ReadCmd();
        string mapId = new BinaryReader(new MemoryStream((playback.CurCmd as CtrlCmdSys).bytes)).ReadString();
        recStream.Position = 0;
        StopGame();
        ResourceManager.LoadMap(mapId, () =>
        {
            StartGameCommon(mapId);
            mViewGame.Dbg_PlayRecord(mapId, ctrlId, recStream);
        });
    }

    public void ReturnToHall()
    {
        if (mViewGame != null)
            Singleton<GuideManager>.Instance.DestoryGuidingWhenLeaveBattle(mViewGame.MapId);
        StopGame();
        UIManager.DestroyAllPanel();
        UIManager.PopRootPanel<PanelHall>();
        UIManager.ShowPanel<PanelMain>();
    }

    public void ReturnToLogin(PanelHall.LoginType loginType)
    {
        StopGame();
        ConnectToServer.LoginVerifySuccess = false;
        if (loginType != PanelHall.LoginType.Reconnect)
            NetLayer.Close();
        UIManager.DestroyAllPanel();
        ShowHall(loginType);
    }

    /// <summary>
    /// The update log (title, content) from the update server; nothing is called back when this
    /// build has no update server.
    /// </summary>
    public void BeginDownloadUpdateLog(Action<string, string> callBack)
    {
        object url;
        if (!Global.Dic.TryGetValue("UpdateUrl", out url))
            return;
        StartCoroutine(DownloadUpdateLog(url + "updatelog.txt", callBack));
    }

    private System.Collections.IEnumerator DownloadUpdateLog(string url, Action<string, string> callBack)
    {
        var www = new WWW(url);
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
            yield break;
        string text = www.text;
        int lineEnd = text.IndexOf('\n');
        callBack(lineEnd < 0 ? text : text.Substring(0, lineEnd).Trim(), lineEnd < 0 ? "" : text.Substring(lineEnd + 1));
    }

    /// <summary>
    /// Pops the notice panel when the update log has a title not shown before.
    /// </summary>
    public void CheckPopupLogPanel()
    {
        BeginDownloadUpdateLog((title, content) =>
        {
            if (PlayerPrefs.GetString("UpdateLogTitle", "") == title)
                return;
            PlayerPrefs.SetString("UpdateLogTitle", title);
            UIManager.PopPanel<PanelNotice>();
        });
    }

    public string GetDebugInfo(bool detail = false)
    {
        string info = string.Format("ping:{0}ms hitch:{1}", NetLayer.TCPping, mPauseCount);
        if (detail)
            info += string.Format(" fps:{0} battle:{1}", LastFps, InBattle());
        return info;
    }

    public void SetUDBStatus(string status)
    {
        mUdbStatus = status;
    }

    /// <summary>
    /// A coded log line for the operations log (TLog).
    /// </summary>
    public static void SendLogServer(int code, string format, params object[] args)
    {
        string msg = args.Length > 0 ? string.Format(format, args) : format;
        Logger.Warning("[" + code + "] " + msg);
        FNSDK.TLog.SendLog(code, msg);
    }
}
