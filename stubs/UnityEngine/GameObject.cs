// Stand-in for the Unity engine: GameObject (components, activation and the life-cycle messages it triggers).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Internal;

namespace UnityEngine
{
    /// <summary>
    /// Holds an object's components in attach order and passes activation changes down its
    /// Transform tree, calling each live MonoBehaviour's OnActivated or OnDeactivated. Objects that
    /// are not assets register with PlayerLoop, which Find searches by name or by path.
    /// </summary>
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_dontDestroyOnLoad;
        [NonSerialized] bool m_isAsset;
        [NonSerialized] Transform m_transform;

        /// <summary>
        /// Gives a new object a RectTransform, unlike Unity, where this constructor gives a plain
        /// Transform.
        /// </summary>
        public GameObject(string name) : this(typeof(RectTransform), name) { }
        internal GameObject(Type transformType, string name, bool asset = false)
        {
            this.name = name;
            m_transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(m_transform);
            m_isAsset = asset;
            if (!asset) PlayerLoop.Register(this);
        }

        // A loaded prefab: outside the scene, so its tree is never active and gets no messages; Instantiate copies it in.
        internal static GameObject CreateAsset(string name) => new GameObject(typeof(RectTransform), name, true);

        public GameObject gameObject => this;
        public Transform transform => m_transform;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.parent == null ? !m_isAsset : m_transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            if (activeInHierarchy != was) Activate(!was);
        }

        // Runs Awake/OnEnable (or OnDisable) down the part of the tree whose activeInHierarchy changed.
        internal void Activate(bool active)
        {
            foreach (Component c in m_components.ToArray())
            {
                if (active && !activeInHierarchy) return; // a message switched the object off again
                if (c is MonoBehaviour mb && !c.m_destroyed)
                {
                    if (active) mb.OnActivated(); else mb.OnDeactivated();
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
                if (child.gameObject.m_activeSelf && !child.m_destroyed) child.gameObject.Activate(active);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (FindComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.OnActivated();
            return c;
        }

        internal Component FindComponent(Type type) =>
            m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));

        // No scene or prefab files exist: an engine component that is looked up and missing is
        // added. The game's own scripts are not: its code adds them (and sets them up) itself.
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => FindComponent(type) ?? AddIfPossible(type);
        internal Component AddIfPossible(Type type) => type.Assembly == typeof(GameObject).Assembly &&
            !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type) ? AddComponent(type) : null;

        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>() => m_transform.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_transform.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_transform.GetComponentsInChildren<T>(includeInactive);

        // Searches the active objects by name, or by path from a root when the name holds '/'.
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool fromRoot = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split('/');
                foreach (GameObject root in PlayerLoop.AllGameObjects().Where(g => g.name == parts[0] && (!fromRoot || g.transform.parent == null)).ToArray())
                {
                    Transform t = root.transform;
                    for (int i = 1; i < parts.Length && t != null; i++) t = t.FindExisting(parts[i]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return PlayerLoop.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
