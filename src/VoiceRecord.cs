/*
 * Records from the default microphone into one clip of at most MaxTime seconds at 8000 Hz and
 * saves it as raw 16-bit PCM for speech processing. The shared start time drives everything: -1
 * means idle, and a non-negative value marks an active recording whose length RecordTime measures.
 * StartRecording begins capture, Update must be called each frame so a recording ends
 * automatically at MaxTime, and EndRecording or CancelRecording stop it and raise their events.
 * EndRecording writes the file and passes it to SdkManager only when at least one second was
 * recorded.
 */
using FNSDK;
using Logic;
using UnityEngine;
using System;
using System.IO;
using System.Text;

public static class VoiceRecord
{
    private static float _recordStartTime = -1;
    private const int SamplingRate = 8000;
	public const int MaxTime = 10;
    private static AudioClip _clip;
    private static bool _prepareCancel = false;

    public static event Action OnRecordingCancel;

    public static event Action<float> OnRecordingComplete;

    public static float RecordTime
    {
        get
        {
            if (0 <= _recordStartTime)
            {
                return Time.realtimeSinceStartup - _recordStartTime;
            }

            return 0f;
        }
    }

    /// <summary>
    /// 录音时的声音
    /// </summary>
    public static float Volume
    {
        get { return CalcVolume(); }
    }
    
    public static bool IsPrepareCancel
    {
        set
        {
            //当录音开始时， 拖拽到背景上
            if (_recordStartTime > 0 || !value)
            {
                _prepareCancel = value;
            }
        }
        get { return _prepareCancel; }
    }

    public static bool IsRecording
    {
        get { return _recordStartTime >= 0; }
    }

    /// <summary>
    /// 开始录音
    /// true:开始录音； false:无法录音
    /// </summary>
    /// <returns></returns>
    public static bool StartRecording()
    {
        if (Microphone.devices.Length == 0)
			return false;

		// Stops anything still recording on the default device, null, before starting a fresh
		// non-looping clip of MaxTime seconds.
		Microphone.End(null);
		_recordStartTime = Time.realtimeSinceStartup;
		_clip = Microphone.Start(null, false, MaxTime, SamplingRate);
		// Busy-waits for the microphone to deliver its first sample, giving up after 2 seconds.
		while (Microphone.GetPosition(null) <= 0)
		{
			if (Time.realtimeSinceStartup - _recordStartTime > 2)
				return false;
		}
		// Set again so warm-up delay isn't counted in RecordTime.
		_recordStartTime = Time.realtimeSinceStartup;
	    _prepareCancel = false;
		return true;
	}

    public static void EndRecording()
    {
        if (!IsRecording)
            return;

        Microphone.End(null);
        var time = Time.realtimeSinceStartup - _recordStartTime;
        // Recordings under one second show a tip and are not saved, but OnRecordingComplete still
        // fires with the duration.
        if (time < 1f)
        {
            TipsManager.Instance.showTips("语音时间太短");
        }
        else
        {
            // Runs before the start time is reset, so RecordTime used inside SaveRecord is still
            // measured from it.
            SaveRecord(SdkManager.SPEECH_RECORD_PCM_PATH);
        }
        _clip = null;
        _recordStartTime = -1;
        _prepareCancel = false;
        if (OnRecordingComplete != null)
        {
            OnRecordingComplete(time);
        }
    }

    public static void CancelRecording()
    {
        Microphone.End(null);
        _clip = null;
        _recordStartTime = -1;
        if (OnRecordingCancel != null)
        {
            OnRecordingCancel();
        }
    }

    public static void Update()
    {
        if (IsRecording)
        {
            if (Time.realtimeSinceStartup - _recordStartTime >= MaxTime)
            {
                EndRecording();
            }
        }
    }

    private static float CalcVolume()
    {
        if (!Microphone.IsRecording(null) || _clip == null)
        {
            return 0;
        }
        int clipSize = 128;
        float[] audioData = new float[clipSize];
        // Reads the 128 samples just behind the microphone's write position and returns the
        // largest positive one, so negative peaks don't count.
        int position = Microphone.GetPosition(null) - (clipSize + 1);
        _clip.GetData(audioData, position);
        float maxPeak = 0;
        for (int i = 0; i < clipSize; i++)
        {
            if (audioData[i] > maxPeak)
            {
                maxPeak = audioData[i];
            }
        }
        return maxPeak;
    }

    private static void SaveRecord(string path)
    {
		// FileMode.Create replaces any earlier recording at this path.
		FileStream fs = File.Open(path, FileMode.Create);
		if (_clip != null && ConvertAndWrite(fs, _clip))
			SingletonMonoBehaviour<SdkManager>.Instance.StartProcessSpeech(RecordTime);
		else
			TipsManager.Instance.showTips("录音失败");
		fs.Close();
    }
    
    private static bool ConvertAndWrite(FileStream fileStream, AudioClip audioClip)
    {
		try
		{
            // audioClip.samples spans the whole clip, MaxTime seconds at 8000 Hz, that is 80000
            // samples, giving 160000 bytes.
            float[] samples = new float[audioClip.samples];
            audioClip.GetData(samples, 0);

            Int16[] intData = new Int16[samples.Length];

            Byte[] bytesData = new Byte[samples.Length * 2];

            int rescaleFactor = 32767; //to convert float to Int16 

            for (int i = 0; i < samples.Length; i++)
            {
                // Scales [-1, 1] to Int16 with truncation: 0.5 becomes 16383, written as bytes FF
                // 3F on a little-endian machine; no header is written.
                intData[i] = (short)(samples[i] * rescaleFactor);
                Byte[] byteArr = BitConverter.GetBytes(intData[i]);
                byteArr.CopyTo(bytesData, i * 2);
            }
            fileStream.Write(bytesData, 0, bytesData.Length);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
		return false;
	}

}
