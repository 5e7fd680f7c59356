/*
 * Plays one sound at a time, or an ordered sequence of sounds, on a single lazily created
 * VTAudioSourceWrap placed under the root object, and caches loaded clips by name. PlaySound and
 * PlaySoundSequence both bump the source's version counter and clear any pending sequence, so the
 * latest request replaces the earlier one. PlaySoundSequence starts the first task at once and
 * queues the rest. Update must then be called every frame: while m_CheckSequencePlay is set, it
 * starts the next queued task whenever the source has stopped playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BgSoundService : ISoundService
{
    /// <summary>
    /// Tasks waiting behind the current one. PlaySoundSequence fills it and Update drains it one
    /// task per stop, while PlaySound and a new sequence empty it.
    /// </summary>
    protected Queue<AudioTask> m_AudioTaskQueue = new Queue<AudioTask>();

    protected bool m_Playable = true;
    protected GameObject m_AudioObjRoot = null;
    public bool playable
    {
        get { return m_Playable; }
        set
        {
            // Stop runs before m_Playable is cleared because Stop returns early when playback is
            // disabled; setting the field first would leave the current sound playing.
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
    /// <summary>
    /// Clip cache keyed by clip name. A load that yields null is cached too, so later requests for
    /// that name find the entry and play nothing without loading again.
    /// </summary>
    private Dictionary<string, AudioClip> m_audioDic;
    public BgSoundService(GameObject root)
    {
        m_AudioObjRoot = root;
        m_audioDic = new Dictionary<string, AudioClip>();
    }

    public VTAudioSourceWrap m_AudioSourceWrap;

    int m_PlayVersion;

    /// <summary>
    /// Gate for Update. It is true only while a sequence clip has been started, and false while a
    /// sequence is being set up or the next clip is still loading.
    /// </summary>
    protected bool m_CheckSequencePlay;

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
            // Only an existing source is updated. GetIdleAudioSourceWrap copies m_Mute when it
            // creates one, so a mute set earlier still applies.
            if (m_AudioSourceWrap != null)
            {
                m_AudioSourceWrap.mute = m_Mute;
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

        if (m_AudioSourceWrap != null)
        {
            m_AudioSourceWrap.Stop();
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
        // A task is taken only once the source has stopped, so three queued tasks need three stops
        // to empty the queue. Each task keeps the playVersion stamped when its sequence began.
        if (m_CheckSequencePlay && !m_AudioSourceWrap.isPlaying)
        {
            if (m_AudioTaskQueue.Count > 0)
            {
                AudioTask audioTask = m_AudioTaskQueue.Dequeue();

                if (m_audioDic.ContainsKey(audioTask.clipName))
                {
                    AudioClip clip = m_audioDic[audioTask.clipName];
                    if (m_Playable && clip != null)
                    {
                        m_CheckSequencePlay = true;
                        m_AudioSourceWrap.Play(clip, audioTask.playVersion, true, audioTask.loop, audioTask.volume);
                    }
                }
                else
                {
                    string clipName = audioTask.clipName;
                    // If the clip is not cached yet, it is loaded here and played when the load
                    // completes. The queue is not advanced meanwhile, because sequence checking
                    // is paused until the load completes.
                    m_CheckSequencePlay = false;
                    ResourceManager.LoadAudio(StringMapping.GetSoundFxPath(clipName), delegate (AudioClip clip)
                    {
                        // Another load for the same name may have completed first, and Add would
                        // throw on the duplicate key.
                        if (!m_audioDic.ContainsKey(clipName))
                        {
                            m_audioDic.Add(clipName, clip);
                        }

                        if (m_Playable && clip != null)
                        {
                            m_AudioSourceWrap.Play(clip, audioTask.playVersion, true, audioTask.loop, audioTask.volume);
                        }
                        m_CheckSequencePlay = true;
                    });
                }

            }
        }
        
    }

    public void Clear()
    {
        m_audioDic.Clear();
    }

    public void PlaySound(string clipName, bool stopMainAudio = true, bool loop = false, float volume = 0.8f)
    {
        if (!m_Playable)
        {
            return;
        }

        VTAudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
        // Each request increments the source's counter and passes the new value to Play. The load
        // callback captures it, so a late load still plays with the number from its own request.
        int version = ++audioSourceWrap.version;

        // A single sound cancels any sequence in progress. Checking is switched off and the queue
        // emptied, so Update does not start a leftover task.
        m_CheckSequencePlay = false;
        m_AudioTaskQueue.Clear();

        if (m_audioDic.ContainsKey(clipName))
        {
            AudioClip clip = m_audioDic[clipName];
            if (m_Playable && clip != null)
            {
                audioSourceWrap.Play(clip, version, stopMainAudio, loop, volume, 1f);
            }
        }
        else
        {
            string name = clipName;
            ResourceManager.LoadAudio(StringMapping.GetSoundFxPath(name), delegate (AudioClip clip)
            {
                if (!m_audioDic.ContainsKey(name))
                {
                    m_audioDic.Add(name, clip);
                }

                if (m_Playable && clip != null)
                {
                    audioSourceWrap.Play(clip, version, stopMainAudio, loop, volume, 1f);
                }
            });
        }

    }

    public virtual void PlaySoundSequence(Queue<AudioTask> audioTaskQueue)
    {
        if (!m_Playable)
        {
            return;
        }

        m_AudioTaskQueue.Clear();
        m_CheckSequencePlay = false;

        if (audioTaskQueue.Count > 0)
        {
            // Every task except the last has loop forced off, because a looping clip would not
            // stop and Update would not advance. For tasks A, B and C with loop set, only C still
            // loops.
            AudioTask firstAudioTask = audioTaskQueue.Dequeue();
            if (audioTaskQueue.Count > 0)
            {
                firstAudioTask.loop = false;
            }
            VTAudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
            int version = ++audioSourceWrap.version;

            if (m_audioDic.ContainsKey(firstAudioTask.clipName))
            {
                AudioClip clip = m_audioDic[firstAudioTask.clipName];
                if (m_Playable && clip != null)
                {
                    // Checking turns on only when the first clip actually starts; when the clip
                    // must be loaded, the callback turns it on instead.
                    m_CheckSequencePlay = true;
                    audioSourceWrap.Play(clip, version, true, firstAudioTask.loop, firstAudioTask.volume);
                }
            }
            else
            {
                string name = firstAudioTask.clipName;
                ResourceManager.LoadAudio("SoundFx/" + firstAudioTask.clipName, delegate (AudioClip clip)
                {

                    if (!m_audioDic.ContainsKey(name))
                    {
                        m_audioDic.Add(name, clip);
                    }

                    if (m_Playable && clip != null)
                    {
                        m_CheckSequencePlay = true;
                        audioSourceWrap.Play(clip, version, true, firstAudioTask.loop, firstAudioTask.volume);
                    }
                });
            }
            //先把所有待播放的音效剪辑入队
            while (audioTaskQueue.Count > 0)
            {
                AudioTask audioTask = audioTaskQueue.Dequeue();
                if (audioTaskQueue.Count > 0)
                {
                    audioTask.loop = false;
                }
                // Queued tasks reuse the first task's version instead of bumping the counter
                // again.
                audioTask.playVersion = version;

                // Uncached clips are loaded now so that they are usually cached by the time Update
                // reaches them. These loads only fill the cache and play nothing.
                if (!m_audioDic.ContainsKey(audioTask.clipName))
                {
                    string name = audioTask.clipName;
                    ResourceManager.LoadAudio("SoundFx/" + audioTask.clipName, delegate (AudioClip clip)
                    {
                        if (!m_audioDic.ContainsKey(name))
                        {
                            m_audioDic.Add(name, clip);
                        }

                    });
                }
                m_AudioTaskQueue.Enqueue(audioTask);
            }
        }
    }

    protected VTAudioSourceWrap GetIdleAudioSourceWrap()
    {
        // One source serves all requests. It is created on first use as a child of the root
        // object.
        if (m_AudioSourceWrap != null)
        {
            return m_AudioSourceWrap;
        }

        GameObject go = new GameObject("BgSoundService");
        go.transform.SetParent(m_AudioObjRoot.transform);

        m_AudioSourceWrap = go.AddComponent<VTAudioSourceWrap>();
        m_AudioSourceWrap.bypassReverbZones = true;
        m_AudioSourceWrap.mute = m_Mute;
        m_AudioSourceWrap.PlayOnAwake = false;
        return m_AudioSourceWrap;
    }
}
