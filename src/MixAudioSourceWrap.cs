/*
 * Extends AudioSourceWrap to play overlapping clips by keeping a list of AudioSources on the same
 * game object. The base class's lazily created source is seeded as the first entry. Each Play
 * takes an idle entry from GetGetIdleAudioSource, or a newly added source when all are busy, so
 * sounds started under the same version play side by side. Entries whose source was destroyed are
 * pruned during lookups and Stop. The 3D Play sets rolloff on each pooled source from the
 * ConfigAudioClip table, using its own static curve cache.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MixAudioSourceWrap : AudioSourceWrap
{
    /// <summary>
    /// Pool entry: the source plus the clip name and tag recorded when it was last given a clip.
    /// </summary>
    public class AudioSourceItem
    {
        public AudioSource audioSource;
        public string clipName;
        public string tag;
    }

    protected List<AudioSourceItem> m_AudioSourceList = new List<AudioSourceItem>();

    //上一个使用的动画曲线id
    private float m_lastCurveKey;

    private Coroutine distaneCheckCoroutine;

    /// <summary>
    /// Separate from AudioSourceWrap's cache, so AudioSourceWrap.Clear does not empty this one.
    /// </summary>
    private static Dictionary<float, AnimationCurve> m_curveDic = new Dictionary<float, AnimationCurve>();

    protected override AudioSource mainAudioSource
    {
        get
        {
            // The list is seeded with the base source on first access, so index 0 holds that
            // source unless pruning removes it.
            if (m_AudioSourceList.Count == 0)
            {
                var item = new AudioSourceItem() { audioSource = base.mainAudioSource };
                m_AudioSourceList.Add(item);
            }
            return m_AudioSourceList[0].audioSource;
        }
    }

    protected AudioSourceItem GetGetIdleAudioSource()
    {
        // Walks backwards so RemoveAt never shifts entries not yet visited, and returns the idle
        // entry with the highest index. Unity's overloaded null check also catches destroyed
        // AudioSource components.
        for (var i = m_AudioSourceList.Count - 1; i >= 0; --i)
        {
            if (m_AudioSourceList[i] == null || m_AudioSourceList[i].audioSource == null)
            {
                m_AudioSourceList.RemoveAt(i);
            }
            else if (!m_AudioSourceList[i].audioSource.isPlaying)
            {
                return m_AudioSourceList[i];
            }
        }

        // All entries are busy, so a source is added with linear rolloff to 50 units. The 3D Play
        // replaces these settings when a config line exists.
        var newVT = gameObject.AddComponent<AudioSource>();
        newVT.playOnAwake = false;
        newVT.rolloffMode = AudioRolloffMode.Linear;
        newVT.maxDistance = 50;
        var item = new AudioSourceItem() { audioSource = newVT };
        m_AudioSourceList.Add(item);
        return item;
    }
    

    public override void Play(AudioClip clip, int version, bool stopMainAudio = true, bool loop = false, float volume = 1f, float volumeScale = 1f)
    {
        if (version == m_Version)
        {
            var item = GetGetIdleAudioSource();
            // clip.name is read here, so a null clip throws.
            item.clipName = clip.name;
            item.audioSource.clip = clip;
            item.audioSource.loop = loop;
            item.audioSource.volume = volume * SoundManager.TotalVolume;

            if (loop)
            {
                item.audioSource.volume *= volumeScale;
                item.audioSource.Play();
            }
            else
            {
                item.audioSource.PlayOneShot(clip, volumeScale);
            }
        }
    }

    //  播放有disstance参数的声音
    public override void Play(string clipName, AudioClip clip, int version, bool stopMainAudio = true, bool loop = false, float volume = 1f)
    {
        if (version == m_Version)
        {
            var item = GetGetIdleAudioSource();
            item.clipName = clipName;
            // tag is the game object's tag from Component.tag, not a parameter of this method.
            item.tag = tag;
            item.audioSource.loop = loop;
            item.audioSource.spatialBlend = 1;
            item.audioSource.volume = volume * SoundManager.TotalVolume;
            if (item.audioSource.clip != clip)
            {
                item.audioSource.clip = clip;
            }

            ConfigAudioClipLine clipLine;
            Logic.ConfigMgr.GetTextCfg<ConfigAudioClip>().TryGet(clipName, out clipLine);
            if (clipLine != null)
            {
                //计算用到的动画曲线值，用2位精度，曲线不会超过一位小数
                float itemKey = clipLine.MinDistanceVolume * 100 + clipLine.MaxDistanceVolume;
                if (!m_curveDic.ContainsKey(itemKey))
                {
                    AnimationCurve curve = new AnimationCurve();
                    curve.AddKey(0, clipLine.MinDistanceVolume);
                    curve.AddKey(1, clipLine.MaxDistanceVolume);
                    m_curveDic.Add(itemKey, curve);
                }

                // The curve is set on every call, unlike the base class, because each call may
                // land on a different pooled source.
                item.audioSource.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_curveDic[itemKey]);
                item.audioSource.minDistance = clipLine.MinDistance;
                item.audioSource.maxDistance = clipLine.MaxDistance;
                item.audioSource.rolloffMode = AudioRolloffMode.Custom;
                m_lastCurveKey = itemKey;
            }
            item.audioSource.Play();

        }
    }

    public override void Stop()
    {
        ++m_Version;


        // Stops every playing entry and prunes dead ones, iterating backwards for the same reason
        // as GetGetIdleAudioSource.
        for (var i = m_AudioSourceList.Count - 1; i >= 0; --i)
        {
            if (m_AudioSourceList[i] == null || m_AudioSourceList[i].audioSource == null)
            {
                m_AudioSourceList.RemoveAt(i);
            }
            else if (m_AudioSourceList[i].audioSource.isPlaying)
            {
                m_AudioSourceList[i].audioSource.Stop();
            }
        }

    }

}
