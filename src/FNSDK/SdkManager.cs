/*
 * Wraps a native game SDK in one persistent singleton component. Init creates that component once.
 * InitCore then reads platform and device info, hooks debug logging and the login-state callback,
 * builds the SDKClient and sets up crash reporting. Public methods call either the static
 * FNSDKApi/FNSDK entry points or the mSdkClient instance, and most return early or return a
 * default when mEnable is false. Login results arrive through the registered callback and are
 * stored in mFnParam, while server verification fills mFnUser. Voice messages run a convert,
 * recognize and upload pipeline whose flags and start time are shared fields watched by Update,
 * and playback tracks one pending completion callback and timer.
 */
using UnityEngine;
using System.IO;
using FNSDK.Platform;
using Thrift.Protocol;
using DG.Tweening;

namespace FNSDK
{
    public class SdkManager : SingletonMonoBehaviour<SdkManager>
    {
        // 当sdk与配置不匹配 或 sdk被陷阱注入攻击时， 取消蜂鸟sdk的逻辑
        private bool mEnable = true;

        private bool mDebug = true;                                                 // SDK调试打印
        /// <summary>
        /// Static so the guard in Init holds for the whole process, even before any instance
        /// exists.
        /// </summary>
        private static bool mInit = false;

        /// <summary>
        /// Created in InitClient and stays null when InitCore is skipped, which is why the methods
        /// that use it check mEnable first.
        /// </summary>
        private SDK.SDKClient mSdkClient;

        /// <summary>
        /// Replaced by the SDK's own object in InitCore; this default instance only covers reads
        /// made before that.
        /// </summary>
        private PlatformInfo mPlatInfo = new PlatformInfo();
        public bool Enable { get { return mEnable;} }
        public PlatformInfo PlatformInfo { get { return mPlatInfo; } }

        private DeviceInfo mDeviceInfo = new DeviceInfo();
        public DeviceInfo DeviceInfo { get { return mDeviceInfo; } }

        private FNParam mFnParam = new FNParam();
        public FNParam FnParam { get { return mFnParam; } }

        /// <summary>
        /// Set only by a successful DoOauthResult and cleared by ClearLogin or a failed
        /// verification; IsFnLoginVerify and DoPay read it.
        /// </summary>
        private FNUser mFnUser;
        public FNUser FnUser { get { return mFnUser; } }

        public bool IsLogoutVisible
        {
            get { return FNSDKApi<FNSDKClient>.isSupport("logout"); }
        }

        /// <summary>
        /// True when either switchUser or logout is supported, matching the fallback used by
        /// SwitchUser.
        /// </summary>
        public bool IsSwitchUserVisible
        {
            get { return FNSDKApi<FNSDKClient>.isSupport("switchUser") || FNSDKApi<FNSDKClient>.isSupport("logout"); }
        }

        /// <summary>
        /// Fixed file names: the PCM file is the input of pcm2amr and the AMR file is its output,
        /// which recognition and upload both read. Because the names are fixed, a second run would
        /// overwrite the first one's files, and mSpeechProcessing prevents that.
        /// </summary>
        public static readonly string SPEECH_RECORD_PCM_PATH = UpdateWorker.SdRootPath + "speech_record.pcm";
        public static readonly string SPEECH_RECORD_AMR_PATH = UpdateWorker.SdRootPath + "speech_record.amr";

        public static void Init()
        {
            // Repeated calls return here, so no second SdkManager object is created.
            if (mInit)
                return;

            mInit = true;
            // This GameObject name is also the callback target given to the client in InitClient,
            // so keep the two identical.
            GameObject root = new GameObject("SdkManager");
            root.AddComponent<SdkManager>();
            DontDestroyOnLoad(root);

            if (SdkManager.Instance.Enable)
                SdkManager.Instance.InitCore();
        }

        private void InitCore()
        {
            // Platform info must be loaded before InitBugly, which reads its fnpid.
            mPlatInfo = (PlatformInfo)FNSDKApi<FNSDKClient>.invoke("getPlatformInfo");
            mDeviceInfo = (DeviceInfo)FNSDKApi<FNSDKClient>.invoke("getDeviceInfo");

            // The login-state callback is registered once here, so every later login, switch or
            // logout result is routed to DoLoginSucc, DoSwitchSucc or ClearLogin.
            SetCallBackDebug();
            SetCallbackLoginState();

            InitClient();
            InitBugly();
        }

