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
}
