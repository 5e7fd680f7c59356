/*
 * Plays speech clips on a single lazily created source under the root object, either alone, after
 * a timer delay or as an ordered sequence, and caches loaded clips by name. Each request bumps the
 * source's version counter. PlaySound and a new sequence empty the pending queue, while a delayed
 * request empties it only if nothing newer arrived during the delay. Update must run every frame:
 * it starts the next queued task once the source stops and, after FadeStop, lowers the volume over
 * half a second before stopping the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeechSoundService : ISoundService
{
    /// <summary>
    /// Tasks waiting behind the current one; Update takes one each time the source has stopped.
    /// </summary>
    protected Queue<AudioTask> m_AudioTaskQueue = new Queue<AudioTask>();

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
                    // Stop is called before m_Playable is cleared, since Stop returns early when
                    // playback is disabled.
                    Stop();
                }
                m_Playable = value;
            }
        }
    }
    private Dictionary<string, AudioClip> m_audioDic;
    public SpeechSoundService(GameObject root)
    {
        m_AudioObjRoot = root;
        m_audioDic = new Dictionary<string, AudioClip>();
    }

    protected AudioSourceWrap m_AudioSourceWrap;

    int m_PlayVersion;
    /// <summary>
    /// Lets Update advance the queue. It is false while a sequence is being set up or a queued clip
    /// is loading.
    /// </summary>
    protected bool m_CheckSequencePlay;

    /// <summary>
    /// Fade state. FadeStop sets m_isCrossFading and Update clears it. m_fadeValue runs from 0 to
    /// just past 1, and m_musicVolume is the level the fade starts from.
    /// </summary>
    private bool m_isCrossFading;
    private float m_fadeValue;
    private float m_musicVolume;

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
                    // Checking pauses while the clip loads, so Update does not take more tasks.
                    // The callback plays the clip and turns checking back on.
                    m_CheckSequencePlay = false;
                    ResourceManager.LoadAudio("SoundFx/" + audioTask.clipName, delegate (AudioClip clip)
                    {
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
        // The fade works on the same single source. If none exists, GetIdleAudioSourceWrap creates
        // one, which is not playing, so the fade simply ends.
        if (m_isCrossFading)
        {
            AudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
            if (audioSourceWrap.isPlaying)
            {
                // Volume is set before the step, so it falls from m_musicVolume toward zero. With
                // m_musicVolume 0.4 and m_fadeValue 0.5, the volume is 0.2. At 60 frames per
                // second each step adds about 0.033, so the fade lasts about 30 frames.
                audioSourceWrap.volume = (1f - m_fadeValue) * m_musicVolume;
                m_fadeValue += Time.deltaTime / 0.5f;
                if (m_fadeValue > 1f)
                {
                    m_isCrossFading = false;
                    audioSourceWrap.Stop();
                }
            }
            else
            {
                m_isCrossFading = false;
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
        // The fade start level is recorded only here, as volume times SoundManager.TotalVolume;
        // for example, 0.8 times 0.5 gives 0.4. Delayed and sequence plays leave the previous
        // value in place.
        m_musicVolume = volume * SoundManager.TotalVolume;
        AudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
        int version = ++audioSourceWrap.version;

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
    public void PlaySoundDelay(string clipName,float delaySec,bool stopMainAudio = true, bool loop = false, float volume = 0.8f)
    {
        if (!m_Playable)
        {
            return;
        }

        AudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
        // The version is bumped at request time, not when the timer fires, so any request made
        // during the delay changes it.
        int version = ++audioSourceWrap.version;
        TimerManager.SetTimeOut(delaySec, () =>
        {
            // The queue is cleared when the timer fires, and only if no later request has bumped
            // the version during the delay.
            if (version == audioSourceWrap.version)
            {
                m_CheckSequencePlay = false;
                m_AudioTaskQueue.Clear();
            }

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
                // Delayed clips load from the SpeechFx folder; the other loads in this class use
                // the SoundFx path.
                ResourceManager.LoadAudio("SpeechFx/" + clipName, delegate (AudioClip clip)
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
        });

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
            AudioTask firstAudioTask = audioTaskQueue.Dequeue();
            // All tasks but the last lose their loop flag, because a looping clip does not stop
            // and Update would not move on.
            if (audioTaskQueue.Count > 0)
            {
                firstAudioTask.loop = false;
            }
            AudioSourceWrap audioSourceWrap = GetIdleAudioSourceWrap();
            int version = ++audioSourceWrap.version;

            if (m_audioDic.ContainsKey(firstAudioTask.clipName))
            {
                AudioClip clip = m_audioDic[firstAudioTask.clipName];
                if (m_Playable && clip != null)
                {
                    // Checking starts only once the first clip is actually playing; if the clip
                    // must be loaded, the callback enables it instead.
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
                // Queued tasks are stamped with the first task's version rather than bumping the
                // counter again.
                audioTask.playVersion = version;

                // Uncached clips are loaded ahead of time, into the cache only; Update plays them
                // later.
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

    /// <summary>
    /// Only starts the fade. Update ramps the volume down and stops the source, and it ends the
    /// fade early if the source is not playing.
    /// </summary>
    public void FadeStop()
    {
        m_isCrossFading = true;
        m_fadeValue = 0f;
    }

    protected AudioSourceWrap GetIdleAudioSourceWrap()
    {
        if (m_AudioSourceWrap != null)
        {
            return m_AudioSourceWrap;
        }

        GameObject go = new GameObject("SpeechSoundService");
        go.transform.SetParent(m_AudioObjRoot.transform);

        m_AudioSourceWrap = go.AddComponent<AudioSourceWrap>();
        m_AudioSourceWrap.bypassReverbZones = true;
        m_AudioSourceWrap.mute = m_Mute;
        m_AudioSourceWrap.PlayOnAwake = false;
        return m_AudioSourceWrap;
    }
}
