/*
 * Plays effect sounds on a given GameObject's own audio source or at a world position on pooled
 * positional sources, and keeps a pool of sources under the root object, all sharing one
 * name-keyed clip cache. Each play request bumps the chosen source's version counter, then either
 * plays a cached clip at once or loads it and plays when the load completes. Mute is copied to
 * every tracked source and to each newly created one, while Stop reaches only the pool under the
 * root. Update does nothing, so no per-frame call is needed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FxSoundService : ISoundService
{
    /// <summary>
    /// Pool of sources parented under the root object and grown by GetIdleAudioSourceWrap.
    /// </summary>
    protected List<AudioSourceWrap> m_AudioSourceList = new List<AudioSourceWrap>();
    /// <summary>
    /// 记录挂在GameObject身上的AudioSource
    /// </summary>
    protected List<AudioSourceWrap> m_GoAudioSourceList = new List<AudioSourceWrap>();
    /// <summary>
    /// Sources used by PlaySoundAtPos. Their objects are hidden in the hierarchy and not parented
    /// to the root.
    /// </summary>
    protected List<AudioSourceWrap> m_PosSourceWrapList = new List<AudioSourceWrap>();

    protected bool m_Playable = true;
    protected GameObject m_AudioObjRoot = null;
    public bool playable
    {
        get { return m_Playable; }
        set
        {
            if (m_Playable != value)
            {
                if (!value)
                {
                    // Stop is called while m_Playable is still true, because Stop does nothing
                    // once it is false.
                    Stop();
                }
                m_Playable = value;
            }
        }
    }
    private Dictionary<string, AudioClip> m_audioDic;
    public FxSoundService(GameObject root)
    {
        m_AudioObjRoot = root;
        m_audioDic = new Dictionary<string, AudioClip>();
    }
    protected bool m_Mute;
    public bool mute
    {
        get { return m_Mute; }
        set
        {
            if (m_Mute == value)
            {
                return;
            }
            m_Mute = value;
            // Mute is pushed to the pooled sources, the GameObject sources and the positional
            // sources.
            for (int i = 0; i < m_AudioSourceList.Count; i++)
            {
                if (m_AudioSourceList[i] != null)
                {
                    m_AudioSourceList[i].mute = m_Mute;
                }
            }

            for (int i = 0; i < m_GoAudioSourceList.Count; i++)
            {
                AudioSourceWrap audioSourceWrap = m_GoAudioSourceList[i];
                if (audioSourceWrap != null)
                {
                    audioSourceWrap.mute = m_Mute;
                }
            }

            for (int i = 0; i < m_PosSourceWrapList.Count; i++)
            {
                if (m_PosSourceWrapList[i] != null)
                {
                    m_PosSourceWrapList[i].mute = m_Mute;
                }
            }
        }
    }

    public void Play()
    {
        if (!m_Playable)
        {
            return;
        }

    }

    public void Stop()
    {

        if (!m_Playable)
        {
            return;
        }

        // Only the pool under the root is stopped; sources on GameObjects and at positions keep
        // playing.
        for (int i = 0; i < m_AudioSourceList.Count; i++)
        {
            if (m_AudioSourceList[i] != null)
            {
                m_AudioSourceList[i].Stop();
            }
        }

    }

    public void Pause()
    {
        if (!m_Playable)
        {
            return;
        }

    }

    public void UnPause()
    {
        if (!m_Playable)
        {
            return;
        }

    }

    public void Update()
    {
       
    }

    public void Clear()
    {
        m_audioDic.Clear();
    }

    public void PlayMixSoundOnGameObject(GameObject go, string clipName,string tag = "", bool loop = false,bool replaySameClip=true)
    {
        PlaySoundOnGameObject<MixAudioSourceWrap>(go, clipName,tag,loop,replaySameClip);
    }

    public void PlaySoundOnGameObject(GameObject go, string clipName, string tag = "", bool loop = false, bool replaySameClip = true)
    {
        PlaySoundOnGameObject<AudioSourceWrap>(go, clipName, tag, loop, replaySameClip);
    }
    protected void PlaySoundOnGameObject<T>(GameObject go, string clipName, string tag = "", bool loop = false, bool replaySameClip = true) where T : AudioSourceWrap
    {
        if (!m_Playable)
        {
            return;
        }

        if (go == null)
        {
            return;
        }

        // GetComponent matches any AudioSourceWrap, including derived types, so an existing
        // component is reused whatever T is. T is added only when the object has none.
        AudioSourceWrap audioSourceWrap = go.GetComponent<AudioSourceWrap>();
        if (audioSourceWrap == null)
        {
            audioSourceWrap = (AudioSourceWrap)go.AddComponent<T>();
            audioSourceWrap.mute = m_Mute;
            audioSourceWrap.PlayOnAwake = false;
        }
        // The source is tracked so that later mute changes reach it. Contains keeps it from being
        // listed twice when the same object plays again.
        if (!m_GoAudioSourceList.Contains(audioSourceWrap))
            m_GoAudioSourceList.Add(audioSourceWrap);

        int version = ++audioSourceWrap.version;

        if (m_audioDic.ContainsKey(clipName))
        {
            AudioClip clip = m_audioDic[clipName];
            if (m_Playable && clip != null)
            {
                audioSourceWrap.Play(clipName, clip, version, true, loop, AudioManager.FightSoundVolume);
            }
        }
        else
        {
            string name = clipName;
            ResourceManager.LoadAudio(StringMapping.GetSoundFxPath(clipName), delegate (AudioClip clip)
            {
                if (!m_audioDic.ContainsKey(name))
                {
                    m_audioDic.Add(name, clip);
                }

                // The object may be destroyed while the clip loads; a destroyed Unity component
                // compares equal to null, so the play is skipped. Volume is read from AudioManager
                // when the load completes, not when the request is made.
                if (m_Playable && clip != null && audioSourceWrap != null)
                {
                    audioSourceWrap.Play(clipName, clip, version, true, loop, AudioManager.FightSoundVolume);
                }
            });
        }
    }

    public void StopSoundOnGameObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }

        // Stops whatever source the object already has, without creating one and without checking
        // m_Playable.
        AudioSourceWrap audioSourceWrap = go.GetComponent<AudioSourceWrap>();
        if (audioSourceWrap != null)
        {
            audioSourceWrap.Stop();
        }
    }

    public void PlaySoundAtPos(Vector3 pos, string clipName)
    {
        // A source is taken and moved even when playback is disabled; only the Play calls check
        // m_Playable.
        AudioSourceWrap audioSourceWrap = GetPosIdleAudioSourceWrap();
        audioSourceWrap.transform.position = pos;
        int version = ++audioSourceWrap.version;

        if (m_audioDic.ContainsKey(clipName))
        {
            AudioClip clip = m_audioDic[clipName];
            if (m_Playable && clip != null)
            {
                audioSourceWrap.Play(clipName, clip, version, true, false, AudioManager.FightSoundVolume);
            }
        }
        else
        {
            string name = clipName;
            ResourceManager.LoadAudio(StringMapping.GetSoundFxPath(clipName), delegate (AudioClip clip)
            {
                if (!m_audioDic.ContainsKey(name))
                {
                    m_audioDic.Add(name, clip);
                }

                if (m_Playable && clip != null)
                {
                    audioSourceWrap.Play(clipName, clip, version, true, false, AudioManager.FightSoundVolume);
                }
            });
        }

    }


    protected AudioSourceWrap GetIdleAudioSourceWrap(string clipName)
    {
        for (int i = 0; i < m_AudioSourceList.Count; i++)
        {
            // A source is reused only when it exists, is not playing and its flag is not the
            // string "using".
            if (m_AudioSourceList[i] != null && (string)m_AudioSourceList[i].flag != "using" && !m_AudioSourceList[i].isPlaying)
            {
                return m_AudioSourceList[i];
            }
        }
        // The name is built from the pool size before the add, so the first source is FxSound0.
        GameObject go = new GameObject("FxSound" + m_AudioSourceList.Count);
        go.transform.SetParent(m_AudioObjRoot.transform);

        AudioSourceWrap audioSourceWrap = go.AddComponent<AudioSourceWrap>();
        audioSourceWrap.reverbZoneMix = 1.1f;
        audioSourceWrap.mute = m_Mute;
        audioSourceWrap.flag = "using";
        audioSourceWrap.PlayOnAwake = false;
        m_AudioSourceList.Add(audioSourceWrap);
        return audioSourceWrap;
    }

    protected AudioSourceWrap GetPosIdleAudioSourceWrap()
    {
        bool has = false;
        for (int i = 0; i < m_PosSourceWrapList.Count; i++)
        {
            if (m_PosSourceWrapList[i] != null)
            {
                has = true;
                if (!m_PosSourceWrapList[i].isPlaying)
                {
                    return m_PosSourceWrapList[i];
                }
            }
        }

        // When every entry is null, for example because its object was destroyed, the list is
        // cleared and names restart. With [null, null] the new source is PosSound0; with [null,
        // playing] nothing is cleared and the new source is PosSound2.
        if (!has)
        {
            m_PosSourceWrapList.Clear();
        }

        GameObject go = new GameObject("PosSound" + m_PosSourceWrapList.Count);
        go.hideFlags = HideFlags.HideInHierarchy;

        AudioSourceWrap audioSourceWrap = go.AddComponent<AudioSourceWrap>();
        audioSourceWrap.reverbZoneMix = 1.1f;
        audioSourceWrap.mute = m_Mute;
        audioSourceWrap.PlayOnAwake = false;
        m_PosSourceWrapList.Add(audioSourceWrap);
        return audioSourceWrap;
    }
}
