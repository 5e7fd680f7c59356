// Stand-in for the DOTween library: DOTween.To tweens of float and Vector2 values, advanced on the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Internal;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { OutQuad = 6, InOutQuad = 7 }
    public enum LogBehaviour { Default = 0 }
    public interface IDOTweenInit { }

    public abstract class Tween
    {
        internal float m_duration, m_elapsed;
        internal Ease m_ease = Ease.OutQuad;
        internal TweenCallback m_onComplete;
        internal bool m_started;

        internal abstract void Start();
        internal abstract void Apply(float eased);

        // Advances by dt seconds; true once the tween has completed.
        internal bool Advance(float dt)
        {
            if (!m_started) { m_started = true; Start(); }
            m_elapsed += dt;
            float t = m_duration <= 0 ? 1f : Math.Min(1f, m_elapsed / m_duration);
            Apply(Evaluate(m_ease, t));
            if (t < 1f) return false;
            m_onComplete?.Invoke();
            return true;
        }

        static float Evaluate(Ease ease, float t)
        {
            return ease == Ease.InOutQuad ? (t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t) : t * (2 - t);
        }
    }

    public abstract class Tweener : Tween { }

    sealed class Tweener<T> : Tweener
    {
        readonly DOGetter<T> m_getter;
        readonly DOSetter<T> m_setter;
        readonly T m_end;
        readonly Func<T, T, float, T> m_lerp;
        T m_start;

        internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            m_getter = getter; m_setter = setter; m_end = endValue; m_duration = duration; m_lerp = lerp;
        }
        internal override void Start() { m_start = m_getter(); }
        internal override void Apply(float eased) { m_setter(m_lerp(m_start, m_end, eased)); }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_tweens = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.OnFrame += Update;
            PlayerLoop.OnReset += s_tweens.Clear;
        }

        /// <summary>
        /// Init here only returns null and applies none of its options, whereas DOTween's own Init
        /// returns a settings object and applies recycling, safe mode and log behaviour.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) => null;

        // A tween takes its start value from the getter on its first frame and then runs on the scaled game time.
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new Tweener<float>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
            Add(new Tweener<Vector2>(getter, setter, endValue, duration, Vector2.LerpUnclamped));

        static Tweener Add(Tweener t)
        {
            s_tweens.Add(t);
            return t;
        }

        // Like DOTween's safe mode, a tween whose callback throws is logged and dropped.
        static void Update()
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                bool done;
                try { done = t.Advance(Time.deltaTime); }
                catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) s_tweens.Remove(t);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.m_onComplete = action; return t; }
    }
}
