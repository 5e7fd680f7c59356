/*
 * Shows the recording overlay while VoiceRecord captures a voice message. OnShow mutes music,
 * resets the countdown and subscribes to VoiceRecord's cancel and complete events before starting
 * the recording. Either event hides the panel, and OnHide unmutes music and unsubscribes. Update
 * polls VoiceRecord every frame to switch between the recording and cancel views and to drive the
 * countdown, progress bar and loading spinner.
 */
using UnityEngine;
using UnityEngine.UI;

class PanelVoiceRecord : BasePanel
{

    GameObject mGoRecording;        // 正在录音中
    GameObject mGoCancel;           // 准备取消语音输入
    GameObject mGoProsessing;        // 上传语音文件中

    Image mImgPgbar;
    Text mTxtRemainTime;

    Transform mTranLoading;


    public PanelVoiceRecord()
    {
        SetPanelPrefabPath("UI/Chat/PanelVoiceRecord");

        AddPreLoadRes("UI/Chat/PanelVoiceRecord", EResType.UI);
        AddPreLoadRes("Atlas/Chat", EResType.Atlas);
        AddPreLoadRes("Atlas/Common", EResType.Atlas);
    }

    public override void Init()
    {
        mGoRecording = m_tran.Find("bg/recording").gameObject;
        mGoCancel = m_tran.Find("bg/cancel").gameObject;
        mGoProsessing = m_tran.Find("bg/processing").gameObject;

        mImgPgbar = m_tran.Find("bg/recording/imgPgbar").GetComponent<Image>();
        mTxtRemainTime = m_tran.Find("bg/recording/txtRemainTime").GetComponent<Text>();

        mTranLoading = m_tran.Find("bg/processing/imgLoading");
    }

    public override void InitEvent()
    {

    }


    public override void OnShow()
    {
        AudioManager.MusicMute = true;

        ExtendFuncHelper.TrySetActive(mGoRecording, true);
        ExtendFuncHelper.TrySetActive(mGoCancel, false);


        mImgPgbar.fillAmount = 0f;
        // Starts at the full 10 seconds, which Update treats as the recording limit.
        mTxtRemainTime.text = string.Concat(10, "s");

        VoiceRecord.OnRecordingCancel += OnRecordingCancel;
        VoiceRecord.OnRecordingComplete += OnRecordingComplete;

        bool success = VoiceRecord.StartRecording();

        if (!success)
        {
            TipsManager.Instance.showTips("未找到录音设备，无法使用语音功能", default(Vector4), default(Vector2), 0, 1f);
            HidePanel();
        }
    }

    private void OnRecordingCancel()
    {
        HidePanel();
    }

    private void OnRecordingComplete(float audioTime)
    {
        HidePanel();
    }

    public override void Update()
    {
        if (!IsOpen())
        {
            return;
        }

        // Neither view shows when not recording, so both can be hidden at the same time.
        ExtendFuncHelper.TrySetActive(mGoRecording, VoiceRecord.IsRecording && !VoiceRecord.IsPrepareCancel);
        ExtendFuncHelper.TrySetActive(mGoCancel, VoiceRecord.IsRecording && VoiceRecord.IsPrepareCancel);



        if (mGoRecording.activeSelf)
        {
            // Rounds the remaining seconds up. At RecordTime 3.4 the value is 10 - 3.4 = 6.6,
            // truncated to 6 plus 1, giving "7s"; past 10 seconds it stays at "1s".
            mTxtRemainTime.text = ((int)Mathf.Clamp(10f - VoiceRecord.RecordTime, 0f, 10f) + 1) + "s";

            // The fill grows linearly and is full at 10 seconds, for example 0.34 at 3.4 seconds.
            mImgPgbar.fillAmount = Mathf.Clamp01(VoiceRecord.RecordTime / 10f);
        }

        if (mGoProsessing.activeSelf)
        {
            // Turns the loading image by -720 degrees per second about the world Z axis, two turns
            // a second whatever the frame rate.
            mTranLoading.Rotate(0, 0, -360f * Time.deltaTime * 2, Space.World);
        }

    }

    public override void OnHide()
    {
        // Undoes the mute from OnShow and removes the handlers added there, so a later show does
        // not attach them twice.
        AudioManager.MusicMute = false;

        VoiceRecord.OnRecordingCancel -= OnRecordingCancel;
        VoiceRecord.OnRecordingComplete -= OnRecordingComplete;
    }

    public override void OnDestroy()
    {

    }
}