        private void InitBugly()
        {
            if (!mEnable)
                return;
            
            BuglyAgent.ConfigDebugMode(false);
            // The platform id and the game version go into the default report settings; no user is
            // set here, and BuglySetUser adds one later.
            BuglyAgent.ConfigDefault(mPlatInfo.fnpid, Global.currentVersion, null, 10000);
            BuglyAgent.ConfigAutoReportLogLevel(LogSeverity.LogError);
            BuglyAgent.ConfigAutoQuitApplication(false);
            BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID");

            // If initialization did not take effect, the exception handler is switched on
            // directly.
            if (!BuglyAgent.IsInitialized)
            {
                BuglyAgent.EnableExceptionHandler();
            }
        }

        public void BuglySetUser(string user)
        {
            BuglyAgent.SetUserId(user);
        }

        // 是否支持一个API
        public bool IsSupport(string apiName)
        {
            if (!mEnable)
                return false;
            
            // Unlike the Is*Visible properties, this asks the client instance rather than
            // FNSDKApi, and it returns false while disabled.
            return mSdkClient.isSupport(apiName);
        }

        // 登录
        public void Login()
        {
            if (!mEnable)
                return;
            FNSDKApi<FNSDKClient>.invoke("login");
        }

        // 切换账号
        public void SwitchUser()
        {
            if (!mEnable)
                return;

            // Without native switchUser support, a switch is done as logout followed by login; if
            // neither is supported, the call only logs.
            if (!FNSDKApi<FNSDKClient>.isSupport("switchUser"))
            {
                if (FNSDKApi<FNSDKClient>.isSupport("logout"))
                {
                    FNSDKApi<FNSDKClient>.invoke("logout");
                    FNSDKApi<FNSDKClient>.invoke("login");
                }
                else
                {
                    Log("操作取消，不支持切换帐号功能");
                }

                return;
            }

            FNSDKApi<FNSDKClient>.invoke("switchUser");
        }

        // 登出
        public void Logout()
        {
            if (!mEnable)
                return;
            
            if (FNSDKApi<FNSDKClient>.isSupport("logout"))
            {
                FNSDKApi<FNSDKClient>.invoke("logout");
            }
            else
            {
                Log("操作取消，不支持注销功能");
            }
        }

        //加入QQ群实现
        public void JoinQQGroupNative(string groupKey)
        {
            // IsSupport is false while disabled, so a disabled SDK shows the no-function notice
            // instead of calling the native side.
            if (IsSupport("OpenQQ"))
            {
                // The native call answers with a string; only the exact text "false" counts as
                // failure, and any other reply is taken as success.
                if (mSdkClient.invoke("joinQQGroupNative", groupKey) == "false")
                    TipsManager.Instance.showTips("未安装手机QQ或安装的版本不支持");
            }
            else
            {
                UIManager.ShowNoThisFunc();
            }
        }

        //联系QQ实现
        public void OpenQQContacterNative(string qqNumber)
        {
            if (IsSupport("OpenQQ"))
            {
                if (mSdkClient.invoke("openQQContacterNative", qqNumber) == "false")
                    TipsManager.Instance.showTips("未安装手机QQ或安装的版本不支持");
            }
            else
            {
                UIManager.ShowNoThisFunc();
            }
        }

        //加入QQ群实现
        public void OpenQQGroupNative(string groupNumber)
        {
            if (IsSupport("OpenQQ"))
            {
                if (mSdkClient.invoke("openQQGroupNative", groupNumber) == "false")
                    TipsManager.Instance.showTips("未安装手机QQ或安装的版本不支持");
            }
            else
            {
                UIManager.ShowNoThisFunc();
            }
        }

        // 选择图片
        public void SelectPic()
        {
            if (!mEnable)
                return;
            
            mSdkClient.call("selectPic");
        }

        // 图片裁剪
        public void CropPic(string inputPath, string outputPath, int aspectW = 1, int aspectH = 1, int width = 0, int height = 0)
        {
            if (!mEnable)
                return;
            
            mSdkClient.call("cropPic", inputPath, outputPath, aspectW, aspectH, width, height);
        }

        // 上传图片
        public void UploadPic(string path)
        {
            if (!mEnable)
                return;
            
            mSdkClient.call("uploadPic", path);
        }

