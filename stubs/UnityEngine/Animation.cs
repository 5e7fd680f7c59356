// Stand-in for the Unity engine: Animator, Animation and AudioSource; nothing is played, the state set is kept and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int m_hash;
        public int shortNameHash => m_hash;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == m_hash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        readonly Dictionary<int, AnimatorStateInfo> m_states = new Dictionary<int, AnimatorStateInfo>();

        public float speed { get; set; } = 1f;

        // Unity hashes names with CRC-32; any stable hash serves here.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        public void SetBool(string name, bool value) { m_params[name] = value; }
        public bool GetBool(string name) => m_params.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) { m_params[name] = value; }
        public float GetFloat(string name) => m_params.TryGetValue(name, out object v) && v is float f ? f : 0f;

        // The state played last on a layer (-1 means the first) is its current state.
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            m_states[Math.Max(layer, 0)] = new AnimatorStateInfo { m_hash = stateNameHash, normalizedTime = normalizedTime };
        }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            m_states.TryGetValue(layerIndex, out AnimatorStateInfo s) ? s : new AnimatorStateInfo();
    }

    public sealed class AnimationState
    {
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        public AnimationClip clip { get; set; }
        public bool isPlaying { get; private set; }

        public AnimationState this[string name] => m_states.TryGetValue(name, out AnimationState s) ? s : null;
        public void AddClip(AnimationClip clip, string newName) { m_states[newName] = new AnimationState(); }
        /// <summary>A blank placeholder holds each clip the code plays: playing one makes its state.</summary>
        public bool Play(string animation)
        {
            if (!m_states.ContainsKey(animation))
                m_states[animation] = new AnimationState();
            isPlaying = true;
            return true;
        }
        /// <summary>
        /// Unity queues the animation to start once the current one ends; here it starts only when
        /// nothing is playing and is dropped otherwise.
        /// </summary>
        public void PlayQueued(string animation) { if (!isPlaying) Play(animation); }
        public void Stop() { isPlaying = false; }
    }

    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioSourceCurveType { CustomRolloff = 0 }

    public sealed class AnimationCurve
    {
        readonly List<Vector2> m_keys = new List<Vector2>();
        public int AddKey(float time, float value)
        {
            m_keys.Add(new Vector2(time, value));
            return m_keys.Count - 1;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        // A play that does not loop, and a one-shot, end when their clip does (a blank placeholder
        // clip holds one second of silence), so sources the code pools come free again.
        bool m_playing;
        float m_end, m_oneShotEnd;
        static float Length(AudioClip c) => c.frequency > 0 ? (float)c.samples / c.frequency : 1f;
        public bool isPlaying => m_playing && (loop || Time.realtimeSinceStartup < m_end) || Time.realtimeSinceStartup < m_oneShotEnd;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool bypassReverbZones { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public float time { get; set; }
        public float spatialBlend { get; set; }
        public float spread { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }

        public void Play() { m_playing = clip != null; time = 0; if (m_playing) m_end = Time.realtimeSinceStartup + Length(clip); }
        public void Stop() { m_playing = false; m_oneShotEnd = 0; }
        public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) m_oneShotEnd = Math.Max(m_oneShotEnd, Time.realtimeSinceStartup + Length(clip)); }
        /// <summary>
        /// The curve is dropped here, unlike Unity, which gives the source that rolloff curve.
        /// </summary>
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }
    }

    public sealed class AudioListener : Behaviour { }
}
