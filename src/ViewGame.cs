/*
 * Bridges a frame-stepped logic game to its Unity presentation. A Dbg_ start method first tears
 * down any previous game, then builds the logic game, cameras and layer roots, and chooses a
 * driver: a local single-player game, networked commands, or playback of a recorded command
 * stream. Each Update advances the logic by whole frames, either by elapsed time, up to the
 * network's received frame, or in step with recorded commands. It then updates every view object
 * and both cameras. The logic reports back through GameEventCallBack, which creates and removes
 * view objects and routes QTE, notify and battle tip events. Spectating walks the survivor list
 * sorted by ctrl id, and RequestSettle sends end-of-match statistics to the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Logic;
using UnityEngine;

/// <summary>
/// 处理Logic和表现的对接
/// </summary>
class ViewGame : IDisposable
{
    /// <summary>
    /// Frame at which playback stops. While replaying, Update sets Time.timeScale to 0 once the
    /// logic frame count equals this value, then resets it to -1, which means no target is set.
    /// </summary>
    public int FastPlayTargetFrame = -1;

    /// <summary>
    /// Scratch bounds reused by UpdateCameraOverride. Each actor's renderer bounds are copied here
    /// and then given fixed extents.
    /// </summary>
    private Bounds mBodyBounds = new Bounds();
    /// <summary>
    /// Reads 0 when no logic game exists, for example before the first start or after Dispose.
    /// </summary>
    public int FrameCount
    {
        get
        {
            if (mLogicGame != null)
                return mLogicGame.FrameCount;
            else
                return 0;
        }
    }

    /// <summary>
    /// Null when no logic game exists.
    /// </summary>
    public ConfigMap CurMap
    {
        get
        {
            if (mLogicGame != null)
                return mLogicGame.CurMap;
            else
                return null;
        }
    }

    /// <summary>
    /// 逻辑战斗
    /// </summary>
    private ILogicGame mLogicGame;

    public ILogicGame Game
    {
        get { return mLogicGame; }
    }

    /// <summary>
    /// Created only by Dbg_StartNetGame. Dbg_ReconnectUDP, Dbg_CallGM and CheckUdpStatus use it
    /// without a null check, so a network game must have been started before any of them is called.
    /// </summary>
    private LogicNet mNet;

    internal ViewActor MyViewActor
    {
        get { return mMyViewActor; }
    }

    public LogicNet Net
    {
        get { return mNet; }
    }

    private PlayerOperation mPlayerOp;
    public PlayerOperation PlayerOp
    {
        get { return mPlayerOp; }
    }

    private SceneCamera mSceneCamera;
    public SceneCamera SceneCamera
    {
        get { return mSceneCamera; }
    }

    private FPCamera mFPCamera;
    public FPCamera FPCamera
    {
        get { return mFPCamera; }
    }

    /// <summary>
    /// Holds the logic's command record for a live game. Dbg_CommonInit creates it only when no
    /// playback stream is set, and Dbg_SaveRecord writes its bytes out to a file.
    /// </summary>
    private MemoryStream mRecorder;

    private PlaybackStream mPlay;
    /// <summary>
    /// True while a recorded stream is being played back, that is, while mPlay is set. Update
    /// clears mPlay when the stream ends, so this turns false at that point.
    /// </summary>
    public bool IsRecord
    {
        get { return mPlay != null; }
    }

    /// <summary>
    /// 当前显示对象列表，创建和移除都要从这里来
    /// </summary>
    private List<ViewObject> mObjList;

    /// <summary>
    /// 当前的幸存者列表
    /// </summary>
    private List<ViewSurvivor> mViewSurvivorList;

    /// <summary>
    /// 当前的杀手列表
    /// </summary>
    private List<ViewKiller> mViewKillerList;

    /// <summary>
    /// 逻辑时间
    /// </summary>
    private float mStartTime;

    /// <summary>
    /// 逻辑赛跑的开始时间
    /// </summary>
    private float mStartLogicTime;

    /// <summary>
    /// timeSinceLevelLoad of the last network logic step or fake tween. Update compares the current
    /// time against it to detect a gap longer than 0.1 s.
    /// </summary>
    private float mLastLogicFrameUpdateTime;

    /// <summary>
    /// Measured in scaled Unity time since the game started, so it does not advance while Pause
    /// holds timeScale at 0.
    /// </summary>
    public float GameNormalRunTime
    {
        get { return UnityEngine.Time.time - mStartTime; }
    }

    /// <summary>
    /// Scene objects whose IsRender flag follows their horizontal distance to the camera. The list
    /// is filled from the scene at init and grows through AddDistanceVisibleObj.
    /// </summary>
    private List<DistanceVisible> mDistanceVisibleList;
    /// <summary>
    /// Visibility radius for each group, indexed by each item's Group value and read from the fight
    /// config.
    /// </summary>
    public double[] mDistanceVisibleGroup;

    /// <summary>
    /// Scaled time of the last visibility pass. LogicFrameUpdate reruns the pass at most once per
    /// second.
    /// </summary>
    private float mDistanceVisibleStartTime;

    /// <summary>
    /// 玩法类型，单人还是联网
    /// </summary>
    protected RunType mType;
    public RunType GameType
    {
        get { return mType; }
    }

    /// <summary>
    /// 控制Id
    /// </summary>
    private byte mMyCtrlId;

    // 当前模拟的玩家
    private ViewActor mMyViewActor;

    /// <summary>
    /// 输入
    /// </summary>
    private ViewInput mInput;
    public ViewInput Input { get { return mInput; } }

    /// <summary>
    /// 当前的地图名
    /// </summary>
    private string mMapId;

    public string MapId { get { return mMapId; } }
    /// <summary>
    /// Set once the settle request has been sent in a network game. It prevents a second
    /// RequestSettle and makes CheckUdpStatus return without doing anything.
    /// </summary>
    public bool HasCommitGameResult;

    #region 层

    /// <summary>
    /// Scene roots that parent view objects by kind, created as new GameObjects in Dbg_CommonInit.
    /// Dispose destroys only the actor and scene item roots.
    /// </summary>
    public Transform LayerActors;
    public Transform LayerSceneItems;
    public Transform LayerBullets;
    public Transform LayerEffects;
    public Transform LayerDropItems;

    #endregion 层

    /// <summary>
    /// Number of UDP reconnects since the last reset. When it reaches 2, CheckUdpStatus asks the
    /// server to check the fight instead of reconnecting again, and sets it back to 0.
    /// </summary>
    private int mReconnectRetryCnt;

    /// <summary>
    /// realtimeSinceStartup of the last reconnect attempt. Once 60 s pass without another attempt,
    /// CheckUdpStatus clears the retry count.
    /// </summary>
    private float mReconnectRetryStartTime;

    #region Dbg

    /// <summary>
    /// Setup shared by every Dbg_ start path. It replaces the object lists, logic game, cameras and
    /// layer roots, so StopGame has to run before it. When no playback stream is set, it records
    /// commands into mRecorder and locks the cursor; when one is set it does neither, which is why
    /// Dbg_PlayRecord sets mPlay before calling it.
    /// </summary>
    private void Dbg_CommonInit(string mapId)
    {
        // Pause or a fast-play target may have left timeScale at 0, which would stall a new game's
        // time-driven stepping.
        Time.timeScale = 1;

        mMapId = mapId;
        mObjList = new List<ViewObject>();
        mViewSurvivorList = new List<ViewSurvivor>(6);
        mViewKillerList = new List<ViewKiller>(2);
        mLogicGame = LogicGame.CreateGame();

        // Assigned before any command reaches the logic, so the object creation events raised by
        // InitGame and PlayerJoin arrive at GameEventCallBack.
        mLogicGame.CallBack = GameEventCallBack;
        // Clears the previous match's server settle reply, so listeners do not read stale results.
        SettleData = null;

        Singleton<MatManager>.Instance.Init();
        mInput = new ViewInput(this);

        if (!IsRecord)
        {
            mRecorder = new MemoryStream();
            mLogicGame.SetRecord(mRecorder);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        mSceneCamera = new SceneCamera();
        mSceneCamera.InitCamera();

        mFPCamera = new FPCamera();
        mFPCamera.InitCamera();
        mFPCamera.Enable = false;

        // FindObjectsOfType gathers only the instances present at start. Objects spawned later
        // have to be added through AddDistanceVisibleObj.
        mDistanceVisibleList = new List<DistanceVisible>(UnityEngine.Object.FindObjectsOfType<DistanceVisible>());
        mDistanceVisibleGroup = ConfigMgr.FightMisc["DistanceVisibleGroup"].ValueArray;
        mDistanceVisibleStartTime = UnityEngine.Time.time;
        GraphicSetting.ApplyDistanceVisibleGroup();

        // Each call creates fresh root objects, and Dispose destroys two of them.
        LayerActors = new GameObject("Actors").transform;
        LayerSceneItems = new GameObject("SceneItems").transform;
        LayerBullets = new GameObject("Bullets").transform;
        LayerEffects = new GameObject("Effects").transform;
        LayerDropItems = new GameObject("DropItems").transform;

        Effect.Init();

        // Seconds after an actor's birth during which NotifyBattleTip shows no tips.
        mBattleTipStartTime = ConfigMgr.FightMisc["BattleTipStartTime"].ValueDouble;
    }

    /// <summary>
    /// 调试战斗,必须传入地图Id
    /// </summary>
    public void Dbg_StartGame(string mapId, string gameRule, int actorId = 1, int[] skillList = null)
    {
        // 前面的战斗可能没有停掉，先停止之前的
        StopGame();

        Dbg_CommonInit(mapId);

        // 初始化
        {
            // The order of the writes below is the InitGame payload layout: map id, rule string,
            // then a uint seed. Reordering them changes what the logic receives in each field.
            CtrlCmdSys cmd = new CtrlCmdSys();
            cmd.cmd = CtrlCmdSys.CMD.InitGame;
            using (MemoryStream ms = new MemoryStream())
            {
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
                bw.Write(mapId);
                bw.Write(gameRule);
                // The seed comes from a System.Random that is itself seeded with the millisecond
                // part of the current clock.
                bw.Write((uint)new System.Random(System.DateTime.Now.Millisecond).Next());
                cmd.bytes = ms.ToArray();
            }
            mLogicGame.DoCmd(cmd);
        }
        // Time base for local stepping. Update runs logic frames while the real time since
        // mStartTime is at least the logic GameTime minus mStartLogicTime.
        mStartTime = UnityEngine.Time.time;
        mStartLogicTime = 0;

        // Must equal the ctrl id passed to Dbg_AddPlayer below, so that CreateObject treats that
        // player as the local one and sets up the cameras for it.
        mMyCtrlId = 1;
        mLogicGame.SetMyCtrlId(mMyCtrlId);

        // 生成玩家
        var cfgActors = ConfigMgr.GetTextCfg<ConfigActor>();
        var cfgActor = cfgActors[actorId];
        // The player id is passed as a long so that this is the one-player call, not the guide's AIs.
        Dbg_AddPlayer("我的角色", 1, (long)mMyCtrlId, actorId, skillList ?? cfgActor.Skill);
        // Set after the player join command has been issued.
        mType = RunType.Alone;

        // A PlayerOperationAlone makes Update use time-driven stepping with no network.
        mPlayerOp = new PlayerOperationAlone(mLogicGame, 1);
    }

    /// <summary>
    /// Starts a networked game. With token 0 it first connects without a token, sends a GM command
    /// for a fight, and parses the reply. With a nonzero token it takes the ctrl id from bits 32 to
    /// 39 of the token. It then connects with the token. On any failure it returns early, leaving
    /// mType and mPlayerOp unset, so Update only refreshes view objects.
    /// </summary>
    public void Dbg_StartNetGame(string mapId, string gm, string host, int port, long token)
    {
        // 前面的战斗可能没有停掉，先停止之前的
        StopGame();
        Dbg_CommonInit(mapId);

        bool ret = false;
        mNet = new LogicNet();
        if (token == 0)
        {
            ret = mNet.Connect(host, port, 0);
            if (!ret)
                return;

            // The reply is expected in the form fight:token,ctrlId.
            var str = Dbg_CallGM(gm + "," + mapId);
            if (str == null)
                return;
            Logic.LogicUtil.Assert(str.StartsWith("fight:"));
            var pos = str.IndexOf(',');
            // The value 6 skips the six-character fight: prefix. Example: for fight:123,4, pos is
            // 9, so token is parsed from the 3 characters 123 and the ctrl id from 4.
            token = long.Parse(str.Substring(6, pos - 6));
            mMyCtrlId = (byte)long.Parse(str.Substring(pos + 1));
        }
        else
        {
            // Example: for a token of (5 << 32) | 77, shifting right by 32 gives 5, and masking
            // with 0xff keeps 5 as the ctrl id.
            mMyCtrlId = (byte)((token >> 32) & 0xff);
        }
        // 连接游戏服务器
        mLogicGame.SetMyCtrlId(mMyCtrlId);
        ret = mNet.Connect(host, port, token);
        if (!ret)
            return;

        // The game type and the network player operation are set only after the token connect
        // succeeds.
        mType = RunType.Net;

        mPlayerOp = new PlayerOperationNet(mNet);
    }

    /// <summary>
    /// play record
    /// </summary>
    /// <param name="mapId"></param>
    /// <param name="ctrlId"></param>
    /// <param name="recStream"></param>
    public void Dbg_PlayRecord(string mapId, byte ctrlId, FileStream recStream)
    {
        // 前面的战斗可能没有停掉，先停止之前的
        StopGame();
        // No player operation is created on this path, so Update takes the playback branch.
        mStartTime = UnityEngine.Time.time;
        mStartLogicTime = 0;

        mMyCtrlId = ctrlId;
        // Must be set before Dbg_CommonInit so that init skips creating a recorder and locking the
        // cursor. StopGame above has already closed any earlier stream and cleared mPlay.
        mPlay = new PlaybackStream(recStream);

        Dbg_CommonInit(mapId);

        mLogicGame.SetMyCtrlId(mMyCtrlId);
    }

    /// <summary>
    /// Writes everything recorded so far to url, replacing any existing file there. It returns at
    /// once when there is no recorder, and closes the playback stream if one is open.
    /// </summary>
    public void Dbg_SaveRecord(string url)
    {
        if (mRecorder == null)
            return;

        if (mPlay != null)
            mPlay.Close();

        byte[] bBuffer = mRecorder.ToArray();

        // The delete is needed because File.OpenWrite does not truncate: a longer old file would
        // keep its trailing bytes after the new data.
        if (File.Exists(url))
            File.Delete(url);

        FileStream fs = File.OpenWrite(url);
        fs.Write(bBuffer, 0, bBuffer.Length);
        fs.Close();
    }
    #endregion Dbg

    #region Test

    /// <summary>
    /// Reconnects to the same host and port using the static LogicNet token and a true flag. On
    /// success it installs a new PlayerOperationNet over the same mNet. CheckUdpStatus calls this
    /// when UDP goes quiet.
    /// </summary>
    public void Dbg_ReconnectUDP()
    {
        bool ret = mNet.Connect(mNet.Host, mNet.Port, LogicNet.Token, true);
        if (!ret)
            return;

        mType = RunType.Net;

        mPlayerOp = new PlayerOperationNet(mNet);
    }

    #endregion Test

    #region 追加删除层

    /// <summary>
    /// 创建玩家命令
    /// </summary>
    /// <param name="name"></param>
    /// <param name="ctrlId"></param>
    /// <param name="playerId"></param>
    /// <param name="actorId"></param>
    /// <param name="additionSkillIdList"></param>
    public void Dbg_AddPlayer(string name, int ctrlId, long playerId, int actorId, int[] additionSkillIdList = null)
    {
        // The writes below form the PlayerJoin payload: ctrl id as one byte, player id as a long,
        // name, actor id, four int fields, then a one-byte skill count followed by that many int
        // skill ids.
        CtrlCmdSys cmd = new CtrlCmdSys();
        cmd.cmd = CtrlCmdSys.CMD.PlayerJoin;
        using (MemoryStream ms = new MemoryStream())
        {
            System.IO.BinaryWriter bw = new System.IO.BinaryWriter(ms);
            bw.Write((byte)ctrlId);
            bw.Write(playerId);
            bw.Write(name);
            bw.Write(actorId);
            // Four fixed int fields whose meaning is defined by the logic side. Adding or removing
            // one shifts every later field in the payload.
            bw.Write(1);
            bw.Write(1);
            bw.Write(1);
            bw.Write(0);
            {
                // A null skill list is sent as a count of 0 with no ids after it.
                if (additionSkillIdList == null)
                    bw.Write((byte)0);
                else
                {
                    bw.Write((byte)additionSkillIdList.Length);
                    for (int i = 0; i < additionSkillIdList.Length; i++)
                    {
                        bw.Write(additionSkillIdList[i]);
                    }
                }
            }
            cmd.bytes = ms.ToArray();
        }
        mLogicGame.DoCmd(cmd);
    }

    /// <summary>
    /// A guide's AI players: count bots of the camp, named after the chapter, with ctrl ids from
    /// index on and their actors taken in turn from actorIds.
    /// </summary>
    public void Dbg_AddPlayer(string chapter, int camp, int index, int count, int[] actorIds)
    {
        // Example: with index 2, count 3 and actorIds {7, 8}, the bots get ctrl ids 2, 3 and 4,
        // actors 7, 8 and 7, and names chapter_camp_2 through chapter_camp_4. If one of these ctrl
        // ids equals mMyCtrlId, CreateObject treats that bot as the local actor.
        for (int i = 0; i < count; i++)
        {
            int ctrlId = index + i;
            int actorId = actorIds[i % actorIds.Length];
            // A negative player id makes the player a bot (its camp's behaviour tree).
            Dbg_AddPlayer(chapter + "_" + camp + "_" + ctrlId, ctrlId, (long)-ctrlId, actorId, ConfigMgr.GetTextCfg<ConfigActor>()[actorId].Skill);
        }
    }

    /// <summary>
    /// Has no effect when there is no player operation, for example during playback or after
    /// Dispose.
    /// </summary>
    public void Dbg_SkillButton(int skillId, bool down)
    {
        if (mPlayerOp != null)
            mPlayerOp.SkillButton(skillId, down);
    }

    /// <summary>
    /// 切换人称视角
    /// </summary>
    /// <param name="pv"></param>
    public void ChangePersionView(PersionView pv, float tween = 0, Action callback = null)
    {
        // Survivors never switch to first person, and the call returns before any camera is
        // touched. This method requires mMyViewActor to be set.
        if (mMyViewActor.IsSurvivor && pv == PersionView.FP)
            return;

        mFPCamera.SetTarget(mMyViewActor);
        mSceneCamera.SetTarget(mMyViewActor);

        mFPCamera.ChangePersionView(pv, tween);
        mSceneCamera.ChangePersionView(pv, tween);

        // With a tween, the skin switch and the callback wait for the timer to fire. Without a
        // tween, the skin switches at once and the callback is never invoked.
        if (tween > 0)
        {
            TimerManager.SetTimeOut(tween, () =>
            {
                mMyViewActor.ChangeSkinPersionView(pv);
                if (callback != null)
                {
                    callback();
                }
            });
        }
        else
            mMyViewActor.ChangeSkinPersionView(pv);
    }

    #endregion 追加删除层

    /// <summary>
    /// Timer id for the pending automatic move to the next survivor, or -1 when none is pending.
    /// </summary>
    private int mWatchNextTimerEvent = -1;

    /// <summary>
    /// Timer id for the pending end of watching, or -1 when none is pending.
    /// </summary>
    private int mStopWatchTimerEvent = -1;

    private WatchType mWatchType;

    /// <summary>
    /// Slot in the survivor list that is currently being watched.
    /// </summary>
    public int mWatchIndex;

    public bool IsWatch
    {
        get { return mWatchType != WatchType.None; }
    }

    public WatchType WatchType
    {
        get { return mWatchType; }
    }

    /// <summary>
    /// 观战
    /// </summary>
    public void WatchGame(WatchType type = WatchType.Watch)
    {
        // Bans input and records the local actor's slot in the survivor list as mOriginalIndex. It
        // then sets mWatchIndex one slot before that, so WatchNext starts its search at the local
        // actor's own slot. Example: with 4 survivors and the local actor at slot 2, mWatchIndex
        // becomes 1 and the search starts at 2. The modulo requires at least one survivor.
        Input.BanInput = true;
        mWatchType = type;
        List<ViewSurvivor> ls = Driver.singleton.mViewGame.GetSurvivors();
        for (int i = 0; i < ls.Count; i++)
        {
            if (ls[i] == mMyViewActor)
            {
                mOriginalIndex = i;
                break;
            }
        }
        mWatchIndex = (mOriginalIndex - 1 + ls.Count) % ls.Count;
        WatchNext();
    }

    /// <summary>
    /// Cancels any pending automatic advance, then scans forward in a cycle from the slot after
    /// mWatchIndex for a survivor that is neither dead nor escaped. If a full circle finds none,
    /// watching ends through StopWatchGame. Example: with 3 survivors and mWatchIndex 2, the search
    /// starts at 0; if 0 is dead and 1 is alive, slot 1 is watched. An empty list changes nothing.
    /// </summary>
    public void WatchNext()
    {
        if (mWatchNextTimerEvent != -1)
        {
            TimerManager.RemoveTimeOut(mWatchNextTimerEvent);
            mWatchNextTimerEvent = -1;
        }
        List<ViewSurvivor> ls = Driver.singleton.mViewGame.GetSurvivors();
        if (ls.Count > 0)
        {
            int start = (mWatchIndex + 1) % ls.Count;
            int finish = start;
            while (ls[finish].MapObj.Actor.Survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                finish = (finish + 1) % ls.Count;
                if (finish == start)
                {
                    StopWatchGame();
                    return;
                }
            }
            mWatchIndex = finish;
            Driver.singleton.mViewGame.WatchViewActor(ls[mWatchIndex]);
            GameDispatcher.Dispatch("UI_WATCH_GAME");
        }
    }
    /// <summary>
    /// Mirror of WatchNext that scans backward. Adding ls.Count before the modulo keeps the index
    /// non-negative; for example, from slot 0 with 4 survivors the search starts at 3.
    /// </summary>
    public void WatchPrev()
    {
        if (mWatchNextTimerEvent != -1)
        {
            TimerManager.RemoveTimeOut(mWatchNextTimerEvent);
            mWatchNextTimerEvent = -1;
        }
        List<ViewSurvivor> ls = Driver.singleton.mViewGame.GetSurvivors();
        if (ls.Count > 0)
        {
            int start = (mWatchIndex - 1 + ls.Count) % ls.Count;
            int finish = start;
            while (ls[finish].MapObj.Actor.Survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                finish = (finish - 1 + ls.Count) % ls.Count;
                if (finish == start)
                {
                    StopWatchGame();
                    return;
                }
            }
            mWatchIndex = finish;
            Driver.singleton.mViewGame.WatchViewActor(ls[mWatchIndex]);
            GameDispatcher.Dispatch("UI_WATCH_GAME");
        }
    }

    /// <summary>
    /// Clears the watch state and both timers, then hands control back to the survivor at
    /// mOriginalIndex, or to the current MyViewActor if no slot was recorded, and tells the logic
    /// that ctrl id. mOriginalIndex is read before it is reset. With backToFight the camera
    /// retargets and play resumes; otherwise the balance panel matching the game mode is shown.
    /// </summary>
    public void StopWatchGame(bool backToFight = false)
    {
        mWatchIndex = 0;
        mWatchType = WatchType.None;
        if (mStopWatchTimerEvent != -1)
        {
            TimerManager.RemoveTimeOut(mStopWatchTimerEvent);
            mStopWatchTimerEvent = -1;
        }
        if (mWatchNextTimerEvent != -1)
        {
            TimerManager.RemoveTimeOut(mWatchNextTimerEvent);
            mWatchNextTimerEvent = -1;
        }
        ViewActor viewActor = mOriginalIndex != -1 ? Driver.singleton.mViewGame.GetSurvivors()[mOriginalIndex] : MyViewActor;

        mOriginalIndex = -1;
        mMyViewActor = viewActor;
        Logic.IActor actor = viewActor.Actor;
        mMyCtrlId = (byte)actor.Player.CtrlId;
        mLogicGame.SetMyCtrlId(mMyCtrlId);

        if (backToFight)
        {
            WatchViewActor(viewActor);
            mInput.BanInput = false;
            GameDispatcher.Dispatch("UI_WATCH_GAME_END");
            return;
        }

        if (Driver.singleton.mViewGame.Game.CurGameMode is GameHide)
        {
            UIManager.PopPanel<PanelBalanceHide>(new object[] { viewActor }, true);
        }
        else
        {
            UIManager.PopPanel<PanelBalance>(new object[] { viewActor }, true);
        }
    }

    /// <summary>
    /// Makes viewActor the local view actor and passes its ctrl id to the logic. It then snaps the
    /// camera behind the actor along its sight direction, reruns visibility at once instead of
    /// waiting for the once-per-second pass, and announces the change.
    /// </summary>
    public void WatchViewActor(ViewActor viewActor)
    {
        mMyViewActor = viewActor;
        Logic.IActor actor = viewActor.Actor;
        mMyCtrlId = (byte)actor.Player.CtrlId;
        mLogicGame.SetMyCtrlId(mMyCtrlId);
        mSceneCamera.SetTarget(viewActor);
        mSceneCamera.InitPosAndRot(false);
        Vector3 rot = Quaternion.LookRotation(viewActor.Actor.SightDir.ToVector3()).eulerAngles;
        mSceneCamera.LookTowardLerp(rot, -1);
        UpdateDistanceVisible();

        GameDispatcher.Dispatch("control_actor_change", mMyViewActor);
    }

    #region Update

    /// <summary>
    /// Sends the UTF-8 bytes of cmd as a GM packet, then polls RecvCmd on the calling thread,
    /// sleeping 1 ms between tries, until a GM reply arrives or one second passes. It returns null
    /// if sending fails or the wait times out.
    /// </summary>
    public string Dbg_CallGM(string cmd)
    {
        var bw = mNet.BeginPack(LogicNet.Proto.GMCmd);
        bw.Write(System.Text.Encoding.UTF8.GetBytes(cmd));
        if (!mNet.EndPack())
            return null;

        CtrlCmdGM ret = null;
        DateTime timeout = DateTime.Now.AddSeconds(1);
        while ((ret = mNet.RecvCmd() as CtrlCmdGM) == null)
        {
            if (DateTime.Now > timeout)
            {
                Logger.Error("call gm timeout!");
                return null;
            }
            System.Threading.Thread.Sleep(1);
        }
        return ret.msg;
    }

    /// <summary>
    /// Every Dbg_ start calls this first. Dispose's null checks let it run when no game exists yet.
    /// </summary>
    public void StopGame()
    {
        Dispose();
    }

    /// <summary>
    /// Runs once after each logic step. Each view object syncs first, then input reads the local
    /// actor. The visibility pass reruns once at least one second of scaled time has passed.
    /// </summary>
    public void LogicFrameUpdate()
    {
        for(int i = 0; i < mObjList.Count; ++i)
        {
            mObjList[i].LogicFrameUpdate();
        }

        if (MyViewActor != null)
            mInput.LogicFrameUpdate(MyViewActor.Actor);

        // 定时更新视线变化
        if (UnityEngine.Time.time - mDistanceVisibleStartTime >= 1)
        {
            mDistanceVisibleStartTime = UnityEngine.Time.time;
            UpdateDistanceVisible();
        }
    }

    public void AddDistanceVisibleObj(DistanceVisible obj)
    {
        mDistanceVisibleList.Add(obj);
    }

    /// <summary>
    /// Shows an item only when its horizontal XZ distance from the camera is below its group's
    /// radius. Squared values are compared to avoid a square root. Example: radius 30 with offsets
    /// 18 and 24 gives 324 + 576 = 900, which is not below 900, so the item is hidden. Nothing runs
    /// until the camera has a slot transform.
    /// </summary>
    private void UpdateDistanceVisible()
    {
        if (SceneCamera.TranSlot == null)
            return;
        Vector3 pos = SceneCamera.Position;
        int _c = mDistanceVisibleList.Count;
        for (int i = 0; i < _c; ++i)
        {
            var item = mDistanceVisibleList[i];
            float offX = (item.CachePos.x - pos.x);
            float offZ = (item.CachePos.z - pos.z);
            var vr = (float)mDistanceVisibleGroup[item.Group];
            item.IsRender = (offX * offX + offZ * offZ) < vr * vr;
        }
    }

    /// <summary>
    /// Has no effect in network games. Otherwise it freezes Unity time and stops the logic.
    /// </summary>
    public void Pause()
    {
        if (mPlayerOp is PlayerOperationNet)
            return;

        UnityEngine.Time.timeScale = 0f;
        if (mLogicGame != null)
            mLogicGame.StopGame();
    }

    /// <summary>
    /// Unlike Pause, this runs in every mode.
    /// </summary>
    public void Resume()
    {
        UnityEngine.Time.timeScale = 1f;
        if (mLogicGame != null)
            mLogicGame.ResumeGame();
    }

    /// <summary>
    /// Sum of the per-second FPS samples; mTotalSecond counts the samples and mFrameTick
    /// accumulates time since the last one.
    /// </summary>
    private double mTotalFrame = 0;
    private int mTotalSecond = 0;
    private float mFrameTick = 0;

    /// <summary>
    /// The same scheme for ping, with one sample taken every 10 seconds.
    /// </summary>
    private double mTotalPing = 0;
    private int mTotalTenSecend = 0;
    private float mPingTick = 0;

    /// <summary>
    /// Gets the last battle avg fps.
    /// </summary>
    /// <value>The last battle avg fps.</value>
    public int LastBattleAvgFps
    {
        // Integer mean of the FPS samples, or 0 before the first sample is taken.
        get
        {
            if (mTotalSecond == 0)
                return 0;
            return (int)(mTotalFrame / mTotalSecond);
        }
    }

    /// <summary>
    /// LastBattleAvgPingMS
    /// </summary>
    /// <value>The last battle avg ping.</value>
    public int LastBattleAvgPing
    {
        get
        {
            if (mTotalTenSecend == 0)
                return 0;
            return (int)(mTotalPing / mTotalTenSecend);
        }
    }

    private void UpdateAvgFpsAndPing()
    {
        // No sampling happens until the logic has run 100 frames.
        if (mLogicGame == null || mLogicGame.FrameCount < 100)
            return;
        float f = UnityEngine.Time.deltaTime;
        mFrameTick += f;
        // The tick resets to 0 instead of subtracting 1, so the fraction of a second left over at
        // each sample is dropped.
        if (mFrameTick >= 1.0f)
        {
            mFrameTick = 0;
            mTotalSecond++;
            mTotalFrame += Driver.LastFps;
            if (PlayerOp is PlayerOperationNet)
            {
                // In network games the average is sent at seconds 20 and 40, then every 60 s.
                // Example: 40 is below 60 and divisible by 20, so it is sent. At 60 the first test
                // fails but 60 % 60 is 0, so it is sent. At 80 neither test passes.
                if (mTotalSecond < 60 && mTotalSecond % 20 == 0)
                {
                    NetLayer.Send(new tos_fight_frame_rate() { frame_rate = LastBattleAvgFps });
                }
                else if (mTotalSecond % 60 == 0)
                {
                    NetLayer.Send(new tos_fight_frame_rate() { frame_rate = LastBattleAvgFps });
                }
            }
        }

        mPingTick += f;
        if (mPingTick >= 10.0f)
        {
            mPingTick = 0;
            mTotalTenSecend++;
            mTotalPing += NetLayer.TCPping;
        }
    }

    // 同步动画镜头是否可以覆盖
    private void UpdateCameraOverride()
    {
        // Only applies in third person. For each actor, a box is built around the renderer bounds'
        // centre with fixed half-extents, giving a full size of about 1.18 by 2.43 by 1.0.
        // CameraOverride is set when the scene camera lies inside that box.
        bool cur_camera_can_override = mMyViewActor != null && mMyViewActor.CurPv == PersionView.TP;
        for (int i = 0; i< mObjList.Count; i ++)
        {
            var viewActor = mObjList[i] as ViewActor;
            if (viewActor != null && viewActor.Renderer != null)
            {
                mBodyBounds = viewActor.Renderer.bounds;
                mBodyBounds.extents = new Vector3(0.5875f, 1.215f, 0.5f);
                viewActor.CameraOverride = cur_camera_can_override && mBodyBounds.Contains(mSceneCamera.Position);
            }
        }
    }

    /// <summary>
    /// Steps the logic, then refreshes the view. A local game may run several frames in one call to
    /// catch up after a hitch. A network game drains received commands. Playback interleaves logic
    /// steps with recorded commands. Cameras, camera override, statistics and watch handling run
    /// after the objects update.
    /// </summary>
    public virtual void Update()
    {
        if (mLogicGame == null)
            return;

        if (mPlayerOp != null)
        {
            mInput.Update();
            if (mPlayerOp is PlayerOperationAlone)
            {
                // mStartLogicTime is 0 on every start path. Example: at 1.25 s elapsed with
                // GameTime at 1.2, one more frame runs, and the loop stops once GameTime passes
                // the elapsed time.
                while (mLogicGame.IsRunning && UnityEngine.Time.time - mStartTime >= mLogicGame.GameTime - mStartLogicTime)
                {
                    mLogicGame.Update();
                    LogicFrameUpdate();
                }
            }
            else if (mPlayerOp is PlayerOperationNet)
            {
                while (true)
                {
                    // Each pass reads one command, catches the logic up to the received frame, and
                    // only then applies that command. The loop ends when RecvCmd returns null.
                    CtrlCmd cmd = mNet.RecvCmd();
                    mNet.TrySendReqCmd();

                    while (mLogicGame.IsRunning && mLogicGame.FrameCount < mNet.RecvFrame)
                    {
                        mLogicGame.Update();
                        LogicFrameUpdate();

                        mLastLogicFrameUpdateTime = UnityEngine.Time.timeSinceLevelLoad;
                    }

                    // If no logic step has run for more than 0.1 s, the local actor fakes its
                    // movement tween so that moving does not look frozen while server frames are
                    // late. This only happens when moving is allowed and the body exists.
                    if (UnityEngine.Time.timeSinceLevelLoad - mLastLogicFrameUpdateTime > 0.1f)
                    {
                        // 刷新下战斗逻辑
                        mLastLogicFrameUpdateTime = UnityEngine.Time.timeSinceLevelLoad;
                        if (MyViewActor != null && PlayerOp != null && !mInput.BanMove && MyViewActor.DisplayGoAhead && MyViewActor.Body != null)
                        {
                            MyViewActor.FakeStartTweenPosition();
                        }
                    }

                    if (cmd == null)
                    {
                        break;
                    }

                    mLogicGame.DoCmd(cmd);
                    // While camera rotation input is banned, the camera follows the facing carried
                    // in the local player's own commands.
                    if (mInput.BanRotateCamera)
                    {
                        if (cmd is CtrlCmdPlayer)
                        {
                            if (cmd.PlayerCtrlId == mMyCtrlId)
                            {
                                CtrlCmdPlayer cmdPlayer = cmd as CtrlCmdPlayer;
                                if (mMyViewActor.IsKiller)
                                {
                                    Vector3 rot = Quaternion.LookRotation(new Vector3((float)cmdPlayer.rotateX, (float)cmdPlayer.rotateY, (float)cmdPlayer.rotateZ)).eulerAngles;
                                    mSceneCamera.LookTowardLerp(rot, -1);
                                }
                                else
                                {
                                    Vector3 rot = Quaternion.LookRotation(new Vector3((float)cmdPlayer.rotateX, (float)cmdPlayer.rotateY, (float)cmdPlayer.rotateZ)).eulerAngles;
                                    mSceneCamera.LookTowardLerp(rot, -1);
                                }
                            }
                        }
                    }

                }
                // Runs once per Update, after the command queue has been drained.
                CheckUdpStatus();
            }
        }
        else if (mPlay != null)
        {
            while (UnityEngine.Time.time - mStartTime >= mLogicGame.GameTime - mStartLogicTime)
            {
                // A paused playback stops stepping and leaves the stream where it is.
                if (Time.timeScale == 0)
                {
                    break;
                }
                if (FastPlayTargetFrame > -1 && mLogicGame.FrameCount == FastPlayTargetFrame)
                {
                    Time.timeScale = 0;
                    FastPlayTargetFrame = -1;
                    break;
                }

                // 确保逻辑帧比回放的快，不然出现逻辑卡顿
                if (mLogicGame.FrameCount < mPlay.CurFrame)
                {
                    // The logic has ended while the stream still holds commands, so playback stops
                    // here.
                    if (!mLogicGame.IsRunning)
                    {
                        mPlay.Close();
                        mPlay = null;
                        Logger.Log("record play over but still has cmds.");
                        break;
                    }
                    // 逻辑帧小于回放录像的时间，继续运行
                    mLogicGame.Update();
                    LogicFrameUpdate();
                }
                else // 执行回放的命令
                {
                    // The local player's recorded facing is eased onto the camera over 0.2,
                    // instead of snapping as in the network branch.
                    if (mPlay.CurCmd != null)
                    {
                        mLogicGame.DoCmd(mPlay.CurCmd);
                        var cmd = mPlay.CurCmd as CtrlCmdPlayer;
                        if (cmd != null && cmd.PlayerCtrlId == mMyCtrlId)
                        {
                            var rot = Quaternion.LookRotation(new Vector3((float)cmd.rotateX, (float)cmd.rotateY, (float)cmd.rotateZ)).eulerAngles;
                            mSceneCamera.LookTowardLerp(rot, 0.2f);
                        }
                    }
                    // ReadCmd returning false means the stream has no more commands. The logic runs
                    // the frame that carries out the last one, then the stream is closed and mPlay
                    // cleared, so later Updates skip playback.
                    if (!mPlay.ReadCmd())
                    {
                        mLogicGame.Update();
                        LogicFrameUpdate();
                        mPlay.Close();
                        mPlay = null;
                        Logger.Log("record play over.");
                        break;
                    }
                }
            }
        }//end of 回放录像

        // 刷新对象
        for (int i = 0; i < mObjList.Count; i++)
        {
            // View objects update after all the logic steps for this Update, so they read the
            // newest state.
            mObjList[i].Update();
        }
        mSceneCamera.Update();
        mFPCamera.Update();
        UpdateCameraOverride();

        UpdateAvgFpsAndPing();

        if (IsWatch)
        {
            // Reacts when the watched survivor is dead or escaped. If the survivor is no longer
            // rendered, it jumps to the next one at once. While the game runs, it schedules one
            // move to the next survivor after 2 s. Once the game has ended, it cancels that move
            // and ends watching after 2 s. Each timer callback resets its own id to -1 before
            // acting.
            if (MyViewActor.MapObj.Actor.IsSurvivor && MyViewActor.MapObj.Actor.Survivor.InStatus(SurvivorStatus.Dead | SurvivorStatus.Escaped))
            {
                if (!MyViewActor.IsRender)
                {
                    WatchNext();
                }
                else if (Game.IsRunning && mWatchNextTimerEvent == -1)
                {
                    mWatchNextTimerEvent = TimerManager.SetTimeOut(2f, () =>
                    {
                        mWatchNextTimerEvent = -1;
                        WatchNext();
                    });
                }
                else if (!Game.IsRunning && mStopWatchTimerEvent == -1)
                {
                    if (mWatchNextTimerEvent != -1)
                    {
                        TimerManager.RemoveTimeOut(mWatchNextTimerEvent);
                        mWatchNextTimerEvent = -1;
                    }
                    mStopWatchTimerEvent = TimerManager.SetTimeOut(2f, () =>
                    {
                        mStopWatchTimerEvent = -1;
                        StopWatchGame();
                    });
                }
            }

        }
    }

    #endregion Update

    #region Check

    /// <summary>
    /// 检测udp
    /// </summary>
    public void CheckUdpStatus(bool forceCheckFight = false)
    {
        // Does nothing once the settle request has been sent. After two reconnects, or when
        // forced, it asks the server to check the fight instead of reconnecting again. Otherwise,
        // more than 10 s since the last UDP receive starts a reconnect and counts it, and 60 s
        // without a further attempt clears the count.
        if (HasCommitGameResult)
            return;
        if (mReconnectRetryCnt == 2 || forceCheckFight) // 两次重连都失败以后就询问服务器，看看是否回到了order
        {
            // 2次通讯都失败，那么请求服务器尝试
            Logger.Error("重连2次,需要退回主界面选择重进战斗");
            mReconnectRetryCnt = 0;
            // 请求服务器尝试
            NetLayer.Send(new tos_player_check_fight());
            return;
        }

        if ((System.DateTime.Now - mNet.LastSocketRecvTime).TotalSeconds > 10)
        {
            // 超过10s没有收到服务器的udp包，需要重连
            Logger.Warning("距离上一次收udp包相差10s,进入重连逻辑");
            ++mReconnectRetryCnt;
            mReconnectRetryStartTime = Time.realtimeSinceStartup;

            Dbg_ReconnectUDP();
        }
        else if (UnityEngine.Time.realtimeSinceStartup - mReconnectRetryStartTime > 60)
        {
            mReconnectRetryCnt = 0;
        }
    }

    #endregion Check

    #region Callback

    // 战斗提示时间限制，默认为开始战斗后几秒都不发战斗提示
    protected double mBattleTipStartTime;

    // 战斗提示cd集合
    private Dictionary<string, double> mBattleTipCdDic = new Dictionary<string, double>();

    /// <summary>
    /// Single entry point for logic events. Object creation and removal keep mObjList matched to
    /// the logic's objects. The QTE start and cancel events reach only the local actor, and only
    /// when a player operation exists, so they are skipped in playback. The notify events read
    /// their config id from Game.eventNotifyParam rather than from other.
    /// </summary>
    private void GameEventCallBack(ILogicGame map, LogicGame.EventType typ,
        IMapObj obj, UnionParam other)
    {
        switch (typ)
        {
            case LogicGame.EventType.GameInited:
                GameDispatcher.Dispatch("game_inited");
                break;

            case LogicGame.EventType.CreateObject:
                CreateObject(obj);
                break;

            case LogicGame.EventType.RemoveObject:
                // Disposes the view and drops it from mObjList. If it was the local actor,
                // mMyViewActor is cleared so later code stops using the removed view.
                if (ExtendFuncHelper.GetView(obj) != null)
                {
                    var view = ExtendFuncHelper.GetView(obj);
                    view.Dispose();
                    mObjList.Remove(view);
                    if (view == MyViewActor)
                    {
                        mMyViewActor = null;
                    }
                }
                GameDispatcher.Dispatch("actor_count_change");
                break;

            case LogicGame.EventType.QTETrigger:
                if (mMyViewActor != null && mMyViewActor.MapObj == obj && mPlayerOp != null)
                {
                    ExtendFuncHelper.GetView<ViewActor>(obj.Actor).StartQTE(other.mQuickTimeEventStruct);
                    GameDispatcher.Dispatch("ui_hide_skill_detail");
                }
                break;

            case LogicGame.EventType.QTECanceled:
                if (mMyViewActor != null && mMyViewActor.MapObj == obj && mPlayerOp != null)
                    ExtendFuncHelper.GetView<ViewActor>(obj.Actor).CancelQTE();
                break;

            case LogicGame.EventType.QTEResult:
                // Unlike the QTE start and cancel events, the result goes to whichever actor
                // raised it.
                ExtendFuncHelper.GetView<ViewActor>(obj.Actor).OnQTEResult(other.ToBool());
                break;

            case LogicGame.EventType.ActorBeforeSkill:
                ExtendFuncHelper.GetView<ViewActor>(obj.Actor).PlayAnimBeforeSkill((ConfigSkillCastLine)other.ToObj());
                break;

            case LogicGame.EventType.CreditAdd:
                if (mMyViewActor != null && mMyViewActor.Body && mMyViewActor.MapObj == obj)
                {
                    ExtendFuncHelper.GetView<ViewActor>(obj.Actor).AddBehaviorScoreTips(other.mBehaviourScoreStruct);
                }
                break;

            // Both wood events are received but produce no view change.
            case LogicGame.EventType.WoodGroundDown:
            case LogicGame.EventType.WoodBreak:
                break;

            case LogicGame.EventType.EventNotifySurvivor:
                NotifyToSurvivors(obj, this.Game.eventNotifyParam.NotifyCfgId, this.Game.eventNotifyParam.ExcludeList);
                break;

            case LogicGame.EventType.EventNotifyKiller:
                NotifyToKiller(obj, this.Game.eventNotifyParam.NotifyCfgId);
                break;

            case LogicGame.EventType.EventNotifySpecifiedSurvivor:
                NotifyAllSurvivorToSpecifiedActor(obj, this.Game.eventNotifyParam.NotifyCfgId);
                break;

            case LogicGame.EventType.UpdateMatchInfo:
                GameDispatcher.Dispatch("update_match_info");
                break;

            case LogicGame.EventType.TriggerBattleTip:
                NotifyBattleTip(obj, (ConfigBattleTipLine)other.ToObj());
                break;
        }
    }

    /// <summary>
    /// Players get a ViewKiller or ViewSurvivor, except camp 3, which gets no view at all. Other
    /// map objects are built by ViewFactory and load their skin at once. The player whose ctrl id
    /// matches mMyCtrlId becomes the local actor and sets up the cameras, fog and sensitivity;
    /// every other player shows its third-person skin.
    /// </summary>
    private void CreateObject(IMapObj obj)
    {
        if (obj.IsActor && obj.Actor.IsPlayer)
        {
            IActor actor = obj.Actor;
            if (actor.Camp == 3) //3 观察者 不创建
            {
                return;
            }
            ViewActor viewObj;
            if (actor.IsKiller)
            {
                var viewKiller = new ViewKiller(this, obj);
                viewObj = viewKiller;
                mViewKillerList.Add(viewKiller);
            }
            else if (actor.IsSurvivor)
            {
                var viewSurvivor = new ViewSurvivor(this, obj);
                viewObj = viewSurvivor;
                mViewSurvivorList.Add(viewSurvivor);
                // The list is re-sorted by ctrl id on every add, so the watch slots follow ctrl id
                // order. Example: adding ctrl 3 and then ctrl 1 gives the order [1, 3].
                mViewSurvivorList.Sort((ViewSurvivor a, ViewSurvivor b) =>
                {
                    return a.MapObj.Actor.Player.CtrlId - b.MapObj.Actor.Player.CtrlId;
                });
            }
            else
                viewObj = null;

            ExtendFuncHelper.SetView(actor, viewObj);
            mObjList.Add(viewObj);

            if (actor.Player.CtrlId == mMyCtrlId)
            {
                //本地客户端角色
                mMyViewActor = viewObj;
                mMyCtrlId = (byte)actor.Player.CtrlId;
                mLogicGame.SetMyCtrlId(mMyCtrlId);
                {
                    // Killers start in first person and survivors in third. This runs after
                    // mMyViewActor is assigned, because ChangePersionView reads it.
                    ChangePersionView(actor.IsKiller ? PersionView.FP : PersionView.TP);
                    mSceneCamera.InitPosAndRot(true);
                }
                RenderSettings.fog = true;
                RenderSettings.fogMode = FogMode.Exponential;
                // Fog density is the actor's own exponential value plus the map list's additive
                // value.
                RenderSettings.fogDensity = (float)actor.Prop.FogExponential + (float)mLogicGame.CurMapList.FogExponentialAdd;
                if(actor.IsSurvivor)
                {
                    PlayerSetting.Instance.ChangeCameraMovementSurvivor(PlayerSetting.Instance.ReadSetting("SensitivitySurvivor"));
                }
                else
                {
                    PlayerSetting.Instance.ChangeCameraMovementKiller(PlayerSetting.Instance.ReadSetting("SensitivityKiller"));
                }
                GameDispatcher.Dispatch("control_actor_change", mMyViewActor);
            }
            else
            {
                ((ViewActor)viewObj).ChangeSkinPersionView(PersionView.TP);
            }
            GameDispatcher.Dispatch("actor_count_change");
        }
        else
        {
            ViewObject viewObj = ViewFactory.Instance.CreateViewObject(this, obj);
            ExtendFuncHelper.SetView(obj, viewObj);
            mObjList.Add(viewObj);
            viewObj.LoadSkin();
        }
    }

    /// <summary>
    /// Tears down in order: guide state, the pending stop-watch timer, each view object, the
    /// network, both cameras, the recorder and two layer roots. It then clears the lists, stops the
    /// logic and closes playback, and finally disposes the shared material and effect managers.
    /// With mLogicGame null afterwards, Update returns at once.
    /// </summary>
    public void Dispose()
    {
        Singleton<GuideManager>.Instance.DestoryGuidingWhenLeaveBattle(this.mMapId);
        if (mStopWatchTimerEvent != -1)
        {
            TimerManager.RemoveTimeOut(mStopWatchTimerEvent);
            mStopWatchTimerEvent = -1;
        }
        for (int i = 0; mObjList != null && i < mObjList.Count; i++)
        {
            mObjList[i].Dispose();
        }
        if (mNet != null)
            mNet.Close();

        if (mSceneCamera != null)
            mSceneCamera.Dispose();

        if (mFPCamera != null)
            mFPCamera.Dispose();

        if (mRecorder != null)
            mRecorder.Dispose();

        if (LayerActors != null)
            GameObject.Destroy(LayerActors.gameObject);

        if (LayerSceneItems != null)
            GameObject.Destroy(LayerSceneItems.gameObject);

        mObjList = null;
        mViewSurvivorList = null;
        mViewKillerList = null;

        if (mLogicGame != null)
            mLogicGame.StopGame();
        mLogicGame = null;
        mPlayerOp = null;

        if (mPlay != null)
            mPlay.Close();
        mPlay = null;

        Singleton<MatManager>.Instance.Dispose();

        Effect.Dispose();
    }
    #endregion Callback

    public List<ViewSurvivor> GetSurvivors()
    {
        // Returns the live list, sorted by ctrl id, not a copy. It is null after Dispose.
        return mViewSurvivorList;
    }

    /// <summary>
    /// Slot of the local survivor when watching began, or -1 when not watching.
    /// </summary>
    public int mOriginalIndex = -1;

    /// <summary>
    /// Hides viewActor. For the local actor in a network game, the settle request is sent only
    /// once. It then either starts watching or shows the balance panel for the game mode. Listeners
    /// are told of the result in every case.
    /// </summary>
    public void ShowGameResult(ViewActor viewActor, bool enterWatchMode = false)
    {
        if (viewActor != null && viewActor.IsRender)
        {
            viewActor.IsRender = false;
        }
        if (mMyViewActor != null && mMyViewActor == viewActor)
        {
            if (PlayerOp is PlayerOperationNet)
            {
                if (!HasCommitGameResult)
                {
                    RequestSettle();
                    HasCommitGameResult = true;
                }
            }

            if (enterWatchMode)
            {
                WatchGame();
            }
            else
            {
                if (Driver.singleton.mViewGame.Game.CurGameMode is GameHide)
                {
                    UIManager.HidePanel<PanelQTE>();
                    UIManager.PopPanel<PanelBalanceHide>(new object[] { viewActor }, true);
                }
                else
                {
                    UIManager.HidePanel<PanelQTE>();
                    UIManager.PopPanel<PanelBalance>(new object[] { viewActor }, true);
                }
            }
        }

        GameDispatcher.Dispatch("update_game_result");
    }

    public void NotifyBattleTip(IMapObj obj, ConfigBattleTipLine cfg)
    {
        // 过滤不是自己提示
        if (ExtendFuncHelper.GetView(obj) != MyViewActor)
            return;

        // 过滤游戏开始时最开始几秒
        if (Game.GameTime < obj.Actor.BornLogicTime + mBattleTipStartTime)
            return;

        // 过滤观战模式
        if (IsWatch)
            return;

        // 过滤固定gameRule不显示
        bool isIn = true;
        // isIn starts true and is cleared when a listed rule matches, so a tip shows only when the
        // current rule type appears in cfg.GameRule.
        for (int i = 0; i < cfg.GameRule.Length; i++)
        {
            if (cfg.GameRule[i] == Game.CfgGameRule.Type)
            {
                isIn = false;
                break;
            }
        }
        if (isIn)
            return;

        // 过滤等级不显示
        int myLv = PlayerSystem.roleData.level;
        // Lvl[0] and Lvl[1] form an inclusive range of allowed player levels.
        if (myLv < cfg.Lvl[0] || myLv > cfg.Lvl[1])
            return;

        // 过滤cd时间限制
        double cdStartTme;
        // The cooldown is keyed by tip type. Example: with a cooldown of 30 and the last display
        // at 100, the tip is blocked until GameTime reaches 130, where 130 > 130 is false. The
        // timestamp is only stored when the tip is shown.
        if (mBattleTipCdDic.TryGetValue(cfg.Type, out cdStartTme) && cdStartTme + cfg.Cd > Game.GameTime)
            return;
        mBattleTipCdDic[cfg.Type] = Game.GameTime;

        // 通知UI播放
        GameDispatcher.Dispatch("battle_tip_add", cfg);
    }

    /// <summary>
    /// Payload of UI_ITEM_HUB_CREATE. keepPrev is never set in this class, so it stays false.
    /// </summary>
    public struct EventParam
    {
        public ViewObject ViewObj;
        public ConfigEventNotifyLine Cfg;
        public HUD_TYPE hudType;
        public bool keepPrev;
    }

    /// <summary>
    /// 给所有幸存者播放数值动画
    /// </summary>
    public void NotifyToSurvivors(IMapObj obj, int cfgId, List<IActor> excludeList)
    {
        ViewObject viewObj = ExtendFuncHelper.GetView(obj);
        ConfigEventNotifyLine cfg = ConfigMgr.GetTextCfg<ConfigEventNotify>()[cfgId];
        // Shows the HUD only when the local player is a survivor with a body, the source is not
        // that player, and that player is not in the exclude list.
        if (viewObj != mMyViewActor && mMyViewActor is ViewSurvivor && mMyViewActor.Body != null)
        {
            if (!(excludeList != null && excludeList.Contains(mMyViewActor.MapObj.Actor)))
            {
                GameDispatcher.Dispatch("UI_ITEM_HUB_CREATE", new EventParam() { ViewObj = viewObj, Cfg = cfg, hudType = HUD_TYPE.EVENT_NOTIFY });
            }
        }

    }

    /// <summary>
    /// 给所有捕食者播放数值动画
    /// </summary>
    public void NotifyToKiller(IMapObj obj, int cfgId)
    {
        ViewObject viewObj = ExtendFuncHelper.GetView(obj);
        ConfigEventNotifyLine cfg = ConfigMgr.GetTextCfg<ConfigEventNotify>()[cfgId];
        // Same rule as NotifyToSurvivors, but for a local killer and with no exclude list.
        if (viewObj != mMyViewActor && mMyViewActor is ViewKiller && mMyViewActor.Body != null)
        {
            GameDispatcher.Dispatch("UI_ITEM_HUB_CREATE", new EventParam() { ViewObj = viewObj, Cfg = cfg, hudType = HUD_TYPE.EVENT_NOTIFY });
        }

    }

    /// <summary>
    /// Acts only when the specified target is the local actor. In that case one HUD is created over
    /// each other survivor still on the map.
    /// </summary>
    public void NotifyAllSurvivorToSpecifiedActor(IMapObj specifiedTarget, int cfgId)
    {
        ViewObject specifiedView = ExtendFuncHelper.GetView(specifiedTarget);
        ConfigEventNotifyLine cfg = ConfigMgr.GetTextCfg<ConfigEventNotify>()[cfgId];

        for (int i = 0; i < mObjList.Count; i++)
        {
            ViewObject viewObj = mObjList[i];
            if (viewObj != null && !viewObj.MapObj.Removed && viewObj is ViewSurvivor)
            {
                if (viewObj != mMyViewActor && specifiedView == mMyViewActor)
                {
                    GameDispatcher.Dispatch("UI_ITEM_HUB_CREATE", new EventParam() { ViewObj = viewObj, Cfg = cfg, hudType = HUD_TYPE.EVENT_NOTIFY });
                }
            }

        }
    }

    #region 结算

    public void RequestSettle()
    {
        // Result comes from the game mode and is sent as win_lose, 1 for a win and 2 for a loss.
        // DeadNum is the total of every killer's kill count, and EscapedNum counts survivors whose
        // status is exactly Escaped.
        bool result = Game.CurGameMode.CalcActorResult(MyViewActor.Actor);
        int _deadNum = 0, _escapedNum = 0;
        for (int i = 0; i < Game.Survivors.Count; ++i)
        {
            if (Game.Survivors[i].Status == SurvivorStatus.Escaped) _escapedNum++;
        }
        for (int i = 0; i < Game.Killers.Count; ++i)
        {
            _deadNum += Game.Killers[i].KillNum;
        }
        if (MyViewActor.IsKiller)
        {
            var k = (MyViewActor as ViewKiller).Killer;
            // Frame-count fields are divided by 10 before sending. A per-slot entry is sent as 0
            // when fewer events were recorded. Example: repaired frames [300, 540] send 30 and 54
            // for machines 1 and 2, and 0 for machines 3 to 5.
            NetLayer.Send(new tos_fight_settle()
            {
                heroid = MyViewActor.Actor.Player.ActorId,
                win_lose = result ? 1 : 2,
                total_score = k.TotalScore,
                behavior_score = k.TypeScore,
                fight_time = (int)Game.GameTime,
                is_ai = MyViewActor.Actor.Player.IsAI,
                list = new SettleData[]
            {
                new SettleData("KillSurvivor",k.KillNum),
                new SettleData("KnockDownSurvivor",k.KonckDownNum),
                new SettleData("BreakFireworksMachine",k.BreakMachineNum),
                new SettleData("DeadNum",_deadNum),
                new SettleData("EscapedNum",_escapedNum),
                new SettleData("lock_survivor_on_launcher",k.LockOnChair),
                new SettleData("lock_survivor_on_cellar_launcher",k.LockOnCellarChair),
                new SettleData("kill_survivor_after_all_firemachinne_open",k.KillNumAfterAllFireMachinne),
                new SettleData("four_survivor_locked_on_cellar_launcher",this.Game.FourSurvivorLockerOnCellarChair),
                new SettleData("destory_wood",k.DestoryWoodNum),
                new SettleData("catch_survivor_in_closet",k.CatchInClosetNum),
                new SettleData("almost_damage",k.AlmostDamageNum),
                new SettleData("hit_survivor_onrocket",k.HitSurvivorOnRocket),
                new SettleData("fire_bottle_hit_survivor",k.FireBottleHitSurvivorNum),
                new SettleData("axe_light_hit_survivor",k.AxeLightHitSurvivorNum),
                new SettleData("stealth_time",k.StealthFrameCount/10d),
                new SettleData("deadeye_hit_survivor",k.DeadEyeHitSurvivorNum),
                new SettleData("exit_hole_open_num", Game.ExitHoleOpenNum),

                new SettleData("first_find_enemy", Game.FirstFindEnemy/10d),
                new SettleData("first_find_fireworksmachine", Game.FirstFindFireworksMachine/10d),
                new SettleData("repair_fireworkMachine1_frameCount", Game.FireMachineRepairedFrame.Count >= 1 ? Game.FireMachineRepairedFrame[0]/10d : 0d),
                new SettleData("repair_fireworkMachine2_frameCount", Game.FireMachineRepairedFrame.Count >= 2 ? Game.FireMachineRepairedFrame[1]/10d : 0d),
                new SettleData("repair_fireworkMachine3_frameCount", Game.FireMachineRepairedFrame.Count >= 3 ? Game.FireMachineRepairedFrame[2]/10d : 0d),
                new SettleData("repair_fireworkMachine4_frameCount", Game.FireMachineRepairedFrame.Count >= 4 ? Game.FireMachineRepairedFrame[3]/10d : 0d),
                new SettleData("repair_fireworkMachine5_frameCount", Game.FireMachineRepairedFrame.Count >= 5 ? Game.FireMachineRepairedFrame[4]/10d : 0d),
                new SettleData("survivor_dead1_frameCount", Game.SurvivorDeadFrame.Count >= 1 ? Game.SurvivorDeadFrame[0]/10d : 0d),
                new SettleData("survivor_dead2_frameCount", Game.SurvivorDeadFrame.Count >= 2 ? Game.SurvivorDeadFrame[1]/10d : 0d),
                new SettleData("survivor_dead3_frameCount", Game.SurvivorDeadFrame.Count >= 3 ? Game.SurvivorDeadFrame[2]/10d : 0d),
                new SettleData("survivor_dead4_frameCount", Game.SurvivorDeadFrame.Count >= 4 ? Game.SurvivorDeadFrame[3]/10d : 0d),
                new SettleData("survivor_dead5_frameCount", Game.SurvivorDeadFrame.Count >= 5 ? Game.SurvivorDeadFrame[4]/10d : 0d),
                new SettleData("survivor_dead6_frameCount", Game.SurvivorDeadFrame.Count >= 6 ? Game.SurvivorDeadFrame[5]/10d : 0d),
            }
            });
        }
        else if (MyViewActor.IsSurvivor)
        {
            var s = (MyViewActor as ViewSurvivor).Survivor;
            int abilityId, left;
            // Fills abilityId and left with the survivor's ability id and remaining amount for the
            // settle list.
            ViewSurvivor.GetAbilityInfo(s, out abilityId, out left);
            // escaped_half_time_hurt is 1 only for an escaped survivor whose hurt frames divided
            // by 10 exceed half of GameTime. Example: 700 hurt frames with GameTime 120 gives 70 /
            // 120, about 0.58, so the value is 1.
            NetLayer.Send(new tos_fight_settle()
            {
                heroid = MyViewActor.Actor.Player.ActorId,
                win_lose = result ? 1 : 2,
                total_score = s.TotalScore,
                behavior_score = s.TypeScore,
                fight_time = (int)Game.GameTime,
                list = new SettleData[]
                {
                    new SettleData("RepairFireworksMachine",s.RepairRatioSum),
                    new SettleData("SurvivorEscaped",s.Status == SurvivorStatus.Escaped?1:0),
                    new SettleData("SurvivorCureOtherSum",s.CureOtherSum),
                    new SettleData("DeadNum",_deadNum),
                    new SettleData("EscapedNum",_escapedNum),
                    new SettleData("AbilityId",abilityId),
                    new SettleData("AbilityLeft",left),
                    new SettleData("escaped_from_exithole",s.EscapedFromExitHoleNum),
                    new SettleData("curing_fall",s.CuringFallNum),
                    new SettleData("qte_success",s.QteSuccessNum),
                    new SettleData("qte_num",s.QteNum),
                    new SettleData("qte_perfect_success",s.QtePerfectSuccessNum),
                    new SettleData("repair_brokenfireworksmachine",s.RepairBrokenFireworksMachineNum),
                    new SettleData("cross_window",s.CrossWindowNum),
                    new SettleData("save_hangup_survivor",s.SaveHangUpSurvivorNum),
                    new SettleData("open_gate",s.OpenGateNum),
                    new SettleData("escaped_ffter_falldown_ongroun",s.EscapedAfterFallDownOnGrounNum),
                    new SettleData("protect_teammates",s.ProtectTeammatesNum),
                    new SettleData("wood_hit_killer",s.WoodHitKillerNum),
                    new SettleData("break_launcher_ratio",s.BreakLauncherRatioSum),
                    new SettleData("other_all_die_escaped",s.OtherAllDieEscapedNum),
                    new SettleData("no_hurt_escaped",s.NoHurtEscapedNum),
                    new SettleData("save_hangup_survivor_after_gateopen",s.SaveHangUpSurvivorAfterGateOpen),
                    new SettleData("eacaped_on_floor",s.EacapedOnFloorNum),
                    new SettleData("escaped_after_two_hangup",s.EscapedAfterTwoHangUpNum),
                    new SettleData("escaped_half_time_hurt",(s.HurtFrameCount/10d/Game.GameTime > 0.5 && s.Status == SurvivorStatus.Escaped)?1:0),
                    new SettleData("be_huged_num",s.BeHugedNum),
                    new SettleData("escaped_from_huged_num",s.EscapedFromHugedNum),
                    new SettleData("escaped_type",s.EscapedType),
                    new SettleData("dead_type",s.DeadType),
                    new SettleData("be_save_from_chair_num",s.BeSaveFromChairNum),


                    new SettleData("exit_hole_open_num", Game.ExitHoleOpenNum),
                    new SettleData("first_find_enemy", Game.FirstFindEnemy/10d),
                    new SettleData("first_find_fireworksmachine", Game.FirstFindFireworksMachine/10d),
                    new SettleData("repair_fireworkMachine1_frameCount", Game.FireMachineRepairedFrame.Count >= 1 ? Game.FireMachineRepairedFrame[0]/10d : 0d),
                    new SettleData("repair_fireworkMachine2_frameCount", Game.FireMachineRepairedFrame.Count >= 2 ? Game.FireMachineRepairedFrame[1]/10d : 0d),
                    new SettleData("repair_fireworkMachine3_frameCount", Game.FireMachineRepairedFrame.Count >= 3 ? Game.FireMachineRepairedFrame[2]/10d : 0d),
                    new SettleData("repair_fireworkMachine4_frameCount", Game.FireMachineRepairedFrame.Count >= 4 ? Game.FireMachineRepairedFrame[3]/10d : 0d),
                    new SettleData("repair_fireworkMachine5_frameCount", Game.FireMachineRepairedFrame.Count >= 5 ? Game.FireMachineRepairedFrame[4]/10d : 0d),
                    new SettleData("survivor_dead1_frameCount", Game.SurvivorDeadFrame.Count >= 1 ? Game.SurvivorDeadFrame[0]/10d : 0d),
                    new SettleData("survivor_dead2_frameCount", Game.SurvivorDeadFrame.Count >= 2 ? Game.SurvivorDeadFrame[1]/10d : 0d),
                    new SettleData("survivor_dead3_frameCount", Game.SurvivorDeadFrame.Count >= 3 ? Game.SurvivorDeadFrame[2]/10d : 0d),
                    new SettleData("survivor_dead4_frameCount", Game.SurvivorDeadFrame.Count >= 4 ? Game.SurvivorDeadFrame[3]/10d : 0d),
                    new SettleData("survivor_dead5_frameCount", Game.SurvivorDeadFrame.Count >= 5 ? Game.SurvivorDeadFrame[4]/10d : 0d),
                    new SettleData("survivor_dead6_frameCount", Game.SurvivorDeadFrame.Count >= 6 ? Game.SurvivorDeadFrame[5]/10d : 0d),
                },
            });
        }

    }

    /// <summary>
    /// Stores the server's settle reply in the static field, then announces it. Dbg_CommonInit
    /// clears the field at the start of each game.
    /// </summary>
    private static void HandleProto(toc_fight_settle proto)
    {
        SettleData = proto;
        GameDispatcher.Dispatch("SETTLE_DATA_RETURN");
    }

    public static toc_fight_settle SettleData;

    #endregion 结算
}