        // 4399京-账号设置
        public void JmAccountSetting()
        {
            if (!mEnable)
                return;
            
            SpecialApi4399jm.ShowAccountSetting((code, msg, dataStr) =>
            {
                FNParam param = dataStr;
                // Only code 5 is handled here; the bound phone number is read from the result data
                // under a fixed key and is only logged.
                if (code == 5)
                {
                    // 绑定的手机号;
                    string bindInfo = param.get("4399_param_get_bindinfo");
                    Log("帐号成功绑定手机： " + bindInfo);
                }
            });
        }

        // 是否已经登陆
        public bool IsFnLogin()
        {
            // A login counts as present once the stored login parameters carry a non-empty ext
            // value; after ClearLogin the null check makes this false.
            return mFnParam != null && !string.IsNullOrEmpty(mFnParam["ext"]);
        }

        // 是否验证成功
        public bool IsFnLoginVerify()
        {
            return mFnUser != null && mFnUser.IsAvail();
        }

        // 清除登录数据
        public void ClearLogin()
        {
            // FnParam returns null from here until the next login or switch callback, so callers
            // of that property must handle null.
            mFnParam = null;
            mFnUser = null;
        }

        public string GetRecentLoginServer()
        {
            if (!mEnable)
                return null;
            return mSdkClient.invoke("GetRecentLoginServer");
        }

        public void SetRecentLoginServer(string serverIdList)
        {
            if (!mEnable)
                return;
            mSdkClient.call("SetRecentLoginServer", serverIdList);
        }

        /// <summary>
        /// True from StartProcessSpeech until CheckProcessSpeechSuccess or StopProcessSpeech runs;
        /// while it is true, a second pipeline is refused.
        /// </summary>
        private bool mSpeechProcessing;
        public bool SpeechProcessing { get { return mSpeechProcessing; } }
        /// <summary>
        /// A value of -1 means no pipeline is running, which turns off the timeout check in Update.
        /// </summary>
        private float mSpeechProcessStartTime = -1f;        // 开始语音处理的时间
        private float mSpeechProcessTimeout = 15f;          // 语音处理超时为15s

        private float mAudioTime;                           // 语音时长

        /// <summary>
        /// Both flags must be true before the chat message is dispatched, and recognition and
        /// upload may finish in either order.
        /// </summary>
        private bool mSpeechRecognizeCompleted;             // 语音识别完成
        private bool mSpeechUploadCompleted;                // 语音上传完成
        private string mSpeechRecognizedText;               // 语音识别出来的文本
        private string mSpeechUploadedVcode;                // 上传后服务器返回的维一码

        /// <summary>
        /// 开始处理语音，调用此方法后，会开始一个流程：
        ///     1、将pcm格式语音转换为amr格式
        ///     2、调用百度的SDK识别amr文件为文本
        ///     3、将amr文件传给后端换一个vcode，以后其他玩家就可以用这个vcode来下载这段语音
        /// </summary>
        /// <param name="audioTime"> 音频时长，单位为秒 </param>
        public void StartProcessSpeech(float audioTime)
        {
            if (!mEnable)
                return;
            
            if (mSpeechProcessing)
            {
                TipsManager.Instance.showTips("已经开始了一个语音处理流程");
                return;
            }

            // Per-run state is reset before starting, and setting the start time arms the timeout
            // that Update checks.
            mAudioTime = audioTime;
            mSpeechRecognizeCompleted = false;
            mSpeechUploadCompleted = false;
            mSpeechRecognizedText = "";
            mSpeechProcessing = true;
            mSpeechProcessStartTime = Time.time;

            SwitchPcm2Amr();
        }

        // 1 语音格式转换
        private void SwitchPcm2Amr()
        {
            if (!mEnable)
                return;
            mSdkClient.call("pcm2amr", SPEECH_RECORD_PCM_PATH, SPEECH_RECORD_AMR_PATH);
        }

