// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (messages found by reflection, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Internal;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>()
        {
            T[] found = GetComponentsInChildren<T>(false);
            // When no child has a T, this stub falls back to
            // m_gameObject.AddIfPossible(typeof(T)), unlike Unity, which returns null.
            return found.Length > 0 ? found[0] : (T)(object)m_gameObject.AddIfPossible(typeof(T));
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (Transform child in t.m_children.ToArray()) Collect(child, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T[] found = t.gameObject.GetComponents<T>();
                if (found.Length > 0) return found[0];
            }
            // This has the same fallback as GetComponentInChildren when no active object up the
            // parent chain has a T; Unity returns null here.
            return (T)(object)m_gameObject.AddIfPossible(typeof(T));
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        public bool enabled
        {
            get => m_enabled;
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (this is MonoBehaviour mb && mb.m_awoken && gameObject.activeInHierarchy) mb.SetEnabledState(value);
            }
        }
        public bool isActiveAndEnabled => m_enabled && !m_destroyed && m_gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_onEnableCalled, m_started;
        [NonSerialized] Messages m_messages;

        internal Messages messages => m_messages ?? (m_messages = new Messages(this));

        internal void OnActivated()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                PlayerLoop.Register(this);
                Call(messages.Awake);
            }
            if (enabled && !m_destroyed && gameObject.activeInHierarchy) SetEnabledState(true);
        }

        internal void OnDeactivated()
        {
            PlayerLoop.StopCoroutines(this, null);
            if (m_onEnableCalled) SetEnabledState(false);
        }

        internal void SetEnabledState(bool on)
        {
            if (on == m_onEnableCalled) return;
            m_onEnableCalled = on;
            Call(on ? messages.OnEnable : messages.OnDisable);
        }

        internal static void Call(Action message)
        {
            if (message == null) return;
            try { message(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }

        // The message methods a script declares, found by name like Unity does (any visibility, no parameters).
        internal sealed class Messages
        {
            public readonly Action Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
            public Messages(MonoBehaviour target)
            {
                Awake = Find(target, "Awake"); OnEnable = Find(target, "OnEnable"); Start = Find(target, "Start");
                OnGUI = Find(target, "OnGUI");
                Update = Find(target, "Update"); LateUpdate = Find(target, "LateUpdate");
                OnDisable = Find(target, "OnDisable"); OnDestroy = Find(target, "OnDestroy"); OnApplicationQuit = Find(target, "OnApplicationQuit");
            }
            public readonly Action OnGUI;
            static Action Find(MonoBehaviour target, string name)
            {
                for (Type t = target.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    // Any message returning IEnumerator is started as a coroutine here; Unity
                    // allows that for Start but reports an error for Awake, OnEnable and the
                    // per-frame messages.
                    if (m.ReturnType == typeof(IEnumerator)) return () => target.StartCoroutine((IEnumerator)m.Invoke(target, null));
                    return m.ReturnType == typeof(void) ? (Action)Delegate.CreateDelegate(typeof(Action), target, m) : () => m.Invoke(target, null);
                }
                return null;
            }
        }
    }
}
