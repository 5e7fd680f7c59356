using System;
using System.IO;
using System.Linq;
using FNSDK;
using Xunit;

/// <summary>
/// Voice messages: PanelVoiceRecord records from the microphone (the engine stand-in's device,
/// which records silence), the recording is saved as PCM and handed to the SDK layer.
/// </summary>
public class VoiceTests : ServerTests
{
    // A recording of two seconds or more is saved as the whole 10-second clip of 16-bit samples and goes to
    // StartProcessSpeech; the editor's SDK does not convert it, so the processing times out. One
    // under a second is too short and is not processed.
    [Fact]
    public void AFinishedRecordingReachesTheSdkWithItsFile()
    {
        File.Delete(SdkManager.SPEECH_RECORD_PCM_PATH);
        UIManager.PopChatPanel<PanelVoiceRecord>();
        Assert.True(Until(() => UIManager.IsOpen<PanelVoiceRecord>() && VoiceRecord.IsRecording));
        Client.Frames(10);
        VoiceRecord.EndRecording();
        Assert.True(TipShown("语音时间太短"));
        Assert.False(File.Exists(SdkManager.SPEECH_RECORD_PCM_PATH));
        Assert.False(SdkManager.Instance.SpeechProcessing);

        UIManager.PopChatPanel<PanelVoiceRecord>();
        Assert.True(Until(() => UIManager.IsOpen<PanelVoiceRecord>() && VoiceRecord.IsRecording));
        Client.Frames(60);
        Assert.True(VoiceRecord.RecordTime > 1.9f);
        VoiceRecord.EndRecording();
        Assert.False(UIManager.IsOpen<PanelVoiceRecord>());
        Assert.True(SdkManager.Instance.SpeechProcessing);
        byte[] pcm = File.ReadAllBytes(SdkManager.SPEECH_RECORD_PCM_PATH);
        Assert.Equal(VoiceRecord.MaxTime * 8000 * 2, pcm.Length);
        Assert.True(pcm.All(b => b == 0));

        Assert.True(Client.RunUntil(() => !SdkManager.Instance.SpeechProcessing) || Client.RunUntil(() => !SdkManager.Instance.SpeechProcessing));
        Assert.True(TipShown("语音处理流程超时(15s)"));
    }

    // A voice code plays its cached recording at once, the music muted until it ends (its length
    // and half a second); a code that names a path outside the cache is refused.
    [Fact]
    public void AVoiceCodePlaysItsCachedRecording()
    {
        Directory.CreateDirectory(UpdateWorker.SdRootPath + "Speech");
        File.WriteAllBytes(UpdateWorker.SdRootPath + "Speech/v1.amr", new byte[8]);
        bool? began = null;
        bool ended = false;
        Assert.False(SdkManager.Instance.LoadAndPlaySpeech("v1", ok => began = ok, 1f, () => ended = true));
        Assert.True(began);
        Assert.True(AudioManager.MusicMute);
        Client.Frames(30);
        Assert.False(ended);
        Assert.True(Client.RunUntil(() => ended));
        Assert.False(AudioManager.MusicMute);

        Assert.False(SdkManager.Instance.LoadAndPlaySpeech("../v1", ok => began = ok, 1f, null));
        Assert.False(began);
    }
}