        /// <summary>
        /// Receives the conversion result. A null or empty message means success; any other text
        /// aborts the pipeline and is shown as the tip.
        /// </summary>
        private void AudioSwitchComplete(string errorMsg)
        {
            CallBackLog("AudioSwitchComplete", errorMsg);
            if (!string.IsNullOrEmpty(errorMsg))
            {
                StopProcessSpeech(errorMsg);
            }
            else
            {
                // 2 语音转文字
                if (GlobalConfig.tSwitch.voice_translate)
                {
                    Log("SpeechToText");
                    // This only starts recognition; the upload below begins right away, so the two
                    // run in parallel and CheckProcessSpeechSuccess joins them.
                    bool succ = BaiduVoiceProxy.Instance.SpeechToText(SPEECH_RECORD_AMR_PATH, OnSpeechRecognize);
                    if (!succ)
                        StopProcessSpeech("请等待上一个语音识别进程结束");
                }
                else
                {
                    mSpeechRecognizedText = "";
                    mSpeechRecognizeCompleted = true;
                }
                // 3 语音上传
                UploadSpeech();
            }
        }

        // 识别回调
        private void OnSpeechRecognize(RecognitionState state, string text)
        {
            Log(string.Format("OnSpeechRecognize {0} 文本:[{1}]", state, text));

            // A Success state with empty text is treated as silence and aborts the pipeline; any
            // state other than Success or Failure is reported as an exception.
            if (state == RecognitionState.Success)
            {
                if (string.IsNullOrEmpty(text))
                {
                    StopProcessSpeech("没听到你说话，贴近手机说话效果更好");
                }
                else
                {
                    mSpeechRecognizedText = text;
                    mSpeechRecognizeCompleted = true;
                    CheckProcessSpeechSuccess();
                }
            }
            else if (state == RecognitionState.Failure)
            {
                StopProcessSpeech("语音识别错误：" + text);
            }
            else
            {
                StopProcessSpeech("语音识别异常：" + text);
            }
        }

        private void UploadSpeech()
        {
            if (!mEnable)
                return;
            // The request names the current role and server together with the converted AMR file.
            FNParam param = new FNParam();
            param.put("roleId", PlayerSystem.roleId.ToString());
            param.put("serverId", ConnectToServer.serverId);
            param.put("voicePath", SPEECH_RECORD_AMR_PATH);

            FNSDK.invoke("uploadVoice", param, delegate(int code, string msg, string dataStr)
            {
                // 语音上传成功
                if (FNCode.isSucc(code))
                {
                    FNParam result = dataStr;
                    // The vcode is stored before the upload flag is set, so
                    // CheckProcessSpeechSuccess always has it when it dispatches.
                    string vcode = result.get("vcode");
                    mSpeechUploadedVcode = vcode;
                    mSpeechUploadCompleted = true;
                    CheckProcessSpeechSuccess();
                }
                // 语音上传失败
                else
                {
                    StopProcessSpeech("语音文件上传失败");
                }
            });
        }

        // 当识别成功和上传成功之后，才算流程完成
        private void CheckProcessSpeechSuccess()
        {
            // Called by both completion paths, it dispatches only on the second one. For example,
            // recognition done at 1.2 s and upload done at 2.0 s dispatch at 2.0 s. Resetting the
            // start time to -1 also disarms the timeout.
            if (mSpeechRecognizeCompleted && mSpeechUploadCompleted)
            {
                mSpeechProcessing = false;
                mSpeechProcessStartTime = -1f;
                GameDispatcher.Dispatch<string, string, float>("UI_PANEL_CHAT_SEND_MSG", mSpeechRecognizedText, mSpeechUploadedVcode, mAudioTime);
            }
        }

        /// <summary>
        /// Shared abort path for every failure and for the timeout: it clears the running flag,
        /// disarms the timeout, shows msg and hides the recording panel.
        /// </summary>
        private void StopProcessSpeech(string msg)
        {
            mSpeechProcessing = false;
            mSpeechProcessStartTime = -1f;
            TipsManager.Instance.showTips(msg);
            UIManager.HidePanel<PanelVoiceRecord>();
        }

        private void Update()
        {
            // Runs every frame. For example, a run started at 100.0 s is aborted on the first
            // frame after 115.0 s. StopProcessSpeech sets the start time to -1, so the timeout
            // fires only once per run.
            if (mSpeechProcessStartTime > 0f && Time.time - mSpeechProcessStartTime > mSpeechProcessTimeout)
            {
                StopProcessSpeech("语音处理流程超时(" + mSpeechProcessTimeout + "s)");
            }
        }

