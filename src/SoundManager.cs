/*
 * Groups game audio into four named sound services kept in an indexed map: background music,
 * speech, effects and UI. The Instance getter builds everything on first access, including a
 * persistent GameObject, the services, the UI button hook and the saved volume. The typed Play
 * methods look their service up by those fixed keys and cast it. Methods that take a name act on
 * one service, or on every service when the name is null or empty. As a plain class, it relies on
 * an outside caller to run Update and Clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager
{
    public static float TotalVolume = 1f;

    private static Transform soundTran;
    private static SoundManager _instance;
    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // All four services share this one persistent GameObject as their host.
                soundTran = new GameObject("SoundManager").transform;
                GameObject.DontDestroyOnLoad(soundTran);
                _instance = new SoundManager();

                BgSoundService bgService = new BgSoundService(soundTran.gameObject);
                _instance.AddService("BGSoundService", bgService);

                SpeechSoundService speechService = new SpeechSoundService(soundTran.gameObject);
                _instance.AddService("SpeechSoundService", speechService);

                FxSoundService fxService = new FxSoundService(soundTran.gameObject);
                _instance.AddService("FxSoundService", fxService);

                UISoundService uiService = new UISoundService(soundTran.gameObject);
                _instance.AddService("UISoundService", uiService);

                // From here on, UI buttons play their sounds through PlayUISound.
                ButtonSound.PlayUISoundAction += new System.Action<string>(_instance.PlayUISound);

                // This works inside the getter because _instance is already set, so the setter's
                // call to Instance returns it instead of building again. It must come after the BG
                // service is added, because SetVolumeBg looks that service up.
                MusicVolume = PlayerSetting.Instance.ReadSetting("Volumn");
            }
            return _instance;
        }
    }

    /// <summary>
    /// Shared by background music and looped UI sounds; SetVolumeBg applies it to the current
    /// background source.
    /// </summary>
    private static float musicBgVolume = 1f;
    public static float MusicVolume
    {
        get { return musicBgVolume; }
        set
        {
            musicBgVolume = value;
            Instance.SetVolumeBg();
        }
    }

    /// <summary>
    /// Supports lookup by key and by position; InvokeForEach, Update and Clear walk it by index.
    /// </summary>
    protected IndexedMap<string, ISoundService> m_ServiceMap = new IndexedMap<string, ISoundService>();

    private void AddService(string serviceName, ISoundService soundService)
    {
        // Empty names and null services are skipped silently.
        if (string.IsNullOrEmpty(serviceName) || soundService == null)
            return;

        m_ServiceMap.Add(serviceName, soundService);
    }

    public ISoundService GetService(string key)
    {
        return m_ServiceMap[key];
    }

    public bool ContainService(string key)
    {
        return m_ServiceMap.Contains(key);
    }


    public void RemoveService(string serviceName)
    {
        m_ServiceMap.Remove(serviceName);
    }

    /// <summary>
    /// Enables/disables one service, or all services if no name is given.
    /// </summary>
    /// <param name="playable"></param>
    /// <param name="serviceName"></param>
    public void SetPlayable(bool playable, string serviceName)
    {
        // A non-empty name changes only that service, and a null or empty name changes all of
        // them; Mute, Unmute, Play, Stop, Pause and UnPause follow the same rule.
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.playable = playable;
            return;
        }

        InvokeForEach(
            (ISoundService service) =>
            {
                service.playable = playable;
            }
        );
    }

    /// <summary>
    /// Mutes one service, or all services if no name is given.
    /// </summary>
    /// <param name="serviceName"></param>
    public void Mute(string serviceName = null)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.mute = true;
            return;
        }

        InvokeForEach(
            (ISoundService service) =>
            {
                service.mute = true;
            });
    }

    /// <summary>
    /// Unmutes one service, or all services if no name is given.
    /// </summary>
    /// <param name="serviceName"></param>
    public void Unmute(string serviceName = null)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.mute = false;
            return;
        }

        InvokeForEach(
            (ISoundService service) =>
            {
                service.mute = false;
            });
    }

    public void Play(string serviceName)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.Play();
            return;
        }

        InvokeForEach(
            (ISoundService service) =>
            {
                service.Play();
            }
        );
    }

    public void Stop(string serviceName)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.Stop();
            return;
        }
        InvokeForEach(
            (ISoundService service) =>
            {
                service.Stop();
            }
        );
    }

    public void Pause(string serviceName)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.Pause();
            return;
        }
        InvokeForEach(
            (ISoundService service) =>
            {
                service.Pause();
            }
        );
    }

    public void UnPause(string serviceName)
    {
        if (!string.IsNullOrEmpty(serviceName))
        {
            ISoundService service = GetService(serviceName);
            service.UnPause();
            return;
        }
        InvokeForEach(
            (ISoundService service) =>
            {
                service.UnPause();
            }
        );
    }

    /// <summary>
    /// Wrapper for some logic when needing to iterate over all sound services.
    /// Used internally to prevent unnecessary duplication of code.
    /// </summary>
    protected void InvokeForEach(System.Action<ISoundService> act)
    {
        for (int i = 0; i < m_ServiceMap.Count; ++i)
        {
            // Null entries are skipped, and a null action makes the whole call do nothing.
            if (m_ServiceMap[i] != null && act != null)
                act(m_ServiceMap[i]);
        }
    }


    public void SetVolumeBg()
    {
        BgSoundService service = (BgSoundService)GetService("BGSoundService");
        // If no background source exists yet, the value stays only in musicBgVolume, and
        // PlayBgSound passes it along with the next clip.
        if (service.m_AudioSourceWrap != null)
            service.m_AudioSourceWrap.volume = musicBgVolume;
    }

    public void PlayBgSound(string clipName, bool stopMainAudio = true, bool loop = false)
    {
        BgSoundService service = (BgSoundService)GetService("BGSoundService");
        service.PlaySound(clipName, stopMainAudio, loop, musicBgVolume);
    }

    public void PlayBgSoundSequence(Queue<AudioTask> playTask)
    {
        BgSoundService service = (BgSoundService)GetService("BGSoundService");
        service.PlaySoundSequence(playTask);
    }

    /// <summary>
    /// 播旁白
    /// </summary>
    /// <param name="clipName"></param>
    /// <param name="volume"></param>
    /// <param name="isGuideSpeech"></param>
    public void PlaySpeechSound(string clipName, float volume = 1f, bool isGuideSpeech = false)
    {
        SpeechSoundService service = (SpeechSoundService)GetService("SpeechSoundService");
        // Speech volume is the fight sound volume scaled by volume; for example, 0.8 × 0.5 gives
        // 0.4.
        service.PlaySound(clipName, true, false, AudioManager.FightSoundVolume * volume);
    }

    public void FadeStopSpeechSound()
    {
        SpeechSoundService service = (SpeechSoundService)GetService("SpeechSoundService");
        service.FadeStop();
    }

    public void PlaySoundDelay(string clipName, float delaySec, float volume = 1f)
    {
        SpeechSoundService service = (SpeechSoundService)GetService("SpeechSoundService");
        // Here volume is passed without the fight-volume scaling that PlaySpeechSound applies.
        service.PlaySoundDelay(clipName, delaySec, true, false, volume);
    }

    public void PlaySpeechSequence(Queue<AudioTask> playTask)
    {
        SpeechSoundService service = (SpeechSoundService)GetService("SpeechSoundService");
        service.PlaySoundSequence(playTask);
    }

    private static float lastSoundTime = 0f;     // 上次播放音效的时间
    private static int lastGroupId;
    private static List<int> groupPriority;
    public void PlayFxSound(GameObject go, string clipName, bool isLoop = false)
    {
        FxSoundService service = (FxSoundService)GetService("FxSoundService");
        service.PlaySoundOnGameObject(go, clipName, "", isLoop, true);
    }

    public void PlayFxSound(GameObject go, string clipName, int groupId, bool isLoop)
    {
        // Built on first use in the order High, Middle, Low, Equal, so a lower index means a
        // higher priority.
        if (groupPriority == null)
        {
            groupPriority = new List<int>();
            groupPriority.Add((int)EffectGroupID.High);
            groupPriority.Add((int)EffectGroupID.Middle);
            groupPriority.Add((int)EffectGroupID.Low);
            groupPriority.Add((int)EffectGroupID.Equal);
        }

        // An effect is dropped when its group is ranked no higher than the last played group and
        // less than 4 s have passed since it. For example, a Low sound at 2.5 s after a Middle
        // sound is skipped, while a High one still plays. Groups missing from the list get index
        // -1 and rank above every listed group.
        if (groupPriority.IndexOf(groupId) >= groupPriority.IndexOf(lastGroupId) && Time.time - lastSoundTime < 4f)
        {
            Logger.Log("音效触发group优先级或组内cd,不再播放,lastGroupId={0}, lastSoundTime={1}, groupId={2}", lastGroupId, lastSoundTime, groupId);
            return;
        }
        // Updated only when a sound actually plays, so dropped sounds do not extend the 4 s
        // window.
        lastGroupId = groupId;
        lastSoundTime = Time.time;
        PlayFxSound(go, clipName, isLoop);
    }

    public void PlayMixFxSound(GameObject go, string clipName, string tag = "", bool loop = false, bool replaySameClip = true)
    {
        FxSoundService service = (FxSoundService)GetService("FxSoundService");
        service.PlayMixSoundOnGameObject(go, clipName, tag, loop, replaySameClip);
    }

    public void PlayFxSoundAtPos(Vector3 pos, string clipName)
    {
        FxSoundService service = (FxSoundService)GetService("FxSoundService");
        service.PlaySoundAtPos(pos, clipName);
    }

    public void StopFxSound(GameObject go)
    {
        FxSoundService service = (FxSoundService)GetService("FxSoundService");
        service.StopSoundOnGameObject(go);
    }

    public void PlayUISound(string clipName)
    {
        UISoundService service = (UISoundService)GetService("UISoundService");
        // A UI click uses the general sound volume, while PlayLoopUISound uses the music volume.
        service.PlaySound(clipName, AudioManager.SoundVolume, false);
    }

    public void PlayUISound(string clipName, float volume)
    {
        UISoundService service = (UISoundService)GetService("UISoundService");
        service.PlaySound(clipName, volume, false);
    }

    public void PlayLoopUISound(string clipName)
    {
        UISoundService service = (UISoundService)GetService("UISoundService");
        service.PlaySound(clipName, musicBgVolume, true);
    }

    public void StopUISound(string clipName)
    {
        UISoundService service = (UISoundService)GetService("UISoundService");
        service.StopSound(clipName);
    }

    /// <summary>
    /// Not a MonoBehaviour, so this runs only when an owner calls it each frame; it forwards the
    /// call to every non-null service.
    /// </summary>
    public void Update()
    {
        for (int i = 0; i < m_ServiceMap.Count; ++i)
        {
            if (m_ServiceMap[i] != null)
            {
                m_ServiceMap[i].Update();
            }
        }
    }

    /// <summary>
    /// Clears each service but keeps it registered in the map.
    /// </summary>
    public void Clear()
    {
        for (int i = 0; i < m_ServiceMap.Count; ++i)
        {
            if (m_ServiceMap[i] != null)
            {
                m_ServiceMap[i].Clear();
            }
        }
    }
}
