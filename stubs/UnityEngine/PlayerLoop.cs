// Stand-in for the Unity engine: the frame loop (Start/Update/coroutines/LateUpdate/OnGUI/destruction), Time and coroutine yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Internal
{
    // The host (the player program, or a test) drives the engine through this class.
    public static class PlayerLoop
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_operations = new List<AsyncOperation>();

        // Raised once a frame after Update and the coroutines, before LateUpdate (tween libraries hook here).
        public static event Action OnFrame;
        // Raised by Reset, for libraries that keep state of their own.
        public static event Action OnReset;

        // Runs one frame of deltaTime seconds (unscaled; Time.timeScale scales the game time).
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();

            foreach (AsyncOperation op in s_operations.ToArray()) op.Complete();
            s_operations.Clear();

            MonoBehaviour[] behaviours = s_behaviours.ToArray();
            foreach (MonoBehaviour b in behaviours)
                if (!b.m_started && b.isActiveAndEnabled)
                {
                    b.m_started = true;
                    MonoBehaviour.Call(b.messages.Start);
                }
            // RunFrame has no fixed time step, so this loop sends no FixedUpdate, unlike Unity.
            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && b.isActiveAndEnabled) MonoBehaviour.Call(b.messages.Update);

            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && c.Ready) c.Step();
            s_coroutines.RemoveAll(c => c.m_done);

            OnFrame?.Invoke();

            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && b.isActiveAndEnabled) MonoBehaviour.Call(b.messages.LateUpdate);

            IMGUI.BeginPass();
            // OnGUI is sent once per frame here, while Unity calls it at least for a layout and a
            // repaint event each frame, and once more for each input event.
            foreach (MonoBehaviour b in behaviours)
                if (b.m_started && b.isActiveAndEnabled && b.messages.OnGUI != null) MonoBehaviour.Call(b.messages.OnGUI);
            IMGUI.EndPass();

            foreach (var d in s_toDestroy.ToArray())
                if (d.Value <= Time.time)
                {
                    s_toDestroy.Remove(d);
                    DestroyNow(d.Key);
                }
        }

        // The application quits: every script gets OnApplicationQuit and PlayerPrefs go to disk, as Unity does on exit.
        public static void Quit()
        {
            // Unity then destroys every object on exit, sending OnDisable and OnDestroy. Here
            // objects stay alive and get only OnApplicationQuit.
            foreach (MonoBehaviour b in s_behaviours.ToArray()) MonoBehaviour.Call(b.messages.OnApplicationQuit);
            PlayerPrefs.Save();
        }

        // Forgets every object, coroutine and setting, for a fresh start (tests).
        public static void Reset()
        {
            foreach (GameObject go in s_objects.ToArray()) MarkDestroyed(go);
            s_objects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_toDestroy.Clear();
            s_operations.Clear();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            EventSystems.EventSystem.Reset();
            OnReset?.Invoke();
        }

        internal static IEnumerable<GameObject> AllGameObjects() => s_objects;
        internal static void Register(GameObject go) { s_objects.Add(go); }
        internal static void Register(MonoBehaviour b) { s_behaviours.Add(b); }
        internal static void Enqueue(AsyncOperation op) { s_operations.Add(op); }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine(owner, routine);
            s_coroutines.Add(c);
            c.Step();
            return c;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Coroutine which)
        {
            foreach (Coroutine c in s_coroutines)
                if (c.m_owner == owner && (which == null || c == which)) c.m_done = true;
        }

        internal static void ScheduleDestroy(Object obj, float when) { s_toDestroy.Add(new KeyValuePair<Object, float>(obj, when)); }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) go.Activate(false);
                SendOnDestroy(go);
                go.transform.parent?.m_children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.OnDeactivated();
                    if (mb.m_awoken) MonoBehaviour.Call(mb.messages.OnDestroy);
                }
                c.gameObject.m_components.Remove(c);
                c.m_destroyed = true;
                s_behaviours.Remove(c as MonoBehaviour);
            }
            else obj.m_destroyed = true;
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) MonoBehaviour.Call(mb.messages.OnDestroy);
            foreach (Transform child in go.transform.m_children.ToArray()) SendOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            s_objects.Remove(go);
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour mb) { s_behaviours.Remove(mb); StopCoroutines(mb, null); }
            }
            foreach (Transform child in go.transform.m_children.ToArray()) MarkDestroyed(child.gameObject);
        }

        // Loading a scene: every root object not kept by DontDestroyOnLoad goes; this engine has no scene content to add.
        internal static void UnloadScene()
        {
            foreach (GameObject go in s_objects.Where(g => g.transform.parent == null && !g.m_dontDestroyOnLoad).ToArray())
                DestroyNow(go);
            Time.LevelLoaded();
        }
    }
}

namespace UnityEngine
{
    using UnityEngine.Internal;

    public static class Time
    {
        static float s_timeScale = 1f, s_levelLoadTime;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float smoothDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - s_levelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get => s_timeScale; set => s_timeScale = Math.Max(0f, value); }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            // This sums the frame times the host passes in rather than reading a real clock,
            // unlike Unity.
            realtimeSinceStartup += dt;
            // Unity caps the frame's delta at Time.maximumDeltaTime (a third of a second by
            // default). Here a long frame is taken whole: RunFrame(2f) at scale 1 adds 2 to time.
            deltaTime = dt * s_timeScale;
            time += deltaTime;
            smoothDeltaTime = frameCount == 1 ? deltaTime : smoothDeltaTime + (deltaTime - smoothDeltaTime) * 0.2f;
        }
        internal static void LevelLoaded() { s_levelLoadTime = time; }
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = smoothDeltaTime = realtimeSinceStartup = s_levelLoadTime = 0;
            frameCount = 0;
            s_timeScale = 1;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    // A running coroutine: a stack of nested enumerators and what the innermost one waits on.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal bool m_done;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        float m_resumeTime;
        int m_yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_owner = owner; m_stack.Push(routine); }

        internal bool Ready
        {
            get
            {
                if (Time.frameCount <= m_yieldFrame) return false;
                switch (m_wait)
                {
                    case WaitForSeconds _: return Time.time >= m_resumeTime;
                    case Coroutine c: return c.m_done;
                    case AsyncOperation op: return op.isDone;
                    default: return true;
                }
            }
        }

        internal void Step()
        {
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); m_done = true; return; }
                m_yieldFrame = Time.frameCount;
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) m_done = true;
                    m_wait = null; // the enclosing routine resumes on the next frame
                    return;
                }
                m_wait = top.Current;
                if (m_wait is IEnumerator nested) { m_stack.Push(nested); continue; }
                if (m_wait is WaitForSeconds w) m_resumeTime = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