        /// <summary>
        /// 根据vcode从本地或服务器下载语音，并开始播放
        /// </summary>
        /// <param name="vcode"> 语音的vcode </param>
        /// <param name="beginPlayCallBack">语音下载完成后，开始播放时调用此回调</param>
        /// <param name="audioTime">语音的时长</param>
        /// <param name="playCompletedCallBack">语音播放结束后调用此回调</param>
        /// <returns>如果需要下载，则返回true，否则返回false</returns>
        public bool LoadAndPlaySpeech(string vcode, System.Action<bool> beginPlayCallBack, float audioTime, System.Action playCompletedCallBack)
        {
            if (!mEnable)
                return false;

            // Clips are cached as Speech/<vcode>.amr under the update root; vcode "abc" gives
            // SdRootPath + "Speech/abc.amr", and a clip that already exists there plays from disk.
            string speechDir = UpdateWorker.SdRootPath + "Speech/";
            string savePath = speechDir + vcode + ".amr";

            // A vcode whose resolved path leaves the Speech folder, such as one containing ../, is
            // refused: the start callback gets false and nothing is downloaded.
            if (!IsPathInFolder(speechDir, savePath))
            {
                if (beginPlayCallBack != null)
                    beginPlayCallBack(false);
                return false;
            }

            // Background music is muted before playing or downloading; OnPlayCompleted or
            // StopSpeech unmutes it.
            AudioManager.MusicMute = true;
            if (File.Exists(savePath))
            {
                if (beginPlayCallBack != null)
                    beginPlayCallBack(true);
                PlaySpeech(savePath, audioTime, playCompletedCallBack);
                return false;
            }
            else
            {
                FNParam param = new FNParam();
                param.put("vcode", vcode);
                param.put("serverId", ConnectToServer.serverId);
                param.put("savePath", savePath);

                FNSDK.invoke("downloadVoice", param, delegate(int code, string msg, string dataStr)
                {
                    // 语音下载成功
                    if (FNCode.isSucc(code))
                    {
                        if (beginPlayCallBack != null)
                            beginPlayCallBack(true);
                        PlaySpeech(savePath, audioTime, playCompletedCallBack);
                    }
                    // 语音下载失败
                    else
                    {
                        if (beginPlayCallBack != null)
                            beginPlayCallBack(false);
                        // OnPlayCompleted still runs on failure and unmutes the music. This call's
                        // completion callback has not been stored yet, so only an earlier pending
                        // callback fires.
                        OnPlayCompleted();
                    }
                });
                // Returns true only on this download branch; cached playback and refused paths
                // return false.
                return true;
            }
        }

