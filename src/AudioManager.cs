/*
 * Plays UI one-shot sounds, a looping UI sound and crossfaded background music, each through an
 * AudioSource found by a string key on one persistent GameObject. Init must run first. It creates
 * the source and clip dictionaries and the host object that GetSource and the property setters
 * rely on, attaches a listener, and loads the volumes from player settings. Loaded clips are
 * cached by resolved path in a shared dictionary, which Clear empties. PlayBGM and StopBGM
 * alternate between two music sources, and repeated calls to Update, which advances by
 * Time.deltaTime, drive the crossfade between them.
 */
using Logic;
using UnityEngine;
using System.Collections.Generic;

public class AudioManager
{
    /// <summary>
    /// Host transform that carries every AudioSource and, by default, the listener; while it is
    /// null, Init builds all state from scratch.
    /// </summary>
    private static Transform m_audioTran = null;
    /// <summary>
    /// Transform that currently holds the listener; SetListener compares against it to skip a move
    /// to the same parent.
    /// </summary>
    private static Transform m_listenerParent = null;
    /// <summary>
    /// Every play and stop method except IsBGMPlaying returns early while this is null, so no audio
    /// is driven before a listener exists.
    /// </summary>
    private static AudioListener m_listener = null;

    private static Dictionary<string, AudioSource> m_audioSourceDic = null;
    /// <summary>
    /// Keyed by the path from StringMapping, not by the clip name passed in, so two names that map
    /// to one path share an entry.
    /// </summary>
    private static Dictionary<string, AudioClip>   m_audioDic = null;

    /// <summary>
    /// Current one of the two music sources; PlayBGM and StopBGM flip it before acting, and Update
    /// treats the other source as the one fading out.
    /// </summary>
    private static string m_curBgSourceName = "sound_bgm1";
    /// <summary>
    /// Crossfade progress, reset to 0 by PlayBGM and StopBGM and raised by Update until it passes
    /// 1.
    /// </summary>
    private static float  m_fadeValue = 0.0f;
    private static bool   m_isBgCrossFading = false;
    private static bool   m_musicMute = false;
    private static float  m_musicVolume = 1.0f;
    private static bool   m_soundMute = false;
    private static float  m_soundVolumn = 1.0f;
    private static float  m_fightSoundVolumn = 1.0f;

    /// <summary>
    /// Applies to both music sources at once; like the other setters it goes through GetSource, so
    /// it needs the dictionary that Init creates.
    /// </summary>
    public static bool MusicMute
    {
        get { return m_musicMute; }
        set 
        {
            m_musicMute = value;
            GetSource("sound_bgm1").mute = m_musicMute;
            GetSource("sound_bgm2").mute = m_musicMute;
        }
    }

    /// <summary>
    /// Written straight to both music sources; during a crossfade Update overwrites these volumes
    /// on its next call with fade-weighted values.
    /// </summary>
    public static float MusicVolume
    {
        get { return m_musicVolume; }
        set
        {
            m_musicVolume = value;
            GetSource("sound_bgm1").volume = m_musicVolume;
            GetSource("sound_bgm2").volume = m_musicVolume;
        }
    }

    /// <summary>
    /// Covers only the one-shot and looping UI sources; the fight source keeps its own mute state.
    /// </summary>
    public static bool SoundMute
    {
        get { return m_soundMute; }
        set
        {
            m_soundMute = value;
            GetSource("sound_ui").mute = m_soundMute;
            GetSource("sound_ui_loop").mute = m_soundMute;
        }
    }

    public static float SoundVolume
    {
        get { return m_soundVolumn; }
        set
        {
            m_soundVolumn = value;
            GetSource("sound_ui").volume = m_soundVolumn ;
            GetSource("sound_ui_loop").volume = m_soundVolumn;
        }
    }
    /// <summary>
    /// Sets only the source keyed sound_fight_2d, creating it through GetSource if it does not
    /// exist yet.
    /// </summary>
    public static float FightSoundVolume
    {
        get { return m_fightSoundVolumn;}
        set
        {
            m_fightSoundVolumn = value;
            GetSource("sound_fight_2d").volume = m_fightSoundVolumn;
        }
    }

