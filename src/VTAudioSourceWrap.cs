/*
 * Plays one clip at a time on a main AudioSource and cross-fades when the clip changes. The
 * playing source is swapped into the back slot and faded out over half a second while the new clip
 * starts on the main slot. The fade is a closure stored in m_VolumeTransitionAct and ticked by
 * Update. Play keeps AudioSourceWrap's version check, and both Play and Stop empty
 * m_AudioTaskQueue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 声音管理器
/// </summary>
public class VTAudioSourceWrap : AudioSourceWrap
{
    protected AudioSource m_BackAudioSource;
    /// <summary>
    /// 声音过度时候委托
    /// </summary>
    protected System.Action m_VolumeTransitionAct;
    //声音过度时间
    protected float m_RemainTransitionTime;

    protected Queue<AudioTask> m_AudioTaskQueue = new Queue<AudioTask>();

    public override bool mute
    {
        get
        {
            return mainAudioSource.mute;
        }
        set
        {
            mainAudioSource.mute = value;
            backAudioSource.mute = value;
        }
    }

    protected virtual AudioSource backAudioSource
    {
        get
        {
            if (m_BackAudioSource == null)
            {
                m_BackAudioSource = gameObject.AddComponent<AudioSource>();
            }
            return m_BackAudioSource;
        }
    }

    public override bool PlayOnAwake
    {
        get { return mainAudioSource.playOnAwake; }
        set { mainAudioSource.playOnAwake = value; }
    }

    protected void Update()
    {
        if (m_VolumeTransitionAct != null)
        {
            m_VolumeTransitionAct();
        }
    }

    public override void Play(AudioClip clip, int version, bool stopMainAudio = true, bool loop = false, float volume = 0.8f, float volumeScale = 1f)
    {
        if (version == m_Version)
        {
            m_AudioTaskQueue.Clear();

            // If the same clip is already playing, only loop and volume change, and volumeScale is
            // not applied on this path.
            if (mainAudioSource.clip == clip && mainAudioSource.isPlaying)
            {
                mainAudioSource.loop = loop;
                mainAudioSource.volume = volume * SoundManager.TotalVolume;
                return;
            }
            else if (mainAudioSource.isPlaying)
            {
                // The swap must come first, because SetupTransition fades m_BackAudioSource, which
                // now holds the old main.
                SwapAudio();
                SetupTransition(stopMainAudio);
            }

            // After the swap, main is the former back source, which may still be fading out the
            // requested clip. For example, A plays, then B, then A again within 0.5 s: A returns
            // to main, B starts fading, and A's volume is restored here without restarting.
            if (mainAudioSource.clip == clip && mainAudioSource.isPlaying)
            {
                mainAudioSource.loop = loop;
                mainAudioSource.volume = volume * SoundManager.TotalVolume;
                return;
            }

            mainAudioSource.clip = clip;
            mainAudioSource.loop = loop;
            mainAudioSource.volume = volume * SoundManager.TotalVolume * volumeScale;


            mainAudioSource.Play();
        }
    }

    public override void Stop()
    {
        ++m_Version;
        m_AudioTaskQueue.Clear();

        mainAudioSource.Stop();
        backAudioSource.Stop();
    }

    /// <summary>
    /// Each frame sets the back volume to startVolume × remaining / 0.5. With start volume 1
    /// and 0.25 s left, the volume is 0.5. The closure clears itself once the time runs out.
    /// </summary>
    protected virtual void SetupTransition(bool stopMainAudio)
    {
        m_RemainTransitionTime = 0.5f;
        // Captured once, so the fade runs linearly from the volume at setup. Replacing the closure
        // halts any earlier fade. Mathf.Max clamps the last frame, where the remaining time drops
        // below zero.
        var startVolume = m_BackAudioSource.volume;
        m_VolumeTransitionAct = () =>
        {
            m_RemainTransitionTime -= Time.deltaTime;
            m_BackAudioSource.volume = Mathf.Max(0, startVolume * m_RemainTransitionTime / 0.5f);
            if (m_RemainTransitionTime <= 0)
            {
                m_VolumeTransitionAct = null;
                // When stopMainAudio is false, the faded source keeps playing at volume 0.
                if (stopMainAudio)
                    m_BackAudioSource.Stop();
            }
        };
    }

    protected virtual void SwapAudio()
    {
        // Reading both properties creates either source if it is missing before the fields are
        // exchanged.
        AudioSource temp = mainAudioSource;
        m_MainAudioSource = backAudioSource;
        m_BackAudioSource = temp;
    }

}