        private static bool IsPathInFolder(string folder, string path)
        {
            try
            {
                string root = Path.GetFullPath(folder);
                string full = Path.GetFullPath(path);
                // Both paths are made absolute first, which resolves .. segments, and are then
                // compared by exact ordinal prefix; any exception from an invalid path gives
                // false.
                return full.StartsWith(root, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private void PlaySpeech(string path, float audioTime, System.Action playCompletedCallBack)
        {
            // A playback that is still pending is told it has finished before the new one replaces
            // it.
            if (mLastPlayCompletedCallBack != null)
                mLastPlayCompletedCallBack();

            mLastPlayCompletedCallBack = playCompletedCallBack;

            // 播放语音
            TimerManager.RemoveTimeOut(mPlaySpeechCompleteTimeId);
            // Completion is timed rather than reported by playback: the timer fires audioTime +
            // 0.5 s later, so a 3.0 s clip ends after 3.5 s. The old timer is removed first, so a
            // replaced clip's timer cannot end the new clip early.
            mPlaySpeechCompleteTimeId = TimerManager.SetTimeOut(audioTime + 0.5f, OnPlayCompleted, false);
            mSdkClient.call("playSpeech", path);
        }

        /// <summary>
        /// Stays 0 while no completion timer is pending.
        /// </summary>
        private int mPlaySpeechCompleteTimeId = 0;             // 播放语音的结束回调的时间ID
        private System.Action mLastPlayCompletedCallBack = null;

        private void OnPlayCompleted()
        {
            // Ends the current playback: it clears the timer id, unmutes the music, then fires and
            // drops the pending callback.
            mPlaySpeechCompleteTimeId = 0;
            AudioManager.MusicMute = false;
            if (mLastPlayCompletedCallBack != null)
                mLastPlayCompletedCallBack();
            mLastPlayCompletedCallBack = null;
        }

        public void StopSpeech()
        {
            if (!mEnable)
                return;
            
            // Stops without calling the completion callback, which stays pending and is called by
            // the next PlaySpeech before that clip starts.
            TimerManager.RemoveTimeOut(mPlaySpeechCompleteTimeId);
            mPlaySpeechCompleteTimeId = 0;
            AudioManager.MusicMute = false;
            mSdkClient.call("stopSpeech");
        }

        // 获取所有进程
        public string GetAllProcessName()
        {
            if (!mEnable)
                return null;
            return mSdkClient.invoke("GetAllProcessName");
        }

        // 获取可用内存
        public string GetFreeMemory()
        {
            if (!mEnable)
                return null;
            return mSdkClient.invoke("GetFreeMemory");
        }

        // 获取已用内存
        public string GetUsedMemory()
        {
            if (!mEnable)
                return null;
            return mSdkClient.invoke("GetUsedMemory");
        }

        // 设备是否内存低下
        public bool IsLowMemory()
        {
            if (!mEnable)
                return false;
            // bool.Parse throws if the native reply is anything other than True or False in any
            // letter case, for example null or an error text.
            return bool.Parse(mSdkClient.invoke("IsLowMemory"));
        }

        private void AndroidSdkSelectPicSuccess(string outputPath)
        {
            GameDispatcher.Dispatch<string>("UI_SELECT_EXTERN_PIC", outputPath);
            CallBackLog("AndroidSdkSelectPicSuccess", outputPath);
        }

        private void AndroidSdkSelectPicFail(string errMsg)
        {
            TipsManager.Instance.showTips("选择图片失败：" + errMsg);
            CallBackLog("AndroidSdkSelectPicFail", errMsg);
        }

        private void AndroidSdkUploadPicSuccess(string jsonString)
        {
            // The result is a JSON object with path and url keys; a missing key becomes an empty
            // string.
            CDict dict = CJsonHelper.Load(jsonString) as CDict;

            string path = dict.Str("path", "");
            string url = dict.Str("url", "");

            GameDispatcher.Dispatch<string, string>("UI_UPLOAD_EXTERN_PIC", path, url);

            CallBackLog("AndroidSdkUploadPicSuccess", string.Format("path: {0}\n url: {1}", path, url));
        }

        private void AndroidSdkUploadPicFail(string errMsg)
        {
            TipsManager.Instance.showTips("上传失败，请选择小于2M的图片");
            CallBackLog("AndroidSdkUploadPicFail", errMsg);
        }

        private void AndroidSdkCropPicSuccess(string jsonString)
        {
            CDict dict = CJsonHelper.Load(jsonString) as CDict;

            string inputPath = dict.Str("inputPath", "");
            string outputPath = dict.Str("outputPath", "");

            GameDispatcher.Dispatch<string, string>("UI_CROP_EXTERN_PIC", inputPath, outputPath);

            CallBackLog("AndroidSdkCropPicSuccess", string.Format("inputPath: {0}\n outputPath: {1}", inputPath, outputPath));
        }

        // 初始化客户端
        private void InitClient()
        {
            mSdkClient = new SDK.SDKClient();
            // The second argument matches the GameObject name created in Init.
            mSdkClient.setCallbackDefault(null, "SdkManager");
        }

        // 注意：调试模式下，实际项目请删除
        private void SetCallBackDebug()
        {
            // Only when mDebug is set, every SDK invoke and every callback is logged through the
            // FNInvoker observers.
            if (!mDebug)
                return;

            // 非安全调用
            FNInvoker.ObserveOnInvoke = (apiName, param) =>
            {
                Log("SDK调用 " + apiName + " " + (string)param);
            };

            FNInvoker.ObserveOnCallback = (apiName, code, msg, data) =>
            {
                Log(apiName + " SDK返回 " + code + ", " + msg);
            };
        }

        // 设置 蜂鸟sdk login状态， 包括责登陆，切换账号，注销
        private void SetCallbackLoginState()
        {
            FNSDK.invoke("setCallbackLoginState", new FNParam(), delegate(int code, string msg, string dataStr)
            {
                // Code 1 means login succeeded and code 3 means the account was switched. Codes -1
                // and -2 clear the stored login, and code 5 clears it and returns to the login
                // screen. Other codes are ignored.
                switch (code)
                {
                    case 1:
                        DoLoginSucc(dataStr);
                        break;
                    case 3:
                        DoSwitchSucc(dataStr);
                        break;
                    case -1:
                    case -2:
                        ClearLogin();
                        break;
                    case 5:
                        ClearLogin();
                        Driver.singleton.ReturnToLogin(PanelHall.LoginType.SwitchUser);
                        break;
                }
            });
        }

        // 登录成功
        private void DoLoginSucc(string loginStr)
        {
            // The raw login string converts to FNParam, and IsFnLogin then depends on its ext
            // field.
            mFnParam = loginStr;
            Log("蜂鸟登录成功：" + loginStr);

            GameDispatcher.Dispatch("sdk_login_platform_success");
        }

        // 切换帐号成功
        private void DoSwitchSucc(string loginStr)
        {
            mFnParam = loginStr;
            Log("蜂鸟切换成功：" + loginStr);
            // Unlike DoLoginSucc, a switch dispatches no login event and sends the game straight
            // back to the login flow.
            Driver.singleton.ReturnToLogin(PanelHall.LoginType.SwitchUser);
        }

        // 登陆信息验证结果, 游戏服可以做该验证，确保安全
        public void DoOauthResult(string oauthStr)
        {
            if (!mEnable)
                return;
            
            Log("登录信息验证结果：" + oauthStr);

            FNParam param = new FNParam();
            param["oauthData"] = oauthStr;
            // The raw result is handed back to the SDK before it is parsed here, whether
            // verification succeeded or not.
            FNSDKApi<FNSDKClient>.invoke("setOauthData", param);

            OauthInfo info = oauthStr;
            // Only a successful result keeps a user; a failure clears any previous one, so
            // IsFnLoginVerify becomes false.
            if (info.isOauthSucc())
            {
                mFnUser = info.content;
            }
            else
            {
                mFnUser = null;
            }
        }

        private void DoPay()
        {
            ProductInfo productInfo = new ProductInfo();
            productInfo.price = "1";
            productInfo.productId = "1";
            productInfo.productName = "月卡";
            productInfo.productDesc = "哈哈哈";
            productInfo.productCount = "2";

            productInfo.rate = "10";
            productInfo.coinName = "元宝";
            productInfo.callbackInfo = "aaaaaa";
            // Reads mFnUser, so a successful DoOauthResult must come first.
            productInfo.uid = mFnUser.uid;
            productInfo.serverId = ConnectToServer.serverId;
            productInfo.roleId = PlayerSystem.roleId.ToString();
            productInfo.roleName = PlayerSystem.roleData.name;
            productInfo.roleLevel = PlayerSystem.roleData.level.ToString();

            FNSDK.invoke("pay", productInfo, delegate(int code, string msg, string dataStr)
            {
            });
        }

        // 显示退出对话框
        public void ShowExitDialog()
        {
            // When disabled, the game shows its own quit prompt. Otherwise the SDK decides: code 1
            // releases at once, code 2 makes the game ask for confirmation first, and other codes
            // do nothing.
            if (!mEnable)
            {
                UIManager.ShowTipPanel("确定要退出游戏吗？", () =>
                {
                    UnityEngine.Application.Quit();
                });
            }
            else
            {
                FNSDKApi<FNSDKClient>.invoke("showExitDialog", delegate(int code, string msg, string dataStr)
                {
                    switch (code)
                    {
                        case 1:
                            Release();
                            break;
                        case 2:
                            UIManager.ShowTipPanel("确定要退出游戏吗？", () =>
                            {
                                Release();
                            });
                            break;
                    }
                });

            }
        }

        private void Release()
        {
            // The application quits only inside the release callback, that is, once the SDK has
            // answered the release call.
            FNSDKApi<FNSDKClient>.invoke("release", delegate(int code, string msg, string dataStr)
            {
                Application.Quit();
            });
        }

        private void Log(string content) 
        {
            // Normal logs depend on mEnable, while CallBackLog depends on mDebug.
            if (!mEnable)
                return;
            Debug.Log("【sdk】" + content);
        }

        private void CallBackLog(string title, string content)
        {
            if (!mDebug)
                return;
            Debug.Log("【SDK回调】" + title + "\n" + content);
        }
    }
}