    /// <summary>
    /// The null check on the host means a repeated call keeps the existing sources and clip cache
    /// and only reloads the three volumes, which all read the same setting.
    /// </summary>
    public static void Init()
    {
        if (m_audioTran == null) {
            m_audioSourceDic = new Dictionary<string, AudioSource>();
            m_audioDic = new Dictionary<string, AudioClip>();
            m_audioTran = new GameObject("AudioManager").transform;
            // Keeps the host, its sources and a listener attached to it alive across scene loads.
            Object.DontDestroyOnLoad(m_audioTran);

            // With no argument the listener goes onto the host object itself.
            SetListener();
        }
        MusicVolume = PlayerSetting.Instance.ReadSetting("Volumn");
        SoundVolume = PlayerSetting.Instance.ReadSetting("Volumn");
        FightSoundVolume = PlayerSetting.Instance.ReadSetting("Volumn");
    }
    /// <summary>
    /// Linear crossfade: the old source plays at (1 - f) times the music volume and the new one at
    /// f times it. Each call adds deltaTime * 0.8 to f, so a full fade takes about 1.25 seconds; at
    /// 60 fps f grows by roughly 0.013 per frame.
    /// </summary>
    public static void Update()
    {
        if (m_isBgCrossFading)
        {
            AudioSource curSource = GetSource(m_curBgSourceName);
            // The old source is always the other of the two fixed music keys.
            AudioSource oldSource = GetSource(m_curBgSourceName == "sound_bgm1" ? "sound_bgm2" : "sound_bgm1");
            oldSource.volume = (1.0f - m_fadeValue) * m_musicVolume;
            curSource.volume = m_fadeValue * m_musicVolume;
            m_fadeValue += Time.deltaTime * 0.8f;
            // Only past 1.0 does the fade end; the last frame then sets the new source to the full
            // music volume.
            if (m_fadeValue > 1.0f)
            {
                m_isBgCrossFading = false;
                curSource.volume = m_musicVolume;
                oldSource.Stop();
            }
        }
    }

    /// <summary>
    /// Only drops cached clips; sources, listener and playback state are left as they are.
    /// </summary>
    public static void Clear()
    {
        m_audioDic.Clear();
    }

    /// <summary>
    /// A null parent means the host object. Asking for the current parent again does nothing;
    /// otherwise the old listener component is destroyed and a new one is added to the new parent.
    /// </summary>
    public static void SetListener(Transform parent = null)
    {
        if (parent == null) {
            parent = m_audioTran;
        }

        if (parent == m_listenerParent) {
            return;
        }

        if (m_listenerParent != null) {
            GameObject.Destroy(m_listener);
        }

        m_listenerParent = parent;
        // Uses Unity's implicit bool check, so a null or destroyed parent gets no listener.
        if (m_listenerParent) {
            m_listener = m_listenerParent.gameObject.AddComponent<AudioListener>();
        }
    }

    /// <summary>
    /// Resolves the clip path, takes a volume scale from the ConfigAudioClip entry for the clip
    /// name (1 if there is none), and plays a cached clip at once or loads it and plays it in the
    /// load callback. With stopFirst left true, whatever the UI source is playing is cut off first.
    /// </summary>
    public static void PlayUISound(string clipName, bool stopFirst = true)
    {
        if (m_listener == null || string.IsNullOrEmpty(clipName)) {
            return;
        }

        string clipPath = StringMapping.GetSoundFxPath(clipName);
        AudioSource source = GetSource("sound_ui");

        float VolumeScale = 1f;
        ConfigAudioClipLine config;
        if (Logic.ConfigMgr.GetTextCfg<ConfigAudioClip>().TryGet(clipName, out config))
        {
            VolumeScale = config.VolumeScale;
        }
        if (m_audioDic.ContainsKey(clipPath))
        {
            PlayAudioOneShot(source, m_audioDic[clipPath], stopFirst, VolumeScale, m_soundVolumn, m_soundMute);
        }
        else
        {
            ResourceManager.LoadAudio(clipPath, (clip) =>
            {
                // Checked again inside the callback because another request for the same path may
                // have finished and cached the clip first, and Dictionary.Add throws on a
                // duplicate key.
                if (!m_audioDic.ContainsKey(clipPath))
                {
                    m_audioDic.Add(clipPath, clip);
                }
                // The static volume and mute fields are read when the callback runs, so a change
                // made during loading is picked up.
                PlayAudioOneShot(source, clip, stopFirst, VolumeScale, m_soundVolumn, m_soundMute);
            });
        }
    }
    /// <summary>
    /// Plays on its own source so the loop can run alongside one-shots.
    /// </summary>
    public static void PlayUISoundLoop(string clipName)
    {
        if (m_listener == null || string.IsNullOrEmpty(clipName))
        {
            return;
        }

        string clipPath = StringMapping.GetSoundFxPath(clipName);
        AudioSource source = GetSource("sound_ui_loop");
        // A loop that is already playing is left alone even if a different clip is asked for;
        // StopUISoundLoop must come first to switch clips.
        if(null != source && source.isPlaying)
        {
            return;
        }
        if (m_audioDic.ContainsKey(clipPath))
        {
            PlayAudioLoop(source, m_audioDic[clipPath], false, m_soundVolumn, m_soundMute);
        }
        else
        {
            ResourceManager.LoadAudio(clipPath, (clip) =>
            {
                if (!m_audioDic.ContainsKey(clipPath))
                {
                    m_audioDic.Add(clipPath, clip);
                }
                PlayAudioLoop(source, clip, false, m_soundVolumn, m_soundMute);
            });
        }
    }

