// Stand-in for the Unity engine: UnityEngine.Object (identity, "destroyed equals null", Destroy, Instantiate, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Internal;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        static int s_nextId;
        [NonSerialized] readonly int m_id = ++s_nextId;
        [NonSerialized] string m_name = "";
        [NonSerialized] internal bool m_destroyed;

        // A component is named after its GameObject.
        public string name
        {
            get => this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name;
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value ?? ""; else m_name = value ?? ""; }
        }
        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o) => !IsNull(o);
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_destroyed;
        public override int GetHashCode() => m_id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not allowed: destroy the GameObject instead."); return; }
            PlayerLoop.ScheduleDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity keeps only root objects here and warns when given a child, but this stub walks
            // up to the root and keeps the child's whole hierarchy.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
        }

        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, while Unity returns the active GameObjects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components)
                        if (c is T t && (!(c is Behaviour b) || b.enabled)) list.Add(t);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        // A GameObject (or a component's GameObject) is copied with its whole tree; any other asset is copied shallowly.
        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // MemberwiseClone shares every nested object with the original and even copies its
                // m_id, so the copy has the same hash code. Unity gives the copy its own instance
                // id and deep-copies serializable nested objects.
                var asset = (Object)Cloner.ShallowCopy(original);
                asset.m_name = original.m_name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.CloneTree(srcGo, map);
            copy.m_name = srcGo.m_name + "(Clone)";
            if (copy.activeInHierarchy) copy.Activate(true);
            return map[original];
        }
    }

    // Copies a GameObject tree the way Unity's serializer would: serialized fields are copied,
    // references to objects inside the copied tree are remapped to their copies.
    static class Cloner
    {
        static readonly MethodInfo s_memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        internal static object ShallowCopy(object o) => s_memberwiseClone.Invoke(o, null);

        internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneObjects(src, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, p.Key.GetType(), typeof(Component), map, 0);
            return root;
        }

        static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.transform.GetType(), src.name) { layer = src.layer, tag = src.tag };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add(new KeyValuePair<Component, Component>(src.transform, go.transform));
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.m_children.ToArray())
                CloneObjects(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(object src, object dst, Type type, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Cloner).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType && t.Assembly == typeof(Cloner).Assembly) return true;
            return !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return arr;
                case IList l when v.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in l) list.Add(CopyValue(e, map, depth));
                    return list;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
            object copy = t.IsValueType ? ShallowCopy(v) : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
            CopyFields(v, copy, t, typeof(object), map, depth + 1);
            return copy;
        }
    }
}
