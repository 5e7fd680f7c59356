/*
 * Wraps one AudioSource that is added to the game object on first use, and plays 2D or
 * distance-attenuated clips on it. Each Play call carries a version number and does nothing unless
 * it matches m_Version. Stop raises m_Version, so play requests made with an earlier version are
 * ignored. The 3D Play reads distance settings from the ConfigAudioClip table by clip name. It
 * shares rolloff curves across all instances through a static cache.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioSourceWrap : MonoBehaviour
{
    protected int m_Version;
    protected AudioSource m_MainAudioSource;
    protected object m_Flag;

    //上一个使用的动画曲线id
    private float m_lastCurveKey;

    /// <summary>
    /// Curves keyed by MinDistanceVolume * 100 + MaxDistanceVolume, shared by every AudioSourceWrap
    /// instance and emptied only by Clear.
    /// </summary>
    private static Dictionary<float, AnimationCurve> m_curveDic = new Dictionary<float, AnimationCurve>();

    public static void Clear()
    {
        m_curveDic.Clear();
    }

    public virtual int version
    {
        get { return m_Version; }
        set
        {
            m_Version = value;
        }
    }

    public virtual bool isPlaying
    {
        get { return mainAudioSource.isPlaying; }
    }

    public virtual bool PlayOnAwake
    {
        get { return mainAudioSource.playOnAwake; }
        set { mainAudioSource.playOnAwake = value; }
    }

    public virtual float volume
    {
        get { return mainAudioSource.volume; }
        set { mainAudioSource.volume = value; }
    }

    public virtual bool mute
    {
        get { return mainAudioSource.mute; }
        set { mainAudioSource.mute = value; }
    }

    public virtual float time
    {
        get { return mainAudioSource.time; }
    }

    public virtual bool bypassReverbZones
    {
        get { return mainAudioSource.bypassReverbZones; }
        set { mainAudioSource.bypassReverbZones = value; }
    }

    public virtual float reverbZoneMix
    {
        get { return mainAudioSource.reverbZoneMix; }
        set { mainAudioSource.reverbZoneMix = value; }
    }

    public virtual object flag
    {
        get { return m_Flag; }
        set { m_Flag = value; }
    }

    public virtual AudioClip clip
    {
        get { return mainAudioSource.clip; }
    }

    protected virtual AudioSource mainAudioSource
    {
        get
        {
            // Any member that reads mainAudioSource, even a getter such as isPlaying or time, adds
            // the component on first access.
            if (m_MainAudioSource == null)
            {
                m_MainAudioSource = gameObject.AddComponent<AudioSource>();
                m_MainAudioSource.playOnAwake = false;
            }
            return m_MainAudioSource;
        }
    }

    public virtual void Play(AudioClip clip, int version, bool stopMainAudio = true, bool loop = false, float volume = 1f, float volumeScale = 1f)
    {
        if (version == m_Version)
        {
            mainAudioSource.clip = clip;
            mainAudioSource.loop = loop;
            // Volume is scaled by SoundManager.TotalVolume, and looping clips also multiply in
            // volumeScale. For example, 0.8 volume with 0.5 total and 0.5 scale gives 0.2.
            mainAudioSource.volume = volume * SoundManager.TotalVolume;

            if (loop)
            {
                mainAudioSource.volume *= volumeScale;
                mainAudioSource.Play();
            }
            else
            {
                // One-shots pass volumeScale to PlayOneShot on top of the source volume set above.
                // The clip and loop fields are still assigned, but the clip plays as a one-shot.
                mainAudioSource.PlayOneShot(clip, volumeScale);
            }
        }
    }

    //  播放有disstance参数的声音
    public virtual void Play(string clipName, AudioClip clip, int version, bool stopMainAudio = true, bool loop = false, float volume = 1f)
    {
        if (version == m_Version)
        {
            mainAudioSource.clip = clip;
            mainAudioSource.loop = loop;
            mainAudioSource.volume = volume * SoundManager.TotalVolume;

            // These 3D settings stay on the source afterwards, so later calls to the 2D Play
            // overload also play fully spatialized.
            mainAudioSource.spatialBlend = 1;
            mainAudioSource.spread = 180;

            ConfigAudioClipLine clipLine;
            Logic.ConfigMgr.GetTextCfg<ConfigAudioClip>().TryGet(clipName, out clipLine);
            // Without a config line, the rolloff curve and distances from earlier calls stay on
            // the source.
            if (clipLine != null)
            {
                //计算用到的动画曲线值，用2位精度，曲线不会超过一位小数
                float itemKey = clipLine.MinDistanceVolume * 100 + clipLine.MaxDistanceVolume;
                // For example, MinDistanceVolume 0.5 and MaxDistanceVolume 0.1 give key 50.1. The
                // first such call builds a curve from 0.5 at time 0 to 0.1 at time 1 and caches it
                // for every instance.
                if (!m_curveDic.ContainsKey(itemKey))
                {
                    AnimationCurve curve = new AnimationCurve();
                    curve.AddKey(0, clipLine.MinDistanceVolume);
                    curve.AddKey(1, clipLine.MaxDistanceVolume);
                    m_curveDic.Add(itemKey, curve);
                }

                // Reassigning the curve is skipped when the key equals the one applied by this
                // source's previous 3D call.
                if (itemKey != m_lastCurveKey)
                {
                    mainAudioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_curveDic[itemKey]);
                }
                mainAudioSource.minDistance = clipLine.MinDistance;
                mainAudioSource.maxDistance = clipLine.MaxDistance;
                mainAudioSource.rolloffMode = AudioRolloffMode.Custom;
                m_lastCurveKey = itemKey;
            }
            mainAudioSource.Play();
        }
    }

    public virtual void Stop()
    {
        // Outstanding version numbers become stale before the source is stopped, so a delayed Play
        // holding the old number does nothing.
        ++m_Version;

        mainAudioSource.Stop();
    }
}
