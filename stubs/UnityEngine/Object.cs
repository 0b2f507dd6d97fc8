// Stand-in for the Unity engine (UnityEngine.Object): object identity, "fake null" after
// Destroy, Instantiate with serialized-field copying, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;
        private readonly int m_id = s_nextId++;
        private string m_name = "";
        internal bool m_destroyed;

        public virtual string name { get => m_name; set => m_name = value ?? ""; }

        public int GetInstanceID() => m_id;

        public override string ToString() => name + " (" + GetType().Name + ")";
        public override int GetHashCode() => m_id;
        public override bool Equals(object other) => other is Object ? this == (Object)other : other == null && !IsAlive(this);

        private static bool IsAlive(Object o) => (object)o != null && !o.m_destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xa = IsAlive(x), ya = IsAlive(y);
            if (!xa || !ya) return xa == ya;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        /// <summary>
        /// The body is empty, so the target is not marked in any way. Unity keeps such an object
        /// alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy);
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                    if (type.IsInstanceOfType(c) && !c.m_destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled)) return c;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components).OfType<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original, null, false, (go) => { go.transform.position = position; go.transform.rotation = rotation; });
            return copy;
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            Instantiate(original, parent, worldPositionStays, null);

        private static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, Action<GameObject> place) where T : Object
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject)
            {
                var so = (ScriptableObject)(Object)original;
                var copySo = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                Serialization.CopyFields(so, copySo, new Dictionary<object, object>());
                copySo.name = so.name + "(Clone)";
                return (T)(Object)copySo;
            }
            GameObject source = original is Component ? ((Component)(Object)original).gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<object, object>();
            GameObject copy = Serialization.CloneHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
            if (place != null) place(copy);
            Engine.MakeLive(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }
    }

    /// <summary>
    /// Unity's serialization rules, as the stand-in applies them to prefabs and data.
    /// </summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        public static bool IsSerializedField(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        public static FieldInfo[] SerializedFields(Type t)
        {
            lock (s_fields)
            {
                if (s_fields.TryGetValue(t, out FieldInfo[] cached)) return cached;
                var list = new List<FieldInfo>();
                for (Type cur = t; cur != null && cur != typeof(Object) && cur != typeof(object); cur = cur.BaseType)
                    list.AddRange(cur.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(IsSerializedField).Where(f => IsSerializableType(f.FieldType)));
                return s_fields[t] = list.ToArray();
            }
        }

        public static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        /// <summary>
        /// Gives null serialized strings, lists, arrays and serializable classes their empty values,
        /// as Unity does.
        /// </summary>
        public static void InitDefaults(object target, int depth = 0)
        {
            if (depth > 6) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) != null) continue;
                Type t = f.FieldType;
                if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType) f.SetValue(target, Activator.CreateInstance(t));
                else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    object v = Activator.CreateInstance(t);
                    InitDefaults(v, depth + 1);
                    f.SetValue(target, v);
                }
            }
        }

        public static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var pairs = new List<(GameObject, GameObject)>();
            GameObject root = CloneObjects(source, null, map, pairs);
            foreach (var (from, to) in pairs)
                for (int i = 0; i < from.m_components.Count; i++)
                {
                    CopyFields(from.m_components[i], to.m_components[i], map);
                    CopyEngineSettings(from.m_components[i], to.m_components[i], map);
                }
            return root;
        }

        /// <summary>
        /// An engine component keeps its settings (collider shape, trigger flag, body type...) as in
        /// a prefab file.
        /// </summary>
        private static void CopyEngineSettings(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Transform || from.GetType().Namespace?.StartsWith("UnityEngine") != true) return;
            foreach (PropertyInfo p in from.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && p.DeclaringType != typeof(Object) && p.Name != "enabled")
                    p.SetValue(to, CopyValue(p.GetValue(from), map, 0));
        }

        private static GameObject CloneObjects(GameObject source, Transform parent, Dictionary<object, object> map, List<(GameObject, GameObject)> pairs)
        {
            var copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.m_activeSelf = source.m_activeSelf;
            map[source] = copy;
            pairs.Add((source, copy));
            Transform st = source.transform, ct = copy.transform;
            ct.m_parent = parent;
            parent?.m_children.Add(ct);
            ct.m_localPosition = st.m_localPosition;
            ct.m_localRotation = st.m_localRotation;
            ct.m_localScale = st.m_localScale;
            if (st is RectTransform && ct is RectTransform)
            {
                RectTransform sr = (RectTransform)st, cr = (RectTransform)ct;
                cr.sizeDelta = sr.sizeDelta; cr.anchoredPosition = sr.anchoredPosition; cr.pivot = sr.pivot;
            }
            map[st] = ct;
            foreach (Component c in source.m_components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = copy;
                if (c is Behaviour) ((Behaviour)nc).m_enabled = ((Behaviour)c).m_enabled;
                copy.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_children.ToList())
                CloneObjects(child.gameObject, ct, map, pairs);
            return copy;
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object) return map.TryGetValue(v, out object mapped) ? mapped : v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            var arr = v as Array;
            if (arr != null)
            {
                Array na = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            var list = v as IList;
            if (list != null && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object item in list) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (depth > 8 || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return v;
            object copy = Activator.CreateInstance(t, true);
            foreach (FieldInfo f in SerializedFields(t)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }
}
