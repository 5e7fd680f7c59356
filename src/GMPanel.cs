/*
 * Builds an in-game debug menu with Unity's immediate-mode GUI. The menu offers game-start
 * shortcuts, logging and quality switches, scene and model visibility toggles, tuning fields,
 * debug skills and record playback. Each item is registered under a slash-separated path into a
 * tree of GMNode folders, backed by a ReadAndWriteFunc pair. WinFunc draws the folder held in
 * mCurNode and uses mNodeStack as the trail back up. The panel lives as one component that the
 * static Show adds, and a numeric keypad hides it until a CRC of the typed digits matches a stored
 * value. Many items reach game state by reflection with field names written as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DG.Tweening;
using FNSDK;
using Logic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Awake builds the whole item tree once, Update handles the backquote hotkey, and OnGUI draws the
/// overlay, keypad and window every GUI event.
/// </summary>
public class GMPanel : MonoBehaviour
{
    /// <summary>
    /// Default map id, used in the free-form start inputs and to choose the default entry of the
    /// map radio group in GetMapList.
    /// </summary>
    private const String MAP = "1002";
    /// <summary>
    /// Default actor id, used in the free-form start inputs and compared against each actor Id's
    /// string form in GetActorList to choose the default role.
    /// </summary>
    private const String KILLER = "1002";

    /// <summary>
    /// Ids returned by TimerManager.SetTimeOut, kept so a new delay simulation can cancel every
    /// pending one before scheduling its own.
    /// </summary>
    private readonly List<int> mSimulateRecvPackDelayTimerIdList = new List<int>();

    private String mTitle = "GM 面板";
    /// <summary>
    /// Static so the static Show, Hide and HandleProto can change visibility without holding an
    /// instance.
    /// </summary>
    private static bool mShow = false;
    /// <summary>
    /// Window id for GUILayout.Window, taken from the whole seconds since startup when the
    /// component is created; for example, 12.7 seconds gives id 12.
    /// </summary>
    private readonly int mWinId = (int)Time.realtimeSinceStartup;

    //默认窗口的位置设置
    private Rect mWinRect = new Rect(0, 0, DefaultWinWidth, DefaultWinHeight);
    /// <summary>
    /// Passed to GUI.DragWindow, whose rectangle is in window-local coordinates, so a screen-sized
    /// area makes the whole window a drag handle.
    /// </summary>
    private Rect mDragAreaRect = new Rect(0, 0, Screen.width, Screen.height);

    /// <summary>
    /// The consts are compile-time values, so mWinRect above can use them even though they are
    /// declared after it.
    /// </summary>
    private const float DefaultWinWidth = 450f;
    private const float DefaultWinHeight = 370f;
    private const int ITEM_HEIGHT = 30;

    /// <summary>
    /// Scroll offset of the item list, carried between frames by GUILayout.BeginScrollView.
    /// </summary>
    private Vector2 mScrollPos;

    /// <summary>
    /// Root of the item tree; every AddItemCore path starts here and it has no visible name in the
    /// path label.
    /// </summary>
    private GMNode mRootNode;
    /// <summary>
    /// Folder currently drawn by WinFunc; the radio lookups in RestartNetMode and RestartAloneMode
    /// and the record path in PlayRecord read it as well.
    /// </summary>
    private GMNode mCurNode;
    /// <summary>
    /// Text shown under the list; SetCurResult always prefixes a time stamp.
    /// </summary>
    private String mCurResult;
    /// <summary>
    /// Ancestors of mCurNode, with the root first; pushing happens on a folder click and popping on
    /// the up button.
    /// </summary>
    private List<GMNode> mNodeStack;
    /// <summary>
    /// Reused buffer for the path label, cleared every WinFunc call.
    /// </summary>
    private StringBuilder mCurPath;
    /// <summary>
    /// When not null, OnGUI draws name and buff labels over every listed actor; the buff debug
    /// button flips it between the reflected list and null.
    /// </summary>
    private List<ViewObject> mObjList;
    /// <summary>
    /// Set by Show; IsActive and singletion expose it.
    /// </summary>
    private static GMPanel _singleton;

    private GUIStyle ItemBtnStyle;//每项按钮的样式
    private GUIStyle ItemInputStyle;//每项输入框的样式
    private GUIStyle ItemToggleStyle;//每项Toggle开关的样式
    private GUIStyle ItemRadioButtonStyle;//每项按钮组样式

    /// <summary>
    /// Disabled while the keypad or the window is on screen so clicks do not also reach the scene's
    /// UI, and enabled again when the window is hidden.
    /// </summary>
    private EventSystem mEventSystem;//UI事件触发关闭UI事件系统

    private bool mCanOpen = false;

    /// <summary>
    /// Digits typed on the keypad since the last Clear or Enter.
    /// </summary>
    private string m_password = "";
    /// <summary>
    /// CRC32 of the last entered digit string; CheckPassword compares it with the stored value, and
    /// HandleProto sets it directly.
    /// </summary>
    private string m_passwordCRC = "";

    #region 各种配置GM

    /// <summary>
    /// A default input containing ':' turns a button into an input row whose space-separated
    /// 'label:value' fields become the arguments; a true horizontal flag puts the item on one row
    /// with the following items up to and including the next item without the flag.
    /// </summary>
    private void AddGMItems()
    {
        AddSingleModeItems();
        AddNetModeItems();

        // FPSFunc is a ViewGameToggleFunc, so it reads false and ignores writes while no game view
        // exists.
        AddItemToggle("GM/FPS等调试信息", "", FPSFunc);
        // Each press flips the overlay: if mObjList is null it takes the game view's list by
        // reflection, otherwise it becomes null and the overlay stops.
        AddItemButton("GM/Buff信息调试", "", args => mObjList = ((mObjList == null) ? Driver.singleton.mViewGame.Ref_GetValue<List<ViewObject>>("mObjList") : null));
        // The argument "1" selects first person; ChangePersionView treats any other value as third
        // person.
        AddItemButton("GM/切换第一人称", "1", ChangePersionView);
        AddItemButton("GM/切换第三人称", "3", ChangePersionView);
        AddItemButton("GM/返回大厅", "", args => Driver.singleton.ReturnToHall());
        AddItemButton("GM/返回登录界面", "", args => Driver.singleton.ReturnToLogin(PanelHall.LoginType.SwitchUser));

        // Switches both Logger and the logic layer's flag together, so the two logs stay in step.
        AddItemToggle("日志/Logger日志", "",
            new ToggleFunc() { ReadFunc = delegate { return Logger.IsShowLog; }, WriteFunc = delegate(bool arg) { Logger.IsShowLog = arg; Logic.LogicUtil.IsShowLog = arg; } });
        AddItemToggle("日志/网络协议日志", "",
            new ToggleFunc() { ReadFunc = delegate { return NetLayer.ShowProto; }, WriteFunc = delegate(bool arg) { NetLayer.ShowProto = arg; } });
        AddItemToggle("日志/网络协议详细模式", "",
            new ToggleFunc() { ReadFunc = delegate { return NetLayer.ShowDetail; }, WriteFunc = delegate(bool arg) { NetLayer.ShowDetail = arg; } });

        // Shows Driver.LastFps without changing anything, so no input field is needed.
        AddItemButton("性能/当前帧率", "", args => SetCurResult("当前帧率：" + Driver.LastFps));
        // TargetFrameFunc has a ReadFunc, so this input row also gets a read button that loads the
        // current target rate.
        AddItemButton("性能/设置帧率", "目标帧率:60", TargetFrameFunc);
        AddItemButton("性能/内存占用", "", ShowRAMInfo);
        // The scale is parsed from the first field and passed to UIManager.ScaleResolution, then
        // the current resolution is reported; the default value 1 is not half despite the label.
        AddItemButton("性能/分辨率减半", "缩放:1", args => { UIManager.ScaleResolution(float.Parse(args[0])); SetCurResult(Screen.currentResolution.ToString()); });
        // Two fields labelled 0 and 1 map to the two elements of the game view's
        // mDistanceVisibleGroup array, in that order.
        AddItemButton("性能/可视距离组", "0:60 1:45", DistanceVisibleGroupFunc);
        AddItemToggle("性能/遮挡剔除", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => viewGame.SceneCamera.OcclusionCulling,
            WriteFunc = (viewGame, value) => viewGame.SceneCamera.OcclusionCulling = value
        });

        AddItemToggle("性能/全屏辉光(UI)", "", BloomEffectUIFunc);
        AddItemToggle("性能/全屏辉光(场景)", "", BloomEffectSceneFunc);
        AddItemToggle("性能/屠夫红光", "", KillerRedLightFunc);

        AddItemToggle("性能/全局雾开关", "", new ToggleFunc()
        {
            ReadFunc = () => RenderSettings.fog,
            WriteFunc = value => RenderSettings.fog = value
        });

        // The master switch passes an empty part name, so it addresses the path "Scene/" under the
        // map root, while the others address a named child such as "Scene/Terrain".
        AddItemToggle("性能/地图模型开关/总开关", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, ""),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "", value)
        }, true);
        // With the horizontal flags used here, the map switches draw as rows of three: master,
        // ground and buildings; road, small props and plants; fences, grass and lights.
        AddItemToggle("性能/地图模型开关/地面", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Terrain"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Terrain", value)
        }, true);
        AddItemToggle("性能/地图模型开关/建筑", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Building"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Building", value)
        });
        AddItemToggle("性能/地图模型开关/大路", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Road"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Road", value)
        }, true);
        AddItemToggle("性能/地图模型开关/小物件", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Thing"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Thing", value)
        }, true);

        AddItemToggle("性能/地图模型开关/花坛树木", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Plant"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Plant", value)
        });
        AddItemToggle("性能/地图模型开关/边界围栏", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Fence"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Fence", value)
        }, true);
        AddItemToggle("性能/地图模型开关/草丛", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Grass"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Grass", value)
        }, true);
        AddItemToggle("性能/地图模型开关/灯箱路灯", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetMapActive(viewGame.MapId, "Shiner"),
            WriteFunc = (viewGame, value) => SetMapActive(viewGame.MapId, "Shiner", value)
        });
        // Scene item switches look up direct children of the object named "SceneItems" by exact
        // name; see GetSceneItemActive and SetSceneItemActive.
        AddItemToggle("性能/场景物品开关/烟花机", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("fireworksMachine"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "fireworksMachine", value)
        }, true);
        AddItemToggle("性能/场景物品开关/烟花机2", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("fireworksMachine2"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "fireworksMachine2", value)
        }, true);
        AddItemToggle("性能/场景物品开关/喷射椅", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("launcher"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "launcher", value)
        });
        AddItemToggle("性能/场景物品开关/木板", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("wood"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "wood", value)
        }, true);
        AddItemToggle("性能/场景物品开关/电话亭", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("closet"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "closet", value)
        }, true);
        AddItemToggle("性能/场景物品开关/小火箭", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("rocket"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "rocket", value)
        });
        AddItemToggle("性能/场景物品开关/大门", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("exitGate"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "exitGate", value)
        }, true);
        AddItemToggle("性能/场景物品开关/传送门", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("exitHole"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "exitHole", value)
        }, true);
        AddItemToggle("性能/场景物品开关/窗台", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetSceneItemActive("window"),
            WriteFunc = (viewGame, value) => SetSceneItemActive( "window", value)
        });
        // Toggles only the local player's body; the two entries below cover the other actors of
        // each camp.
        AddItemToggle("性能/角色模型开关/自己", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => viewGame.MyViewActor.Body.gameObject.activeSelf,
            WriteFunc = (viewGame, value) => viewGame.MyViewActor.Body.gameObject.SetActive(value)
        }, true);
        // The displayed state comes from the first other survivor with a body, but a write applies
        // to every one of them.
        AddItemToggle("性能/角色模型开关/其他逃生者", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetOtherActorActive(viewGame, true),
            WriteFunc = (viewGame, value) => SetOtherActorActive(viewGame, true, value)
        }, true);
        AddItemToggle("性能/角色模型开关/其他屠夫", "", new ViewGameToggleFunc()
        {
            ReadFunc = viewGame => GetOtherActorActive(viewGame, false),
            WriteFunc = (viewGame, value) => SetOtherActorActive(viewGame, false, value)
        });

        // ReadFunc fills the field with QualitySettings.pixelLightCount; the write parses the
        // field as an int.
        AddItemButton("性能/Unity质量设置/最大像素光源数量", "数量:2", new ReadAndWriteFunc()
        {
            ReadFunc = () => new []{QualitySettings.pixelLightCount.ToString()},
            WriteFunc = args => QualitySettings.pixelLightCount = int.Parse(args[0]),
        });

        // Each quality group starts with a button that reports the current value, followed by one
        // button per setting, all on one row that closes at the last option.
        AddItemButton("性能/Unity质量设置/抗锯齿：", "", args => SetCurResult(QualitySettings.antiAliasing + "x"), true);
        AddItemButton("性能/Unity质量设置/Disabled", "", args => QualitySettings.antiAliasing = 0, true);
        AddItemButton("性能/Unity质量设置/2x", "", args => QualitySettings.antiAliasing = 2, true);
        AddItemButton("性能/Unity质量设置/4x", "", args => QualitySettings.antiAliasing = 4, true);
        AddItemButton("性能/Unity质量设置/8x", "", args => QualitySettings.antiAliasing = 8);

        AddItemButton("性能/Unity质量设置/图片质量：", "", args => SetCurResult(QualitySettings.masterTextureLimit.ToString()), true);
        // masterTextureLimit 0 to 3 selects full, half, quarter and eighth texture resolution.
        AddItemButton("性能/Unity质量设置/Full", "", args => QualitySettings.masterTextureLimit = 0, true);
        AddItemButton("性能/Unity质量设置/Half", "", args => QualitySettings.masterTextureLimit = 1, true);
        AddItemButton("性能/Unity质量设置/Quarter", "", args => QualitySettings.masterTextureLimit = 2, true);
        AddItemButton("性能/Unity质量设置/Eighth", "", args => QualitySettings.masterTextureLimit = 3);

        AddItemButton("性能/Unity质量设置/各向异性过滤：", "", args => SetCurResult(QualitySettings.anisotropicFiltering.ToString()), true);
        AddItemButton("性能/Unity质量设置/Disable", "", args => QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable, true);
        AddItemButton("性能/Unity质量设置/Enable", "", args => QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable, true);
        AddItemButton("性能/Unity质量设置/ForceEnable", "", args => QualitySettings.anisotropicFiltering = AnisotropicFiltering.ForceEnable);

        AddItemButton("性能/Unity质量设置/骨骼混合权重：", "", args => SetCurResult(QualitySettings.blendWeights.ToString()), true);
        AddItemButton("性能/Unity质量设置/1 Bones", "", args => QualitySettings.blendWeights = BlendWeights.OneBone, true);
        AddItemButton("性能/Unity质量设置/2 Bones", "", args => QualitySettings.blendWeights = BlendWeights.TwoBones, true);
        AddItemButton("性能/Unity质量设置/4 Bones", "", args => QualitySettings.blendWeights = BlendWeights.FourBones);

        AddItemButton("性能/Unity质量设置/垂直同步：", "", args => SetCurResult(QualitySettings.vSyncCount.ToString()), true);
        AddItemButton("性能/Unity质量设置/Don't Sync", "", args => QualitySettings.vSyncCount = 0, true);
        AddItemButton("性能/Unity质量设置/Every V Blank", "", args => QualitySettings.vSyncCount = 1, true);
        AddItemButton("性能/Unity质量设置/Every Second V Blank", "", args => QualitySettings.vSyncCount = 2);

        // Reads and writes Driver.ForceContinueGuide directly; this is a plain ToggleFunc, so it
        // works without a game view.
        AddItemToggle("指引/编辑器指引开关", "", new ToggleFunc() { ReadFunc = delegate { return Driver.singleton.ForceContinueGuide; }, WriteFunc = delegate(bool value) { Driver.singleton.ForceContinueGuide = value; } });
        // The default text has no ':', so AddItemCore keeps this a plain button and WinFunc draws
        // no input field or read button for it.
        AddItemButton("指引/设置指引章节进度", "chapter1-1", new ReadAndWriteFunc()
        {
            ReadFunc = () => new[] { GlobalConfig.clientValue.mainChapterName },
            WriteFunc = args =>
            {
                // The value is saved right after it is set, so the chapter name persists.
                GlobalConfig.clientValue.mainChapterName = args[0];
                GlobalConfig.SaveClientValue("mainChapterName");
            }
        });
        AddItemButton("指引/清空指引记录", "", args =>
        {
            // Replacing the dictionary with an empty one and saving it erases every
            // finished-chapter entry.
            GlobalConfig.clientValue.finishedChapter = new CDict();
            GlobalConfig.SaveClientValue("finishedChapter");
        });
        // Each chapter button starts its guide and hides the panel so the guide is not covered.
        AddItemButton("指引/章节1-1", "", args => { GuideManager.Instance.BeginChapter("chapter1-1"); Hide(); }, true);
        AddItemButton("指引/章节1-2", "", args => { GuideManager.Instance.BeginChapter("chapter1-2"); Hide(); }, true);
        AddItemButton("指引/章节1-3", "", args => { GuideManager.Instance.BeginChapter("chapter1-3"); Hide(); }, true);
        AddItemButton("指引/章节1-4", "", args => { GuideManager.Instance.BeginChapter("chapter1-4"); Hide(); });
        AddItemButton("指引/章节2-1", "", args => { GuideManager.Instance.BeginChapter("chapter2-1"); Hide(); }, true);
        AddItemButton("指引/章节2-2", "", args => { GuideManager.Instance.BeginChapter("chapter2-2"); Hide(); }, true);
        AddItemButton("指引/章节2-3", "", args => { GuideManager.Instance.BeginChapter("chapter2-3"); Hide(); });

        // Registers the record folder; the same method runs again after a record is saved or
        // deleted to rebuild the list.
        RefreshRecordItems();

        // These tuning rows write private fields by name through Ref_SetValue, parsing the field
        // as the type given here, so a wrong name or type fails only when the button is pressed.
        AddItemButton("测试/参数调整/转向操作间隔", "间隔:0.1", args => Driver.singleton.mViewGame.PlayerOp.Ref_SetValue("mRotateChangeDeltaTime", double.Parse(args[0])));
        AddItemButton("测试/参数调整/移动角度等分", "等分:16", args => Driver.singleton.mViewGame.Input.Ref_SetValue("mMoveDirSplit", int.Parse(args[0])));
        AddItemButton("测试/参数调整/SceneCamera参数", "高度偏移:1.614 环绕半径:3", SceneCameraFunc);
        AddItemButton("测试/参数调整/SceneCamera俯仰角限制", "最大仰角:25 最大俯角:30", SceneCameraAngleLimitFunc);
        AddItemButton("测试/参数调整/FPCamera参数", "高度偏移:1.614", FPCameraFunc);
        AddItemButton("测试/参数调整/水平灵敏度", "min:1 max:3 起始:0.05 长度:0.35", SetLookSensitivityXFunc);
        AddItemButton("测试/参数调整/垂直灵敏度", "灵敏度:0.5", SetLookSensitivityYFunc);
        AddItemButton("测试/参数调整/包延迟判断阈值", "时间(毫秒):150", args => Driver.singleton.mViewGame.Net.Ref_SetValue("mDelayThreshold", double.Parse(args[0])));
        AddItemButton("测试/参数调整/连续包延迟判断阈值", "时间(秒):2", args => Driver.singleton.mViewGame.Net.Ref_SetValue("mContinueDelayThreshold", double.Parse(args[0])));
        AddItemButton("测试/参数调整/卡顿判断断阈值", "时间(秒):0.01", args => Driver.singleton.Ref_SetValue("mPauseTimeThreshold", float.Parse(args[0])));

        // Each debug action sends a fixed skill id through CastSkill, which presses the game
        // view's debug skill button.
        AddItemButton("测试/通用/修所有烟花机(93%)", "", args => CastSkill(988));
        AddItemButton("测试/通用/修所有烟花机(100%)", "", args => CastSkill(983));
        AddItemButton("测试/通用/修所有大门(88%)", "", args => CastSkill(987));
        AddItemButton("测试/通用/修所有大门(100%)", "", args => CastSkill(982));
        // Three fields: delay in milliseconds, interval in seconds and repeat count; see
        // SimulateRecvPackDelay.
        AddItemButton("测试/通用/模拟udp收包延迟", "延迟(毫秒):300 间隔(秒):3 次数:1", SimulateRecvPackDelay);
        AddItemButton("测试/通用/寻路到其他玩家", "", args => CastSkill(998));
        // A ctrlId below zero selects the local actor in GetActor; x, y and z are joined with
        // commas into a V3, and the fifth field is the radius passed to AutoPath.
        AddItemButton("测试/通用/寻路到指定坐标", "ctrlId:-1 x:0 y:0 z:0, radiu:1.2", args => { var actor = GetActor(int.Parse(args[0])); actor.AutoPath(new V3(args[1] + "," + args[2] + "," + args[3]), double.Parse(args[4])); });

        // The first field is the actor config id and the second the control id; Dbg_AddPlayer
        // receives them in the reverse order with 0L between.
        AddItemButton("测试/杀手/添加玩家(单机)", "actorId:1002 ctrlId:2", args => Driver.singleton.mViewGame.Dbg_AddPlayer("机器人馆长", int.Parse(args[1]), 0L, int.Parse(args[0])));
        AddItemButton("测试/杀手/设置自己为AI", "", args => CastSkill(996));
        AddItemButton("测试/杀手/抱人", "", args => CastSkill(5));
        AddItemButton("测试/杀手/挂人", "", args => CastSkill(6));
        AddItemButton("测试/杀手/摧毁木板", "", args => CastSkill(15));

        AddItemButton("测试/逃生者/添加玩家(单机)", "actorId:2001 ctrlId:3", args => Driver.singleton.mViewGame.Dbg_AddPlayer("机器人挑战者", int.Parse(args[1]), 0L, int.Parse(args[0])));
        // The ctrlId field picks the actor as GetActor does, and the private SetState is called on
        // it with the given status.
        AddItemButton("测试/逃生者/健康状态(单机)", "ctrlId:-1", args => SetSurvivorState(args, SurvivorStatus.Normal));
        AddItemButton("测试/逃生者/受伤状态(单机)", "ctrlId:-1", args => SetSurvivorState(args, SurvivorStatus.Injured));
        AddItemButton("测试/逃生者/倒下状态(单机)", "ctrlId:-1", args => SetSurvivorState(args, SurvivorStatus.Fall));
        AddItemButton("测试/逃生者/隐身", "", args => CastSkill(980));
        AddItemButton("测试/逃生者/变身", "", args => CastSkill(986));
        AddItemButton("测试/逃生者/设置自己为AI", "", args => CastSkill(997));
        AddItemButton("测试/逃生者/QTE失败", "", args => CastSkill(101));
        AddItemButton("测试/逃生者/QTE成功", "", args => CastSkill(102));
        AddItemButton("测试/逃生者/QTE完美", "", args => CastSkill(103));
        AddItemButton("测试/逃生者/治疗自己", "", args => CastSkill(8));
        AddItemButton("测试/逃生者/治疗队友", "", args => CastSkill(9));
        AddItemButton("测试/逃生者/修烟花机", "", args => CastSkill(10));
        AddItemButton("测试/逃生者/破坏发射机", "", args => CastSkill(11));
        AddItemButton("测试/逃生者/从发射机救人", "", args => CastSkill(12));
        AddItemButton("测试/逃生者/放木板", "", args => CastSkill(13));
        AddItemButton("测试/逃生者/穿过木板", "", args => CastSkill(14));
        AddItemButton("测试/逃生者/地道逃生", "", args => CastSkill(106));
        AddItemButton("测试/逃生者/修好电机", "", args => CastSkill(999999));
        AddItemButton("测试/杀手/杀手镜头", "", delegate { Driver.singleton.mViewGame.SceneCamera.StartCameraAnim("cam_pickUp"); });
        // The field starts empty, so an address must be typed before the button does anything
        // useful.
        AddItemButton("测试/连接逻辑调试", "IP地址:", ConnectLogicDebug);
    }

    /// <summary>
    /// Cancels any pending simulation first, then schedules count timers at interval times one, two
    /// and so on seconds, and each sets the same delay value on the network layer. For example,
    /// "300 3 2" sets 300 at 3 and again at 6 seconds.
    /// </summary>
    void SimulateRecvPackDelay(string[] args)
	{
        var udpDelay = int.Parse(args[0]);
        var floatCountInterval = float.Parse(args[1]);
        var intCountNum = int.Parse(args[2]);

        for (var i = 0; i < mSimulateRecvPackDelayTimerIdList.Count; i++)
        {
            TimerManager.RemoveTimeOut(mSimulateRecvPackDelayTimerIdList[i]);
        }
	    // The list is cleared after cancelling so it holds only the ids of the run about to be
	    // scheduled.
	    mSimulateRecvPackDelayTimerIdList.Clear();

        for (var i = 0; i < intCountNum; i++)
	    {
            var timeout = floatCountInterval * (i + 1);
            // Captures udpDelay, so every timer writes the value parsed for this run.
            var callback = (Action)(() => { Driver.singleton.mViewGame.Net.mSimulateUdpDelayTime = udpDelay; });
            var timerId = TimerManager.SetTimeOut(timeout, callback);
	        mSimulateRecvPackDelayTimerIdList.Add(timerId);
	    }


    }

    /// <summary>
    /// Returns the body active state of the first actor in the chosen camp that has a body and is
    /// not the local player, or false when there is none; that single actor stands for the whole
    /// group in the toggle display.
    /// </summary>
    bool GetOtherActorActive(ViewGame viewGame, bool isSuvivor)
    {
        if (isSuvivor)
        {
            for (var i = 0; i < viewGame.Game.Survivors.Count; i++)
            {
                var viewActor = viewGame.Game.Survivors[i].GetView<ViewActor>();
                if (viewActor.Body != null && viewActor != viewGame.MyViewActor)
                {
                    return viewActor.Body.gameObject.activeSelf;
                }
            }
            return false;
        }
        else
        {
            for (var i = 0; i < viewGame.Game.Killers.Count; i++)
            {
                var viewActor = viewGame.Game.Killers[i].GetView<ViewActor>();
                if (viewActor.Body != null && viewActor != viewGame.MyViewActor)
                {
                    return viewActor.Body.gameObject.activeSelf;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Unlike the getter, this applies the value to every matching actor with a body, so mixed
    /// states all end up the same.
    /// </summary>
    void SetOtherActorActive(ViewGame viewGame, bool isSuvivor, bool value)
    {
        if (isSuvivor)
        {
            for (var i = 0; i < viewGame.Game.Survivors.Count; i++)
            {
                var viewActor = viewGame.Game.Survivors[i].GetView<ViewActor>();
                if (viewActor.Body != null && viewActor != viewGame.MyViewActor)
                {
                    viewActor.Body.gameObject.SetActive(value);
                }
            }
        }
        else
        {
            for (var i = 0; i < viewGame.Game.Killers.Count; i++)
            {
                var viewActor = viewGame.Game.Killers[i].GetView<ViewActor>();
                if (viewActor.Body != null && viewActor != viewGame.MyViewActor)
                {
                    viewActor.Body.gameObject.SetActive(value);
                }
            }
        }
    }

    /// <summary>
    /// Searches only the direct children of the object named "SceneItems" and returns the first
    /// exact name match; GameObject.Find finds only active objects, so an inactive root reads as
    /// false.
    /// </summary>
    bool GetSceneItemActive(string sceneType)
    {
        var sceneItems = GameObject.Find("SceneItems");
        if (sceneItems == null)
        {
            return false;
        }

        var itemsTransform = sceneItems.transform;
        var childCount = itemsTransform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var item = itemsTransform.GetChild(i).gameObject;
            if (item.name == sceneType)
            {
                return item.activeSelf;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the value to every direct child with that name, so duplicate names all switch,
    /// whereas the getter reports only the first.
    /// </summary>
    void SetSceneItemActive(string itemType, bool value)
    {
        var sceneItems = GameObject.Find("SceneItems");
        if (sceneItems == null)
        {
            return;
        }

        var itemsTransform = sceneItems.transform;
        var childCount = itemsTransform.childCount;
        for (var i = 0; i < childCount; i++)
        {
            var item = itemsTransform.GetChild(i).gameObject;
            if (item.name == itemType)
            {
                item.SetActive(value);
            }
        }
    }

    /// <summary>
    /// The map root name is built from the id, so "1002" looks for "map_1002_prefab"; a missing
    /// root or part reads as false.
    /// </summary>
    bool GetMapActive(string mapId, string sceneType)
    {
        var mapObj = GameObject.Find("map_" + mapId + "_prefab");
        if (mapObj == null)
        {
            return false;
        }

        // Transform.Find also finds inactive children, so a part switched off here can still be
        // found and switched back on.
        var sceneItem = mapObj.transform.Find("Scene/" + sceneType);
        return sceneItem != null && sceneItem.gameObject.activeSelf;
    }

    /// <summary>
    /// Does nothing when the map root or the part is missing, so the toggle simply keeps reading
    /// false.
    /// </summary>
    void SetMapActive(string mapId, string sceneType, bool value)
    {
        var mapObj = GameObject.Find("map_" + mapId + "_prefab");
        if (mapObj == null)
        {
            return;
        }
        var sceneItem = mapObj.transform.Find("Scene/" + sceneType);
        if (sceneItem == null)
        {
            return;
        }
        sceneItem.gameObject.SetActive(value);
    }

    /// <summary>
    /// The first argument is the ctrlId field, resolved as in GetActor.
    /// </summary>
    void SetSurvivorState(string[] args, SurvivorStatus status)
    {
        var actor = GetActor(int.Parse(args[0]));
        actor.Ref_CallMethod("SetState", status);
    }

    /// <summary>
    /// A negative ctrlId gives the local player's actor; otherwise ctrlId counts from 1 into the
    /// reflected mPlayerCtrlList, so ctrlId 2 reads the list's second entry. The result is null
    /// when that actor is not an Actor.
    /// </summary>
    static Actor GetActor(int ctrlId)
    {
        var pc = Driver.singleton.mViewGame.Game.Ref_GetValue<List<Actor.PlayerCtrl>>("mPlayerCtrlList");
        IActor a = ctrlId < 0 ? (Driver.singleton.mViewGame.MyViewActor).Actor : pc[ctrlId - 1].Actor;
        return a as Actor;
    }

    /// <summary>
    /// 重新Load一下录像文件，并把录像文件做为可执行选项添加到GM面板中
    /// </summary>
    void RefreshRecordItems()
    {
        // Removing the folder before adding it again keeps repeated refreshes from duplicating
        // entries.
        RemoveItemOrDir("录像");
        const string recordRootPath = "录像";

        AddItemButton(recordRootPath + "/打开录像目录", "", args =>
        {
            // The folder is created first so the opened path exists even before any record has
            // been saved.
            TryCreateDirectory(Path.GetFullPath(UpdateWorker.SdRootPath + "Rec/"));
            System.Diagnostics.Process.Start("explorer", Path.GetFullPath(UpdateWorker.SdRootPath + "Rec/"));
        });
        AddItemButton(recordRootPath + "/保存录像", "", SaveRecord);
        // The speed buttons pass their value as the argument and share one row that closes at the
        // 16x button; 0 sets Time.timeScale to zero, which freezes scaled time.
        AddItemButton(recordRootPath + "/暂停", "0", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/0.1倍速", "0.1", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/0.5倍速", "0.5", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/1倍速", "1", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/2倍速", "2", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/4倍速", "4", SetPlaySpeed, true);
        AddItemButton(recordRootPath + "/16倍速", "16", SetPlaySpeed);

        AddItemButton(recordRootPath + "/快速播到指定帧", "目标帧:200", FastPlayToFrame);

        // Without a record folder only the fixed controls above are listed.
        if (!Directory.Exists(UpdateWorker.SdRootPath + "Rec/"))
        {
            return;
        }
        var filePaths = Directory.GetFiles(UpdateWorker.SdRootPath + "Rec/", "*.rec");

        /*将文件按名称倒序排列*/
        Array.Sort(filePaths, (a, b) => string.Compare(b, a, StringComparison.Ordinal));

        foreach (var v in filePaths)
        {
            // The third '_' field of a name made by LoadSvnInfoAndSaveRecord is the ctrl id, so
            // "MMdd_HHmm_2_480_x" proposes 2; names with fewer fields fall back to 1.
            var ctrlId = "1";
            var data = v.Split('_');
            if (data.Length > 2)
            {
                ctrlId = data[2];
            }
            // The "CtrlId:" default turns each record into an input row; PlayRecord plays it with
            // that id, or deletes the file when the field is "del".
            AddItemButton(recordRootPath + "/" + Path.GetFileNameWithoutExtension(v), "CtrlId:" + ctrlId, PlayRecord);
        }
    }

    /// <summary>
    /// Refuses a target at or behind the current frame; otherwise it runs time sixteen times faster
    /// and hands the target to the game view. For example, at frame 150 a target of 200 is accepted
    /// and 120 is rejected.
    /// </summary>
    private void FastPlayToFrame(string[] args)
    {
        var targetFrame = int.Parse(args[0]);
        if (targetFrame <= Driver.singleton.mViewGame.FrameCount)
        {
            SetCurResult("目标帧率不能小于当前帧率");
            return;
        }

        Time.timeScale = 16f;
        Driver.singleton.mViewGame.FastPlayTargetFrame = targetFrame;
    }

    void SetPlaySpeed(string[] args)
    {
        var timeScale = float.Parse(args[0]);
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// 添加单人模式相关GM
    /// </summary>
    void AddSingleModeItems()
    {
        // The free-form row passes the typed map and actor ids to RestartAloneMode, which uses
        // them instead of the radio groups.
        AddItemButton("GM/单人模式/自选模式", "地图:" + MAP + " 角色:" + KILLER, RestartAloneMode);
        // A split item draws only a dashed line and has no function.
        AddItemSplit("GM/单人模式/分割线");
        string param;
        int defaultSelect;
        // The radio strings are "id:id" pairs separated by spaces, and defaultSelect is the index
        // of MAP, or 0 when it is absent.
        GetMapList(out param, out defaultSelect);
        // Choosing a map only reports its configured name; the choice itself is read back later
        // through GetRadioValue("地图选择").
        AddItemRadio("GM/单人模式/地图选择", param, args => SetCurResult(ConfigMgr.GetTextCfg<ConfigMapList>()[args[0]].Name), defaultSelect);
        GetActorList(out param, out defaultSelect);
        // Reports the chosen actor's title and name, tagged with the first camp label when Camp is
        // 1 and the second otherwise.
        AddItemRadio("GM/单人模式/角色选择", param, args => { ConfigActorLine cfg = ConfigMgr.GetTextCfg<ConfigActor>()[int.Parse(args[0])]; SetCurResult(string.Format("[{0}] {1}·{2}", cfg.Camp == 1 ? "馆长" : "挑战者", cfg.Title, cfg.Name)); }, defaultSelect);
        // The ideographic spaces pad the label; with an empty default input, RestartAloneMode's
        // single-empty-argument branch takes the map and role from the radio groups in this
        // folder.
        AddItemButton("GM/单人模式/\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000开始战斗", "", RestartAloneMode);
    }

    /// <summary>
    /// 添加网络模式相关GM
    /// </summary>
    void AddNetModeItems()
    {
        // Four fields in the order map, room, role and name become args[0] to args[3] in
        // RestartNetMode; the room starts empty.
        AddItemButton("GM/网络模式/自选模式", string.Format("地图:{0} 房间: 身份:{1} 名称:玩家", MAP, KILLER), RestartNetMode);
        AddItemSplit("GM/网络模式/分割线");
        string param;
        int defaultSelect;
        GetMapList(out param, out defaultSelect);
        AddItemRadio("GM/网络模式/地图选择", param, args => SetCurResult(ConfigMgr.GetTextCfg<ConfigMapList>()[args[0]].Name), defaultSelect);
        GetActorList(out param, out defaultSelect);
        AddItemRadio("GM/网络模式/角色选择", param, args => { ConfigActorLine cfg = ConfigMgr.GetTextCfg<ConfigActor>()[int.Parse(args[0])]; SetCurResult(string.Format("[{0}] {1}·{2}", cfg.Camp == 1 ? "馆长" : "挑战者", cfg.Title, cfg.Name)); }, defaultSelect);
        // The room callback does nothing; RestartNetMode reads the choice through
        // GetRadioValue("房间选择").
        AddItemRadio("GM/网络模式/房间选择", "1:1 2:2 3:3 4:4 5:5 6:6 7:7 8:8", args => { }, 0);
        AddItemButton("GM/网络模式/\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000\u3000开始战斗", "", RestartNetMode);
    }

    /// <summary>
    /// Builds a radio definition in which label and value are both the actor id; for example, ids
    /// 1002 and 2001 give "1002:1002 2001:2001". defaultSelect is the index whose id matches
    /// KILLER, or 0.
    /// </summary>
    static void GetActorList(out string param, out int defaultSelect)
    {
        var actors = ConfigMgr.GetTextCfg<ConfigActor>().All;
        param = "";
        defaultSelect = 0;
        for (var i = 0; i < actors.Length; i++)
        {
            if (i != 0)
            {
                param += " ";
            }
            param += string.Format("{0}:{1}", actors[i].Id, actors[i].Id);
            if (actors[i].Id.ToString() == KILLER)
            {
                defaultSelect = i;
            }
        }
    }

    /// <summary>
    /// The same scheme as GetActorList for maps, comparing the string Id directly with MAP.
    /// </summary>
    static void GetMapList(out string param, out int defaultSelect)
    {
        var maps = ConfigMgr.GetTextCfg<ConfigMapList>().All;
        param = "";
        defaultSelect = 0;
        for (var i = 0; i < maps.Length; i++)
        {
            if (i != 0)
            {
                param += " ";
            }
            param += maps[i].Id + ":" + maps[i].Id;
            if (maps[i].Id == MAP)
            {
                defaultSelect = i;
            }
        }
    }

    /// <summary>
    /// Builds one line of used/total pairs in megabytes, each byte count divided by 1024 twice, so
    /// 52428800 bytes shows as 50.0M.
    /// </summary>
    void ShowRAMInfo(string[] strings)
    {
        var tips = "";
        tips += string.Format("Mono:{0:F1}M/{1:F1}M ", GC.GetTotalMemory(false) * 1.0f / 1024.0f / 1024.0f, Profiler.GetMonoHeapSize() * 1.0f / 1024.0f / 1024.0f);
        tips += string.Format("Unity:{0:F1}M/{1:F1}M ", Profiler.GetTotalAllocatedMemory() * 1.0f / 1024.0f / 1024.0f, Profiler.GetTotalReservedMemory() * 1.0f / 1024.0f / 1024.0f);
        int usedMemory;
        // TryParse leaves 0 when the SDK string is not a number, so the SDK pair then shows 0.
        int.TryParse(SdkManager.Instance.GetUsedMemory(), out usedMemory);
        int freeMemory;
        int.TryParse(SdkManager.Instance.GetFreeMemory(), out freeMemory);
        // The SDK total is computed as free plus used; the low-memory flag is appended when the
        // SDK reports it.
        tips += string.Format("SDK:{0}M/{1}M ", usedMemory, freeMemory + usedMemory);
        if (SdkManager.Instance.IsLowMemory())
        {
            tips += "[low]";
        }

        SetCurResult(tips);
    }


    /// <summary>
    /// Defaults to a press; callers here never pass a release.
    /// </summary>
    void CastSkill(int skillId, bool down = true)
    {
        Driver.singleton.mViewGame.Dbg_SkillButton(skillId, down);
    }

    /// <summary>
    /// The file name comes from the item at mCurNode.lastIndex, the record row in the current
    /// folder, rather than from the arguments.
    /// </summary>
    void PlayRecord(string[] args)
    {
        var path = string.Format("{0}Rec/{1}.rec", UpdateWorker.SdRootPath, mCurNode.itemNames[mCurNode.lastIndex]);
        if (args[0] == "del")
        {
            // After deleting, the folder is rebuilt and mCurNode is rebound so the window stops
            // showing the removed entry.
            if (File.Exists(path))
            {
                File.Delete(path);
                RefreshRecordItems();
                SetCurResult("删除录像完毕");
                RefreshCurNode();
            }
            return;
        }

        // The ctrl id must parse as a byte, 0 to 255; the opened file stream is handed to
        // Driver.PlayRecord.
        Driver.singleton.PlayRecord(byte.Parse(args[0]), File.OpenRead(path));
    }

    void SaveRecord(string[] args)
    {
        // Without a running game view there is nothing to record, so the call is ignored.
        if (Driver.singleton.mViewGame == null)
        {
            return;
        }

        // The coroutine runs on Driver.singleton so it can wait for the version file to load.
        Driver.singleton.StartCoroutine(LoadSvnInfoAndSaveRecord());
    }

    /// <summary>
    /// Loads version text, builds the record name from time, ctrl id, frame count and that text,
    /// saves through the game view, then rebuilds the record list.
    /// </summary>
    private IEnumerator LoadSvnInfoAndSaveRecord()
    {
        //读取SVN版本描述到www,把制表符替换成_
        var www = ResourceManager.BeginLoadFromSdCardOrApp(UpdateWorker.InfoDir + "SvnInfo.txt");
        yield return www;

        // Used when the version file fails to load, keeping the fifth name field non-empty.
        var svnInfo = "#_#";
        if (string.IsNullOrEmpty(www.error))
        {
            // Tabs become underscores so the version text fits into one file name.
            svnInfo = www.text.Replace("\t", "_");
        }

        //保存带入svn版本信息的录像
        var url = string.Format("{0}Rec/{1}_{2}_{3}_{4}.rec", UpdateWorker.SdRootPath, DateTime.Now.ToString("MMdd_HHmm"), Driver.singleton.mViewGame.Ref_GetValue("mMyCtrlId"), Driver.singleton.mViewGame.FrameCount, svnInfo);
        // Given the full file path, TryCreateDirectory creates its containing folder.
        TryCreateDirectory(url);
        Driver.singleton.mViewGame.Dbg_SaveRecord(url);

        // The list is rebuilt before the report and the node rebind so the new file appears at
        // once.
        RefreshRecordItems();
        SetCurResult("录像保存完毕：" + url);
        RefreshCurNode();
    }

    /// <summary>
    /// Takes a file path and creates its containing directory if needed; a null directory name, as
    /// for a root path, is skipped.
    /// </summary>
    static void TryCreateDirectory(string url)
    {
        var directoryName = Path.GetDirectoryName(url);

        if (directoryName != null && !Directory.Exists(directoryName))
        {
            Directory.CreateDirectory(directoryName);
        }
    }

    void ChangePersionView(string[] args)
    {
        Driver.singleton.mViewGame.ChangePersionView(args[0] == "1" ? PersionView.FP : PersionView.TP);
    }

    /// <summary>
    /// A single empty argument means "use the radio groups"; then the room and role choices fill
    /// "fight:room,role,role". Otherwise the typed fields are used, so "1002 3 1002 玩家" gives map
    /// "1002" and "fight:3,1002,玩家". The panel hides after starting.
    /// </summary>
    void RestartNetMode(string[] args)
    {
        if (args.Length == 1 && args[0] == "")
        {
            Driver.singleton.StartNetGame(mCurNode.GetRadioValue("地图选择"), string.Format("fight:{0},{1},{2}", mCurNode.GetRadioValue("房间选择"), mCurNode.GetRadioValue("角色选择"), mCurNode.GetRadioValue("角色选择")), "", 0);
        }
        else
        {
            Driver.singleton.StartNetGame(args[0], string.Format("fight:{0},{1},{2}", args[1], args[2], args[3]), "", 0);
        }
        
        Hide();
    }

    /// <summary>
    /// Starts a local game in the "Classic_1" mode, either from the radio groups or from the typed
    /// map and actor fields, then hides the panel; the actor id must parse as an int.
    /// </summary>
    void RestartAloneMode(string[] args)
    {
        if (args.Length == 1 && args[0] == "")
        {
            Driver.singleton.StartGame(mCurNode.GetRadioValue("地图选择"), int.Parse(mCurNode.GetRadioValue("角色选择")), "Classic_1");
        }
        else
        {
            Driver.singleton.StartGame(args[0], int.Parse(args[1]), "Classic_1");
        }

        Hide();
    }

    /// <summary>
    /// An empty command list hides the panel and stops. Otherwise the panel is created hidden if
    /// needed and m_passwordCRC is set to the stored value so CheckPassword passes without the
    /// keypad. The server folder is then rebuilt with one button per command.
    /// </summary>
    static void HandleProto(toc_player_gm proto)
    {
        if (proto.list.Length == 0)
        {
            Hide();
            return;
        }
        if(_singleton == null)
        {
            Show(Driver.singleton.gameObject);
            Hide();
            singletion.Ref_SetValue("m_passwordCRC", "<GM_PASSWORD_CRC>");
        }
        if (_singleton == null)
        {
            return;
        }

        // The old server folder is dropped first so commands from an earlier message do not
        // remain.
        _singleton.RemoveItemOrDir("服务器");

        foreach (var v in proto.list)
        {
            var count = v.cmds.Length;
            for (var i = 0; i < count; i++)
            {
                // The default input "name cmd" has no ':', so this stays a plain button, and
                // OnServerCmd reads the group name and command as its first two arguments.
                _singleton.AddItemButton("服务器/" + v.name + "/" + v.cmds[i], v.name + " " + v.cmds[i], OnServerCmd);
            }
        }
    }

    /// <summary>
    /// Sends the group name and command back to the server unchanged.
    /// </summary>
    static void OnServerCmd(string[] args)
    {
        NetLayer.Send(new tos_player_gm { name = args[0], cmd = args[1] });
    }

    /// <summary>
    /// Reports whether LogicDebuger.TryConnect succeeded for the typed address.
    /// </summary>
    void ConnectLogicDebug(string[] args)
    {
        SetCurResult(LogicDebuger.TryConnect(args[0]) ? "成功连接调试！" : "无法建立连接！");
    }

    /// <summary>
    /// The read reports the first killer whose view holds mSpotLight, and the write applies to
    /// every such killer; the implicit bool test of a Unity object is false when it is missing or
    /// destroyed.
    /// </summary>
    private readonly ViewGameToggleFunc  KillerRedLightFunc = new ViewGameToggleFunc()
    {
        ReadFunc = viewGame =>
        {
            for (var i = 0; i < viewGame.Game.Killers.Count; i++)
            {
                var viewKiller = viewGame.Game.Killers[i].GetView<ViewKiller>();
                var spotLight = viewKiller.Ref_GetValue<Light>("mSpotLight");

                if (spotLight)
                {
                    return spotLight.gameObject.activeSelf;
                }
            }
            return false;
        },
        WriteFunc = (viewGame, value) =>
        {
            for (var i = 0; i < viewGame.Game.Killers.Count; i++)
            {
                var viewKiller = viewGame.Game.Killers[i].GetView<ViewKiller>();
                var spotLight = viewKiller.Ref_GetValue<Light>("mSpotLight");

                if (spotLight)
                {
                    spotLight.gameObject.SetActive(value);
                }
            }
        }
    };
    
    /// <summary>
    /// Reads and toggles the "SystemInfo" child of the battle panel, ignoring the game view
    /// argument except through the null guard in ViewGameToggleFunc.
    /// </summary>
    private readonly ViewGameToggleFunc FPSFunc = new ViewGameToggleFunc()
    {
        ReadFunc = (viewGame) => UIManager.GetPanel<PanelBattle>().transform.Find("SystemInfo").gameObject.activeSelf ,
        WriteFunc = (viewGame, value) => UIManager.GetPanel<PanelBattle>().transform.Find("SystemInfo").gameObject.TrySetActive(value)
    };

    private readonly ViewGameToggleFunc BloomEffectUIFunc = new ViewGameToggleFunc()
    {
        ReadFunc = viewGame => UIManager.m_uiCamera.GetComponent<MoblieBloom>().enabled,
        WriteFunc = (viewGame, value) =>
        {
            UIManager.m_uiCamera.GetComponent<MoblieBloom>().enabled = value;
            // HDR on the UI camera is switched together with its bloom component.
            UIManager.m_uiCamera.hdr = value;//不知道为什么，开启bloom效果，会导致截取图片的时候，界面一片空白
        }
    };

    private readonly ViewGameToggleFunc BloomEffectSceneFunc = new ViewGameToggleFunc()
    {
        ReadFunc = viewGame => viewGame.SceneCamera.Camera.GetComponent<MoblieBloom>().enabled,
        WriteFunc = (viewGame, value) =>
        {
            viewGame.SceneCamera.Camera.GetComponent<MoblieBloom>().enabled = value;
            // The same pairing as the UI version, applied to the scene camera.
            viewGame.SceneCamera.Camera.hdr = value;//不知道为什么，开启bloom效果，会导致截取图片的时候，界面一片空白
        }
    };

    readonly ReadAndWriteFunc DistanceVisibleGroupFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            // The field is cast to double[], so it must hold exactly that type; only the first two
            // elements are shown.
            var visibleGroup = (double[])Driver.singleton.mViewGame.Ref_GetValue("mDistanceVisibleGroup");
            return new[] { visibleGroup[0].ToString(), visibleGroup[1].ToString() };
        },
        WriteFunc = args =>
        {
            // Writes into the two elements of the returned array and does not set the field back.
            var visibleGroup = (double[])Driver.singleton.mViewGame.Ref_GetValue("mDistanceVisibleGroup");
            visibleGroup[0] = double.Parse(args[0]);
            visibleGroup[1] = double.Parse(args[1]);
        }
    };
    readonly ReadAndWriteFunc SceneCameraFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            object sceneCamera = Driver.singleton.mViewGame.Ref_GetValue("mSceneCamera");
            // HeightOffset and FollowRadius are read by name from the reflected scene camera
            // object and shown as the two fields, in that order.
            return new[] { sceneCamera.Ref_GetValue("HeightOffset").ToString(), sceneCamera.Ref_GetValue("FollowRadius").ToString() };
        },
        WriteFunc = args =>
        {
            object sceneCamera = Driver.singleton.mViewGame.Ref_GetValue("mSceneCamera");
            sceneCamera.Ref_SetValue("HeightOffset", float.Parse(args[0]));
            sceneCamera.Ref_SetValue("FollowRadius", float.Parse(args[1]));
        }
    };

    readonly ReadAndWriteFunc SceneCameraAngleLimitFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            // The limit is a Vector2 struct, so the write below builds a new one and sets the
            // field rather than changing x or y.
            var upDownAngleLimit = (Vector2)Driver.singleton.mViewGame.Ref_GetValue("mSceneCamera").Ref_GetValue("mUpDownAngleLimit");
            return new[] { upDownAngleLimit.x.ToString(), upDownAngleLimit.y.ToString() };
        },
        WriteFunc = args =>
        {
            var sceneCamera = Driver.singleton.mViewGame.Ref_GetValue("mSceneCamera");
            sceneCamera.Ref_SetValue("mUpDownAngleLimit", new Vector2(float.Parse(args[0]), float.Parse(args[1])));
        }
    };

    readonly ReadAndWriteFunc FPCameraFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            object fpCamera = Driver.singleton.mViewGame.Ref_GetValue("mFPCamera");
            return new[] { fpCamera.Ref_GetValue("HeightOffset").ToString()};
        },
        WriteFunc = args =>
        {
            object fpCamera = Driver.singleton.mViewGame.Ref_GetValue("mFPCamera");
            fpCamera.Ref_SetValue("HeightOffset", float.Parse(args[0]));
        }
    };

    /// <summary>
    /// Fields in order are min, max, start and range, which map to minSensitivity, maxSensitivity,
    /// beginScreenPercent and sensitivityRangeInScreenPercent.
    /// </summary>
    readonly ReadAndWriteFunc SetLookSensitivityXFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            var touchScreenInput = Driver.singleton.mViewGame.Input.TouchInput;
            // Without touch input the read gives an empty array and the write does nothing.
            if (touchScreenInput == null)
            {
                return new string[0];
            }
            return new[] { touchScreenInput.Ref_GetValue("minSensitivity").ToString(), touchScreenInput.Ref_GetValue("maxSensitivity").ToString(), touchScreenInput.Ref_GetValue("beginScreenPercent").ToString(), touchScreenInput.Ref_GetValue("sensitivityRangeInScreenPercent").ToString() };
        },
        WriteFunc = args =>
        {
            var touchScreenInput = Driver.singleton.mViewGame.Input.TouchInput;
            if (touchScreenInput == null)
            {
                return;
            }
            
            touchScreenInput.Ref_SetValue("minSensitivity", float.Parse(args[0]));
            touchScreenInput.Ref_SetValue("maxSensitivity", float.Parse(args[1]));
            touchScreenInput.Ref_SetValue("beginScreenPercent", float.Parse(args[2]));
            touchScreenInput.Ref_SetValue("sensitivityRangeInScreenPercent", float.Parse(args[3]));
        }
    };
    /// <summary>
    /// A single field mapped to the touch input's ySensitivity, with the same null guard as the
    /// horizontal version.
    /// </summary>
    readonly ReadAndWriteFunc SetLookSensitivityYFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            var touchScreenInput = Driver.singleton.mViewGame.Input.TouchInput;
            if (touchScreenInput == null)
            {
                return new string[0];
            }
            return new[] { touchScreenInput.Ref_GetValue("ySensitivity").ToString() };
        },
        WriteFunc = args =>
        {
            var touchScreenInput = Driver.singleton.mViewGame.Input.TouchInput;
            if (touchScreenInput == null)
            {
                return;
            }
            touchScreenInput.Ref_SetValue("ySensitivity", float.Parse(args[0]));
        }
    };

    /// <summary>
    /// Reads and writes Application.targetFrameRate as an int.
    /// </summary>
    readonly ReadAndWriteFunc TargetFrameFunc = new ReadAndWriteFunc()
    {
        ReadFunc = () =>
        {
            return new[] { Application.targetFrameRate.ToString() };
        },
        WriteFunc = args =>
        {
            Application.targetFrameRate = int.Parse(args[0]);
        }
    };

        #endregion

    #region 公共函数
    /// <summary>
    /// Reflects the static visibility flag, which the hotkey, the GM button, the close button, Show
    /// and Hide all change.
    /// </summary>
    public static bool IsShow
    {
        get { return mShow; }
    }

    public static bool IsActive
    {
        get { return _singleton != null; }
    }

    public static GMPanel singletion
    {
        get { return _singleton; }
    }

    /// <summary>
    /// Always marks the panel as shown, but adds the component only the first time, so later calls
    /// ignore parent.
    /// </summary>
    public static void Show(GameObject parent)
    {
        mShow = true;
        if (_singleton == null)
        {
            _singleton = parent.AddComponent<GMPanel>();
        }
    }

    /// <summary>
    /// Only clears the flag; the component and its item tree stay alive.
    /// </summary>
    public static void Hide()
    {
        mShow = false;
    }
    #endregion

    /// <summary>
    /// Sets up the tree and state before AddGMItems, which needs mRootNode, and requires an active
    /// object named "EventSystem" in the scene.
    /// </summary>
    void Awake()
    {
        mRootNode = new GMNode();
        mCurPath = new StringBuilder();
        mCurNode = mRootNode;
        SetCurResult("");
        mNodeStack = new List<GMNode>();

        mEventSystem = GameObject.Find("EventSystem").GetComponent<EventSystem>();

        AddGMItems();
    }

    /// <summary>
    /// Backquote flips visibility and shows and frees the cursor when opening, or hides and locks
    /// it when closing.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            mShow = !mShow;

            if (mShow && !Cursor.visible)
            {
                Cursor.visible = true;
                Cursor.lockState = CursorLockMode.None;
            }
            else if (!mShow && Cursor.visible)
            {
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
    }

    /// <summary>
    /// The buff overlay is drawn before the password check, so it appears even while the keypad is
    /// up.
    /// </summary>
    void OnGUI()
    {
        UpdateBuffInfo();

        // Scales the GUI by dpi over 160 when that ratio reaches 1.1, so a 320 dpi screen draws at
        // 2x; a zero dpi from an unknown screen leaves it unscaled.
        var dpi = Screen.dpi / 160f;
        if (dpi >= 1.1f)
        {
            GUI.matrix = Matrix4x4.Scale(new Vector3(dpi, dpi, dpi));
        }
        if (!CheckPassword())
        {
            return;
        }
        // The small GM button always reopens the window once the keypad has been passed.
        if (GUI.Button(new Rect(20, 100, 50, 30), "GM"))
        {
            mShow = true;
        }

        // When hidden, the scene's UI input is restored and nothing more is drawn.
        if (!mShow)
        {
            if (!mEventSystem.enabled)
            {
                mEventSystem.enabled = true;
            }
            return;
        }
        InitStyle();
        if (mEventSystem.enabled)
        {
            mEventSystem.enabled = false;
        }

        // GUILayout.Window returns the dragged rectangle, so storing it keeps the window where the
        // user left it.
        mWinRect = GUILayout.Window(mWinId, mWinRect, WinFunc, mTitle);
        GUI.Box(mWinRect, "");
    }

    //密码键盘，验证通过后才显示GM面板
    bool CheckPassword()
    {
        // Once the stored CRC matches, the keypad is skipped for the rest of the session.
        if (m_passwordCRC == "<GM_PASSWORD_CRC>")
        {
            return true;
        }

        // While locked, the scene's UI input stays off and OnGUI returns before re-enabling it.
        if (mEventSystem.enabled)
        {
            mEventSystem.enabled = false;
        }

        var keyRows = new[]
        {
            new[] { "7", "8", "9" },
            new[] { "4", "5", "6" },
            new[] { "1", "2", "3" },
            new[] { "0", "Clear", "Enter" },
        };

        for (var row = 0; row < keyRows.Length; row++)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Space(120);
            for (var col = 0; col < keyRows[row].Length; col++)
            {
                var key = keyRows[row][col];
                if (!GUILayout.Button(key, GUILayout.Height(80), GUILayout.Width(80)))
                {
                    continue;
                }

                if (key == "Clear")
                {
                    m_password = "";
                }
                else if (key == "Enter")
                {
                    // Enter hashes the typed digits as UTF-8 with CRC32 and clears the entry; the
                    // next OnGUI pass compares the result.
                    m_passwordCRC = Util.CRC32String(Encoding.UTF8.GetBytes(m_password));
                    m_password = "";
                }
                else
                {
                    // Digits are appended with no length limit until Clear or Enter.
                    m_password += key;
                }
            }
            GUILayout.EndHorizontal();
        }
        return false;
    }

    /// <summary>
    /// Draws a label near each listed actor with a body, showing the player name, survivor afk and
    /// found values, and one line per buff with id, remaining time, name and an inactive mark. It
    /// drops the list when no actor has a body.
    /// </summary>
    void UpdateBuffInfo()
    {
        if (mObjList == null)
        {
            return;
        }

        // Found values come from the local actor's Killer, and 0 is shown when the local player is
        // not a killer.
        var killer = Driver.singleton.mViewGame.MyViewActor.Actor.Killer;
        var allNull = true;

        for (var i = 0; i < mObjList.Count; ++i)
        {
            var viewActor = mObjList[i] as ViewActor;
            if (viewActor == null || viewActor.Body == null)
            {
                continue;
            }
            allNull = false;

            //暂时放在头上，如果需要显示名称，可以在新添一行
            Camera camera = Driver.singleton.mViewGame.SceneCamera.Camera;
            // The anchor sits 2 units above the body and half a unit to the camera's right.
            var sp = camera.WorldToScreenPoint(viewActor.Body.position + new Vector3(0, 2, 0) + 0.5f * camera.transform.right); ;
            // A negative z means the point is behind the camera, so it is skipped.
            if (sp.z < 0)
            {
                continue;
            }

            if (!new Rect(0, 0, Screen.width, Screen.height).Contains(sp))
            {
                continue;
            }

            var content = viewActor.Actor.Player.PlayerName;

            var survivor = viewActor.Actor as Survivor;
            if (survivor != null)
            {
                content += string.Format("(afk值:{0}, 发现值:{1:f1})", survivor.AfkProgress, killer != null ? killer.GetFoundValue(survivor) : 0);
            }

            var buffList = viewActor.Actor.BuffList;
            for (var j = 0; j < buffList.Count; ++j)
            {
                content += string.Format("\n{0}({1}s) {2}{3}", buffList[j].Cfg.Id, buffList[j].RestTime, buffList[j].Cfg.Name, buffList[j].Enabled ? "" : "(未激活)");
            }
            var style = GUI.skin.FindStyle("textField");//由于t_screen用的是fixText字体生成的，这个字体生成的中文会上下挤在一起的情况，所以使用默认字体的样式
            var size = style.CalcSize(new GUIContent(content));
            // Screen y grows upward while GUI y grows downward, hence Screen.height minus sp.y.
            GUI.Label(new Rect(sp.x, Screen.height - sp.y, size.x, size.y), content, style);
        }
        // Only missing actors or bodies count toward clearing; actors that are merely off-screen
        // keep the overlay alive.
        if (allNull)
        {
            mObjList = null;
        }
    }

    /// <summary>
    /// Styles are built lazily from GUI.skin, which is only usable inside OnGUI, and each is
    /// created once.
    /// </summary>
    void InitStyle()
    {
        if (ItemBtnStyle == null)
        {
            ItemBtnStyle = new GUIStyle(GUI.skin.button);
            ItemBtnStyle.alignment = TextAnchor.MiddleLeft;
            ItemBtnStyle.fixedHeight = ITEM_HEIGHT;
            ItemBtnStyle.margin.top = 1;
            ItemBtnStyle.margin.bottom = 1;
        }
        if (ItemInputStyle == null)
        {
            ItemInputStyle = new GUIStyle(GUI.skin.textField);
            ItemInputStyle.alignment = TextAnchor.MiddleLeft;
            ItemInputStyle.fixedHeight = ITEM_HEIGHT;
            ItemInputStyle.margin.top = 1;
            ItemInputStyle.margin.bottom = 1;
            ItemInputStyle.stretchWidth = false;
        }
        if (ItemToggleStyle == null)
        {
            ItemToggleStyle = new GUIStyle(GUI.skin.label);
            ItemToggleStyle.alignment = TextAnchor.MiddleCenter;
            ItemToggleStyle.fixedHeight = ITEM_HEIGHT;
            ItemToggleStyle.fixedWidth = 70f;
            ItemToggleStyle.fontSize = 25;
            ItemToggleStyle.margin.top = 1;
            ItemToggleStyle.margin.bottom = 1;
        }
        if (ItemRadioButtonStyle == null)
        {
            ItemRadioButtonStyle = new GUIStyle(GUI.skin.button);
            ItemRadioButtonStyle.onNormal.textColor = Color.green;
            ItemRadioButtonStyle.onActive.textColor = Color.green;
            ItemRadioButtonStyle.onHover.textColor = Color.green;
        }
    }

    /// <summary>
    /// Draws the up and close buttons, the path label, the child folders, and then each item by
    /// type. Input edits are written back into itemDefaultInputs every frame so they persist and
    /// become the arguments.
    /// </summary>
    void WinFunc(int id)
    {
        const float BTN_HEIGHT = ITEM_HEIGHT;

        GUILayout.BeginHorizontal();
        // The up button is greyed out at the root.
        GUI.enabled = mNodeStack.Count > 0;
        GUI.color = Color.green;

        if (GUILayout.Button("向上", GUILayout.Height(BTN_HEIGHT)) && mNodeStack.Count > 0)
        {
            var lastIndex = mNodeStack.Count - 1;
            mCurNode = mNodeStack[lastIndex];
            mNodeStack.RemoveAt(lastIndex);
        }

        GUI.color = Color.white;
        GUI.enabled = true;

        if (GUILayout.Button("X", GUILayout.Width(BTN_HEIGHT), GUILayout.Height(BTN_HEIGHT)))
        {
            mShow = false;
        }

        GUILayout.EndHorizontal();

        mCurPath.Length = 0;
        mCurPath.Append("当前路径:");

        // Index 0 is the root, which has no name to show, so the path starts at the second entry
        // and ends with the current node; for example, root, GM and 单人模式 give "【GM】/【单人模式】/".
        for (var i = 1; i < mNodeStack.Count; ++i)
        {
            mCurPath.Append("【" + mNodeStack[i].name + "】/");
        }

        if (mNodeStack.Count > 0)
        {
            mCurPath.Append("【" + mCurNode.name + "】/");
        }

        GUILayout.Label(mCurPath.ToString(), GUILayout.Height(20));

        mScrollPos = GUILayout.BeginScrollView(mScrollPos);
        //子节点
        List<GMNode> children = mCurNode.children;
        GUI.backgroundColor = Color.yellow;

        for (var i = 0; i < children.Count; ++i)
        {
            // Entering a folder pushes the current node so the up button can return to it.
            if (GUILayout.Button(children[i].name + "/...", ItemBtnStyle))
            {
                mNodeStack.Add(mCurNode);
                mCurNode = children[i];
            }
        }

        var bHBarBegin = false;
        GUI.backgroundColor = Color.white;

        if (mCurNode != null)
        {
            for (var i = 0; i < mCurNode.itemNames.Count; i++)
            {
                var btnName = mCurNode.itemNames[i];
                // A horizontal row opens at the first flagged item and closes after the next
                // unflagged one, as handled at the end of the loop.
                if (!bHBarBegin && mCurNode.itemHorizontals[i])
                {
                    bHBarBegin = true;
                    GUILayout.BeginHorizontal();
                }
                switch (mCurNode.itemTypes[i])
                {
                    case GMItemType.BUTTON:
                        if (GUILayout.Button(btnName, ItemBtnStyle))
                        {
                            mCurNode.Execute(i);
                        }
                        break;
                    case GMItemType.BUTTON_INPUT:
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(btnName, ItemBtnStyle))
                        {
                            mCurNode.Execute(i);
                        }
                        // Each space-separated token must contain ':'; only the text before and
                        // the text after the first ':' are kept, so "次数:1" becomes the label "次数"
                        // with the field value "1".
                        var items = mCurNode.itemDefaultInputs[i].Split(' ');
                        for (var j = 0; j < items.Length; j++)
                        {
                            var tmp = items[j].Split(':');
                            GUILayout.Label(tmp[0], GUILayout.ExpandWidth(false));
                            items[j] = tmp[0] + ":" + GUILayout.TextField(tmp[1], ItemInputStyle, GUILayout.MinWidth(20));
                        }
                        mCurNode.itemDefaultInputs[i] = String.Join(" ", items);
                        if (mCurNode.mFuncs[i].ReadFunc != null)
                        {
                            if (GUILayout.Button("读取", ItemBtnStyle, GUILayout.ExpandWidth(false)))
                            {
                                mCurNode.ReadInput(i);
                            }
                        }
                        GUILayout.EndHorizontal();
                        break;
                    case GMItemType.TOGGLE:
                        // The value is read back from the game each frame, so the display follows
                        // changes made elsewhere.
                        mCurNode.ReadToggle(i);
                        var val = mCurNode.itemDefaultInputs[i] == "true";
                        GUILayout.BeginHorizontal();
                        if (GUILayout.Button(btnName, ItemBtnStyle))
                        {
                            // The stored text is flipped before Execute so the write receives the
                            // new value.
                            mCurNode.itemDefaultInputs[i] = !val ? "true" : "false";
                            mCurNode.Execute(i);
                        }
                        GUI.color = val ? Color.green : Color.red;
                        GUILayout.Label(val ? "开" : "关", ItemToggleStyle);
                        GUI.color = Color.white;
                        GUILayout.EndHorizontal();
                        break;
                    case GMItemType.RADIO_BUTTON:
                        mCurNode.ReadRadioButton(i);
                        GUILayout.Label(btnName + "：");
                        GUILayout.BeginHorizontal();
                        // Eight choices per row; Execute runs only when the selection actually
                        // changes, with the chosen item's value.
                        var newIndex = GUILayout.SelectionGrid(mCurNode.itemRadioSelects[i], mCurNode.itemRadioLabels[i], 8, ItemRadioButtonStyle);
                        if (mCurNode.itemRadioSelects[i] != newIndex)
                        {
                            mCurNode.Execute(i, mCurNode.itemRadioItems[i][newIndex]);
                        }
                        mCurNode.itemRadioSelects[i] = newIndex;
                        GUILayout.EndHorizontal();
                        break;
                    case GMItemType.SPLIT:
                        GUILayout.Label("----------------------------------------------------------------------------------------------------------", GUILayout.Height(ITEM_HEIGHT / 2));
                        break;
                    default:
                        // An unknown item type throws here.
                        throw new ArgumentOutOfRangeException();
                }

                //当输入内容填完水平条目且需要结束时
                if (bHBarBegin && !mCurNode.itemHorizontals[i])
                {
                    bHBarBegin = false;
                    GUILayout.EndHorizontal();
                }
            }
        }

        GUILayout.EndScrollView();

        // After Awake, SetCurResult always leaves at least the time stamp, so this label is always
        // shown.
        if (mCurResult.Length > 0)
        {
            GUILayout.Label(mCurResult);
        }
        GUI.DragWindow(mDragAreaRect);

    }

    /// <summary>
    /// Every result starts with a time stamp, so repeated identical messages can still be told
    /// apart.
    /// </summary>
    void SetCurResult(String val)
    {
        mCurResult = "[" + DateTime.Now.ToString("HH:mm:ss") + "] ";
        if (!String.IsNullOrEmpty(val))
        {
            mCurResult += val;
        }
    }

    /// <summary>
    /// Every segment but the last becomes a folder created on demand, and the last names the item.
    /// For example, "测试/参数调整/转向操作间隔" creates 测试 and 参数调整 and adds 转向操作间隔. A button whose default
    /// input contains ':' becomes an input row.
    /// </summary>
    void AddItemCore(String path, String defaultInput, ReadAndWriteFunc func, GMItemType type, int defaultSelect = 0, bool horizontal = false)
    {
        var items = path.Split('/');

        var node = mRootNode;
        for (int i = 0, imax = items.Length - 1; i < imax; i++)
        {
            node = node.AddChildIfNeed(items[i]);
        }

        if (type == GMItemType.BUTTON && defaultInput.IndexOf(':') != -1)
        {
            type = GMItemType.BUTTON_INPUT;
        }
        node.AddItem(items[items.Length - 1], defaultInput, func, type, defaultSelect, horizontal);
    }

    void AddItemButton(String path, String defaultInput, Action<String[]> writefunc, bool horizontal = false)
    {
        // Button-only items carry no ReadFunc, so WinFunc shows no read button for them.
        var item = new ReadAndWriteFunc() { WriteFunc = writefunc };
        AddItemCore(path, defaultInput, item, GMItemType.BUTTON, 0, horizontal);
    }

    void AddItemButton(String path, String defaultInput, ReadAndWriteFunc func, bool horizontal = false)
    {
        AddItemCore(path, defaultInput, func, GMItemType.BUTTON, 0, horizontal);
    }

    /// <summary>
    /// ReadFunc supplies field values for the read button or the toggle display, and WriteFunc
    /// receives the arguments when an item executes.
    /// </summary>
    public class ReadAndWriteFunc
    {
        public Func<String[]> ReadFunc;
        public Action<String[]> WriteFunc;
    }

    /// <summary>
    /// Adapts a bool pair to the string-based pair, using "true" and "false" as the stored values
    /// that WinFunc compares against.
    /// </summary>
    void AddItemToggle(String path, String defaultInput, ToggleFunc func, bool horizontal = false)
    {
        var item = new ReadAndWriteFunc()
        {
            ReadFunc = () => { return new[] { func.ReadFunc.Invoke() ? "true" : "false" }; },
            WriteFunc = args => { func.WriteFunc.Invoke(Boolean.Parse(args[0])); }
        };
        AddItemCore(path, defaultInput, item, GMItemType.TOGGLE, 0, horizontal);
    }

    private class ToggleFunc
    {
        public Func<bool> ReadFunc;
        public Action<bool> WriteFunc;
    }
    /// <summary>
    /// Hides the base fields with game-view versions; the constructor installs base delegates that
    /// forward to them.
    /// </summary>
    private class ViewGameToggleFunc : ToggleFunc
    {
        public new Func<ViewGame, bool> ReadFunc;
        public new Action<ViewGame, bool> WriteFunc;

        public ViewGameToggleFunc()
        {
            // The lambdas read the derived fields when called, so the values set by the object
            // initializer, which runs after this constructor, are the ones used; without a game
            // view the read is false.
            Func<bool> rfunc = () => Driver.singleton.mViewGame != null &&  ReadFunc(Driver.singleton.mViewGame);
            base.ReadFunc = rfunc;
            Action<bool> wfunc = arg =>
            {
                if (Driver.singleton.mViewGame != null)
                {
                    // Writes are dropped while no game view exists.
                    WriteFunc(Driver.singleton.mViewGame, arg);
                }
            };
            base.WriteFunc = wfunc;
        }
    }

    void AddItemRadio(String path, String defaultInput, Action<String[]> writefunc, int defaultSelect)
    {
        // Radio items carry no ReadFunc; WinFunc calls ReadRadioButton on the node every frame
        // instead.
        var item = new ReadAndWriteFunc() { WriteFunc = writefunc };
        AddItemCore(path, defaultInput, item, GMItemType.RADIO_BUTTON, defaultSelect);
    }

    void AddItemSplit(String path)
    {
        // Split items have no function, so they must never be executed.
        AddItemCore(path, "", null, GMItemType.SPLIT);
    }

    /// <summary>
    /// Walks the folder segments and stops if one is missing. It removes the last segment as a
    /// folder if one exists, and otherwise as an item in that folder.
    /// </summary>
    void RemoveItemOrDir(String path)
    {
        var items = path.Split('/');

        var node = mRootNode;
        for (int i = 0, imax = items.Length - 1; i < imax; i++)
        {
            node = node.GetChild(items[i]);
            if (node == null)
            {
                break;
            }
        }

        if (node != null && node.RemoveChildIfHas(items[items.Length - 1]) == null)
        {
            node.RemoveItem(items[items.Length - 1]);
        }
    }

    /// <summary>
    /// After a folder is rebuilt, mCurNode may still point at the removed copy, so it is rebound to
    /// the parent's child with the same name. At the root, or with no match, it is left unchanged.
    /// </summary>
    void RefreshCurNode()
    {
        if (mNodeStack.Count <= 0)
        {
            return;
        }
        var upNode = mNodeStack[mNodeStack.Count - 1];
        for (var i = 0; i < upNode.children.Count; i++)
        {
            if (upNode.children[i].name != mCurNode.name)
            {
                continue;
            }
            mCurNode = upNode.children[i];
            return;
        }
    }
}
