// Stand-in for the Unity engine: the player loop. Lifecycle messages by reflection (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, application
// messages), coroutines, end-of-frame destruction, prefab registry. The host and the tests
// drive it through Frame/Advance; nothing here renders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>
        /// Frame runs one pass in this order: pending Start calls, FixedUpdate as many times as the
        /// accumulated time allows, Update (with each engine component's own step), coroutines,
        /// delayed destroys that are due, LateUpdate, end-of-frame coroutines, and then queued
        /// destroys. Message methods are found by reflection at any access level and cached by
        /// type, name and argument count. A message or coroutine that throws is logged and added to
        /// Exceptions, and the frame goes on. Objects built while BuildingPrefab is set take no
        /// part until LoadScene or MakeLive makes them live.
        /// </summary>
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Component> s_pendingStart = new List<Component>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<(Object obj, float time)> s_delayedDestroy = new List<(Object, float)>();
        private static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static float s_fixedAccumulator;
        private static int s_fillDepth;

        /// <summary>
        /// Exceptions thrown by game code inside messages and coroutines, as Unity logs them.
        /// </summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>
        /// While set, new GameObjects are prefabs: not live, no lifecycle.
        /// </summary>
        public static bool BuildingPrefab { get; set; }

        public static float FrameTime { get; set; } = 1f / 60f;

        internal static IEnumerable<GameObject> LiveObjects() => s_objects.Where(g => !g.m_destroyed).ToList();

        /// <summary>
        /// Registers a prefab under a Resources path ("Prefabs/Screens/HomeMenu").
        /// </summary>
        public static void RegisterPrefab(string path, GameObject prefab) => s_prefabs[path] = prefab;

        internal static GameObject FindPrefab(string path) => s_prefabs.TryGetValue(path, out GameObject go) ? go : null;

        // ---------------------------------------------------------------- lifecycle

        /// <summary>
        /// Loads a scene built as prefabs (while BuildingPrefab was set): its objects become live in
        /// place, all together, so each one's Awake can find the others.
        /// </summary>
        public static void LoadScene(params GameObject[] roots) => MakeLive(roots);

        internal static void MakeLive(params GameObject[] roots)
        {
            var all = new List<GameObject>();
            foreach (GameObject root in roots) Gather(root, all);
            foreach (GameObject go in all)
            {
                go.m_live = true;
                s_objects.Add(go);
            }
            foreach (GameObject go in all)
                foreach (Component c in go.m_components.ToList())
                    FillSerializedFields(c);
            foreach (GameObject go in all)
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToList())
                        Activate(c);
        }

        private static void Gather(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform t in go.transform.m_children.ToList()) Gather(t.gameObject, all);
        }

        /// <summary>
        /// Serialized Component fields that a scene would fill get a blank child carrying that component.
        /// </summary>
        private static void FillSerializedFields(Component c)
        {
            // Unity leaves a serialized component reference that was never assigned as null. Here
            // each such null field on a game script gets a new child object carrying that
            // component, and that child's scripts are filled the same way, down to three levels
            // (depth 0 to 2).
            if (!(c is MonoBehaviour) || s_fillDepth > 2 || c.GetType().Namespace?.StartsWith("UnityEngine") == true) return;
            s_fillDepth++;
            try
            {
                foreach (FieldInfo f in Serialization.SerializedFields(c.GetType()))
                {
                    Type t = f.FieldType;
                    if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || (Object)f.GetValue(c) != null) continue;
                    var child = new GameObject(f.Name, false);
                    child.transform.SetParent(c.transform, false);
                    Component added = typeof(Transform).IsAssignableFrom(t) ? child.transform : child.AddComponent(t);
                    f.SetValue(c, added);
                    MakeLive(child);
                }
            }
            finally { s_fillDepth--; }
        }

        private static void Activate(Component c)
        {
            if (c.m_destroyed || !(c is MonoBehaviour)) return;
            var mb = (MonoBehaviour)c;
            if (!c.m_awoken)
            {
                c.m_awoken = true;
                Invoke(mb, "Awake");
                if (c.m_destroyed || !c.gameObject.activeInHierarchy) return;
            }
            if (mb.m_enabled && !c.m_enabledCalled)
            {
                c.m_enabledCalled = true;
                Invoke(mb, "OnEnable");
                if (!c.m_started && !s_pendingStart.Contains(c)) s_pendingStart.Add(c);
            }
        }

        private static void Deactivate(Component c, bool stopCoroutines)
        {
            if (!(c is MonoBehaviour)) return;
            var mb = (MonoBehaviour)c;
            if (stopCoroutines) StopAllCoroutines(mb);
            if (c.m_enabledCalled)
            {
                c.m_enabledCalled = false;
                Invoke(mb, "OnDisable");
            }
        }

        internal static void ComponentAdded(Component c)
        {
            FillSerializedFields(c);
            if (c.gameObject.activeInHierarchy) Activate(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!go.isLive) return;
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var all = new List<GameObject>();
            Gather(go, all);
            foreach (GameObject g in all)
            {
                if (g != go && !g.m_activeSelf) continue;
                if (now && !g.activeInHierarchy) continue;
                foreach (Component c in g.m_components.ToList())
                    if (now) Activate(c); else Deactivate(c, true);
            }
        }

        internal static void ParentChanged(GameObject go, bool wasActive) => ActiveChanged(go, wasActive);

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.isLive || !b.gameObject.activeInHierarchy) return;
            if (b.m_enabled) Activate(b); else Deactivate(b, false);
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t <= 0) { if (!s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj); }
            else s_delayedDestroy.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject)
            {
                var go = (GameObject)obj;
                var all = new List<GameObject>();
                Gather(go, all);
                bool wasActive = go.activeInHierarchy;
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToList())
                        if (wasActive) Deactivate(c, true); else if (c is MonoBehaviour) StopAllCoroutines((MonoBehaviour)c);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToList())
                    {
                        if (c.m_awoken && c is MonoBehaviour) Invoke((MonoBehaviour)c, "OnDestroy");
                        c.m_destroyed = true;
                    }
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                foreach (GameObject g in all)
                {
                    g.m_destroyed = true;
                    s_objects.Remove(g);
                }
            }
            else if (obj is Component)
            {
                var c = (Component)obj;
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Deactivate(c, true);
                if (c.m_awoken && c is MonoBehaviour) Invoke((MonoBehaviour)c, "OnDestroy");
                c.m_destroyed = true;
                c.gameObject?.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name, argCount), out MethodInfo cached)) return cached;
                MethodInfo found = null;
                for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == argCount);
                return s_methods[(type, name, argCount)] = found;
            }
        }

        /// <summary>
        /// Calls a message method (public or private) as Unity does; returns whether one was found.
        /// </summary>
        internal static bool Invoke(MonoBehaviour target, string name, params object[] args)
        {
            MethodInfo m = FindMethod(target.GetType(), name, args.Length);
            if (m == null && args.Length > 0) { m = FindMethod(target.GetType(), name, 0); args = Array.Empty<object>(); }
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
                if (ps[i].ParameterType.IsEnum && args[i] is string) args[i] = Enum.Parse(ps[i].ParameterType, (string)args[i]);
            try
            {
                object result = m.Invoke(target, args);
                if (result is IEnumerator && target.gameObject.activeInHierarchy) StartCoroutine(target, (IEnumerator)result);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            return true;
        }

        private static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        /// <summary>
        /// Sends a message to every live, active MonoBehaviour (application pause and quit).
        /// </summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (GameObject go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToList())
                        if (c is MonoBehaviour && !c.m_destroyed) Invoke((MonoBehaviour)c, name, args);
        }

        public static void Pause(bool paused) => Broadcast("OnApplicationPause", paused);

        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---------------------------------------------------------------- frame loop

        /// <summary>
        /// Runs frames of FrameTime until the given seconds of real time have passed.
        /// </summary>
        public static void Advance(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames; i++) Frame(FrameTime);
        }

        /// <summary>
        /// Runs one frame of the player loop that lasts dt seconds of real time.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.BeginFrame(dt);
            foreach (Component c in s_pendingStart.ToList())
            {
                s_pendingStart.Remove(c);
                if (c.m_destroyed || c.m_started || !(c is MonoBehaviour) || !((MonoBehaviour)c).isActiveAndEnabled) continue;
                c.m_started = true;
                Invoke((MonoBehaviour)c, "Start");
            }
            s_fixedAccumulator += Time.deltaTime;
            while (s_fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                CallAll("FixedUpdate");
            }
            CallAll("Update");
            RunCoroutines(false);
            foreach (var d in s_delayedDestroy.ToList())
                if (Time.time >= d.time) { s_delayedDestroy.Remove(d); DestroyNow(d.obj); }
            CallAll("LateUpdate");
            RunCoroutines(true);
            // Until the queue is empty: a Destroy asked for inside an OnDestroy joins it.
            for (int i = 0; i < s_destroyQueue.Count; i++) DestroyNow(s_destroyQueue[i]);
            s_destroyQueue.Clear();
            Input.EndFrame();
        }

        private static void CallAll(string message)
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_components.ToList())
                {
                    if (c.m_destroyed || !c.m_started && c is MonoBehaviour) continue;
                    if (c is MonoBehaviour) { if (((MonoBehaviour)c).m_enabled) Invoke((MonoBehaviour)c, message); }
                    else if (message == "Update" && c is Behaviour && ((Behaviour)c).m_enabled) ((Behaviour)c).EngineUpdate();
                }
            }
        }

        /// <summary>
        /// Destroys every live object and clears all engine state (for a fresh scene).
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects().Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            s_objects.Clear();
            s_pendingStart.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_delayedDestroy.Clear();
            s_prefabs.Clear();
            Exceptions.Clear();
            s_fixedAccumulator = 0;
            BuildingPrefab = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_owner = owner, m_routine = routine };
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co)
        {
            if (co == null) return;
            // The owner is not checked, so any MonoBehaviour can stop a coroutine started by
            // another; in Unity it must be stopped through the behaviour it runs on.
            Stop(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_coroutines.Where(c => c.m_owner == (object)owner && c.m_routine == routine).ToList()) Stop(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_coroutines.Where(c => ReferenceEquals(c.m_owner, owner)).ToList()) Stop(co);
        }

        private static void Stop(Coroutine co)
        {
            co.m_done = true;
            s_coroutines.Remove(co);
            if (co.m_waitingFor is Coroutine) Stop((Coroutine)co.m_waitingFor);
        }

        private static void Step(Coroutine co)
        {
            if (co.m_done) return;
            bool more;
            try { more = co.m_routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more || co.m_done)
            {
                co.m_done = true;
                s_coroutines.Remove(co);
                return;
            }
            object y = co.m_routine.Current;
            co.m_frame = Time.frameCount;
            if (y is IEnumerator) y = StartCoroutine(co.m_owner, (IEnumerator)y);
            if (y is WaitForSeconds) co.m_resumeAt = Time.time + ((WaitForSeconds)y).m_seconds;
            co.m_waitingFor = y;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_coroutines.ToList())
            {
                if (co.m_done) continue;
                if (co.m_owner == null || !co.m_owner.gameObject.activeInHierarchy) { Stop(co); continue; }
                object w = co.m_waitingFor;
                bool ready;
                if (w is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_resumeAt;
                else if (w is Coroutine) ready = ((Coroutine)w).m_done;
                else if (w is CustomYieldInstruction) ready = !((CustomYieldInstruction)w).keepWaiting;
                else ready = Time.frameCount > co.m_frame;
                if (ready) Step(co);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal object m_waitingFor;
        internal float m_resumeAt;
        internal int m_frame;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0) m_until = Time.realtimeSinceStartup + waitTime;
                return Time.realtimeSinceStartup < m_until;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;
        public WaitUntil(Func<bool> predicate) { m_predicate = predicate; }
        public override bool keepWaiting => !m_predicate();
    }
}
