/*
 * Plays interface sounds with one source per clip name under the root object. Different clips can
 * sound together, while repeating a clip restarts it on its own source. Clips are cached by name,
 * and each play scales its volume by a per-clip factor from the ConfigAudioClip table, which
 * defaults to 1. StopSound finds the source by name, Stop stops all sources, and Update does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using Logic;

public class UISoundService : ISoundService
{
    protected List<AudioSourceWrap> m_AudioSourceList = new List<AudioSourceWrap>();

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
                    Stop();
                }
                m_Playable = value;
            }
        }
    }
    private Dictionary<string, AudioClip> m_audioDic;

    public UISoundService(GameObject root)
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
            for (int i = 0; i < m_AudioSourceList.Count; i++)
            {
                if (m_AudioSourceList[i] != null)
                {
                    m_AudioSourceList[i].mute = m_Mute;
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

    public void PlaySound(string clipName, float volume = 1f, bool isLoop = false)
    {
        if (!m_Playable)
        {
            return;
        }
        // Null or empty names return before any source is created, since the clip name also names
        // the source object.
        if (clipName.IsNullOrEmpty())
            return;
        AudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap(clipName);

        int version = ++audioSourceWrap.version;

        // The scale is read at request time and captured for the load callback.
        float VolumeScale = 1f;
        ConfigAudioClipLine clipConfig;
        if (ConfigMgr.GetTextCfg<ConfigAudioClip>().TryGet(clipName, out clipConfig)){
            VolumeScale = clipConfig.VolumeScale;
        }
        if (m_audioDic.ContainsKey(clipName))
        {
            AudioClip clip = m_audioDic[clipName];
            if (m_Playable && clip != null)
            {
                audioSourceWrap.Play(clip, version, true, isLoop, volume, VolumeScale);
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
                    audioSourceWrap.Play(clip, version, true, isLoop, volume, VolumeScale);
                }
            });
        }

    }

    public void StopSound(string clipName)
    {
        if (!m_Playable)
        {
            return;
        }

        AudioSourceWrap audioSourceWrap = GetAudioSourceWrap(clipName);
        if (audioSourceWrap != null)
        {
            audioSourceWrap.Stop();
        }
    }

    protected AudioSourceWrap GetIdleAudioSourceWrap(string clipName)
    {
        for (int i = 0; i < m_AudioSourceList.Count; i++)
        {
            // Sources are matched by their object's name, which GetIdleAudioSourceWrap sets to the
            // clip name. Null entries, such as destroyed ones, are skipped.
            if (m_AudioSourceList[i] != null && m_AudioSourceList[i].name == clipName)
            {
                return m_AudioSourceList[i];
            }
        }
        GameObject go = new GameObject(clipName);
        go.transform.SetParent(m_AudioObjRoot.transform);

        AudioSourceWrap audioSourceWrap = go.AddComponent<AudioSourceWrap>();
        audioSourceWrap.mute = m_Mute;
        audioSourceWrap.PlayOnAwake = false;
        m_AudioSourceList.Add(audioSourceWrap);
        return audioSourceWrap;
    }
    /// <summary>
    /// Lookup only: unlike GetIdleAudioSourceWrap, it returns null for an unknown name rather than
    /// creating a source.
    /// </summary>
    protected AudioSourceWrap GetAudioSourceWrap(string clipName)
    {
        for (int i = 0; i < m_AudioSourceList.Count; i++)
        {
            if (m_AudioSourceList[i] != null && m_AudioSourceList[i].name == clipName)
            {
                return m_AudioSourceList[i];
            }
        }
        return null;
    }
}