    public static void PlayBGM(string clipName)
    {
        if (m_listener == null || string.IsNullOrEmpty(clipName)) {
            return;
        }

        // Flipped before loading, so the new clip goes into the source that was not current and
        // Update fades out the one that was.
        m_curBgSourceName = m_curBgSourceName == "sound_bgm1" ? "sound_bgm2" : "sound_bgm1";
        string clipPath = StringMapping.GetSoundFxPath(clipName);
        AudioSource source = GetSource(m_curBgSourceName);

        ResourceManager.LoadAudio(clipPath, (clip) =>
        {
            if (clip != null) {
                source.clip = clip;
                // This starting volume lasts at most until the next Update, which sets the new
                // source to fadeValue (0 at first) times the music volume.
                source.volume = m_musicVolume * (m_curBgSourceName == "sound_bgm1" ? 1f : 0.5f);
                source.pitch = 1f;
                source.loop = true;

                if (!source.isPlaying) {
                    source.Play();
                }

                // Restarts the fade from 0 even if an earlier fade was still running.
                m_fadeValue = 0f;
                m_isBgCrossFading = true;
            }
        });
    }

    public static void StopUISound()
    {
        if (m_listener == null)
        {
            return;
        }

        AudioSource source = GetSource("sound_ui");
        // Also cuts off any one-shots in progress, since they all share this source.
        source.Stop();
    }
    public static void StopUISoundLoop()
    {
        if (m_listener == null)
        {
            return;
        }

        AudioSource source = GetSource("sound_ui_loop");
        source.Stop();
    }

    /// <summary>
    /// Flips to the other music source and stops it, then starts a fade. Update then lowers the
    /// previously current source from full volume to silence and stops it, while raising the volume
    /// of the source that was just stopped, which stays silent.
    /// </summary>
    public static void StopBGM()
    {
        if (m_listener == null)
        {
            return;
        }

        m_curBgSourceName = m_curBgSourceName == "sound_bgm1" ? "sound_bgm2" : "sound_bgm1";
        AudioSource source = GetSource(m_curBgSourceName);
        source.Stop();

        m_fadeValue = 0f;
        m_isBgCrossFading = true;
    }

    /// <summary>
    /// Checks only the current source; right after StopBGM that is the stopped one, so this returns
    /// false while the old music is still fading out.
    /// </summary>
    public static bool IsBGMPlaying()
    {
        AudioSource curSource = GetSource(m_curBgSourceName);
        return curSource.isPlaying;
    }

    /// <summary>
    /// Volume, mute and pitch are set on the shared source, so they also change one-shots still
    /// playing on it; volumeScale multiplies only this clip.
    /// </summary>
    private static void PlayAudioOneShot(AudioSource source, AudioClip clip, bool stopFirst, float volumeScale, float volume, bool mute, float pitch = 1.0f)
    {
        // An inactive or disabled source, or a failed load that gives a null clip, makes the call
        // silent.
        if (source == null || clip == null || !source.isActiveAndEnabled) {
            return;
        }

        if (stopFirst) {
            source.Stop();
        }

        source.volume = volume;
        source.mute = mute;
        source.pitch = pitch;
        source.PlayOneShot(clip, volumeScale);
    }

    /// <summary>
    /// Assigns the clip, loops it and starts playback only if the source is not already playing.
    /// </summary>
    private static void PlayAudioLoop(AudioSource source, AudioClip clip, bool stopFirst, float volume, bool mute, float pitch = 1.0f)
    {
        if (source == null || clip == null || !source.isActiveAndEnabled) {
            return;
        }

        if (stopFirst) {
            source.Stop();
        }

        source.clip = clip;
        source.volume = m_soundVolumn;
        source.pitch = 1f;
        source.loop = true;

        if (!source.isPlaying) {
            source.Play();
        }
    }

    /// <summary>
    /// Creates sources lazily: the first request for a key adds a new AudioSource to the host, with
    /// playOnAwake off, and later requests return that same component.
    /// </summary>
    private static AudioSource GetSource(string key)
    {
        if (!m_audioSourceDic.ContainsKey(key)) {
            AudioSource source = m_audioTran.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_audioSourceDic.Add(key, source);
        }
        return m_audioSourceDic[key];
    }
}
