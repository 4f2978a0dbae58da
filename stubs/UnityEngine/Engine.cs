// A plain stand-in for the Unity engine, written for this project: not Unity's code.
// The player loop: scenes, messages, frames, coroutines, Instantiate and Destroy, and the handles
// that the host (the example, the tests) uses in place of Unity's editor and devices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs a fixed-step loop in place of Unity's player: each Step is one frame of exactly
    /// FrameTime seconds times Time.timeScale, with no real clock. No physics runs by itself;
    /// trigger and collision messages come only from Trigger and Collide.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), held = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float next, float rate)> repeats =
            new List<(MonoBehaviour, string, float, float)>();
        private static readonly List<(Object obj, float at)> doomed = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool building, makingAsset;
        private static string pendingScene;
        private static int frame;

        public static string SceneName { get; private set; }
        public static bool EditMode { get; set; }

        // ---- Handles for the host ----

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Makes a prefab or asset: its objects belong to no scene and never wake.</summary>
        public static T Asset<T>(Func<T> make)
        {
            makingAsset = true;
            try { return make(); }
            finally { makingAsset = false; }
        }

        public static IEnumerable<GameObject> Objects => Live().ToList();
        public static void Press(KeyCode key) => pressed.Add(key);
        public static void Hold(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetAxis(string name, float value) => axes[name] = value;

        public static void Trigger(GameObject a, GameObject b, bool enter)
        {
            // Both objects get the message even if neither collider is a trigger or has a
            // Rigidbody, and a missing collider arrives as null; Unity sends trigger messages only
            // when a collider is a trigger and one side has a Rigidbody.
            string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
            Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
            a.SendMessage(message, cb);
            b.SendMessage(message, ca);
        }

        public static void Collide(GameObject a, GameObject b, float speed)
        {
            var toA = new Collision(b, a, speed);
            var toB = new Collision(a, b, speed);
            a.SendMessage("OnCollisionEnter", toA);
            b.SendMessage("OnCollisionEnter", toB);
        }

        /// <summary>Forgets every object, scene, routine and setting.</summary>
        public static void Reset()
        {
            foreach (var g in objects)
            {
                g.destroyed = true;
                g.components.ForEach(c => c.destroyed = true);
            }
            objects.Clear(); scenes.Clear(); routines.Clear(); repeats.Clear(); doomed.Clear();
            pressed.Clear(); held.Clear(); axes.Clear();
            pendingScene = SceneName = null;
            EditMode = false;
            frame = 0;
            Time.time = 0;
            Time.timeScale = 1;
            QualitySettings.level = QualitySettings.DefaultLevel;
        }

        public static void Step()
        {
            frame++;
            if (pendingScene != null) Load();
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var a in Components<AudioSource>().ToList()) a.Advance(Time.deltaTime);

            var behaviours = Components<MonoBehaviour>().ToList();
            foreach (var c in behaviours.Where(c => Runs(c) && !c.started).ToList())
            {
                c.started = true;
                Call(c, "Start");
            }
            // FixedUpdate runs once per step, using the frame's Time.deltaTime. Unity runs it on
            // its own fixed clock, zero or more times a frame, with Time.deltaTime equal to
            // Time.fixedDeltaTime.
            if (Time.timeScale > 0) foreach (var c in behaviours) if (c.started && Runs(c)) Call(c, "FixedUpdate");
            foreach (var c in behaviours) if (c.started && Runs(c)) Call(c, "Update");

            for (int i = 0; i < repeats.Count; i++)
            {
                var (owner, method, next, rate) = repeats[i];
                for (; owner && owner.gameObject.activeInHierarchy && Time.time >= next; next += rate) Call(owner, method);
                repeats[i] = (owner, method, next, rate);
            }
            repeats.RemoveAll(r => !r.owner);

            foreach (var r in routines.ToList())
                if (!(r.wait is WaitForEndOfFrame) && r.frame < frame && Ready(r)) Advance(r);
            // Routines that ask for the end of frame during this step wait for the next one.
            foreach (var r in routines.Where(r => r.wait is WaitForEndOfFrame).ToList()) Advance(r);

            foreach (var d in doomed.Where(d => d.at <= Time.time).ToList())
            {
                doomed.Remove(d);
                DestroyNow(d.obj);
            }
            pressed.Clear();
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Step();
        }

        // ---- Scenes and objects ----

        internal static void LoadScene(string name) => pendingScene = name;

        private static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.kept).ToList()) DestroyNow(g);
            int first = objects.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            SceneName = name;
            foreach (var g in objects.Skip(first).ToList())
                foreach (var c in g.components.ToList()) Wake(c);
        }

        internal static void Register(GameObject g)
        {
            g.asset = makingAsset;
            if (!makingAsset) objects.Add(g);
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.activeInHierarchy);
        internal static IEnumerable<T> Components<T>() => Live().SelectMany(g => g.components).OfType<T>();

        internal static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.SelectMany(t => Tree(t.gameObject)));

        /// <summary>
        /// Edit mode here gates only Start, FixedUpdate and Update, and marked scripts get Update
        /// every step. Unity in edit mode calls Awake and OnEnable only on scripts marked
        /// ExecuteInEditMode or ExecuteAlways, and calls their Update only when something in the
        /// scene changes.
        /// </summary>
        private static bool Runs(MonoBehaviour c) =>
            !c.destroyed && c.woke && c.enabled && c.gameObject.activeInHierarchy &&
            (!EditMode || c.GetType().IsDefined(typeof(ExecuteInEditMode), true) || c.GetType().IsDefined(typeof(ExecuteAlways), true));

        // ---- Messages ----

        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a message; an exception is logged, as Unity does, and the game goes on.</summary>
        internal static void Call(Component c, string name, object arg = null)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        public static void LogException(Exception e) => Debug.LogError($"{e.GetType().Name}: {e.Message}");

        internal static void Wake(Component c)
        {
            var g = c.gameObject;
            if (building || c.destroyed || g.asset || !g.activeInHierarchy) return;
            if (!c.woke)
            {
                c.woke = true;
                Call(c, "Awake");
            }
            if (!c.destroyed && !c.enabledCalled && (!(c is Behaviour b) || b.enabled) && g.activeInHierarchy)
            {
                c.enabledCalled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void WakeTree(GameObject g)
        {
            foreach (var c in g.components.ToList()) Wake(c);
            foreach (var t in g.transform.children.ToList()) WakeTree(t.gameObject);
        }

        internal static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Call(c, "OnDisable");
        }

        /// <summary>The object has been deactivated: its components are disabled and its coroutines stop.</summary>
        internal static void Sleep(GameObject g)
        {
            foreach (var c in g.components.ToList()) Disable(c);
            routines.RemoveAll(r => r.owner.gameObject == g);
            foreach (var t in g.transform.children.Where(t => t.gameObject.activeSelf).ToList()) Sleep(t.gameObject);
        }

        internal static void DestroyLater(Object obj, float t) => doomed.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (var c in g.components.ToList()) DestroyNow(c);
                g.transform.Attach(null);
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.woke) Call(c, "OnDestroy");
                if (!(c is Transform)) c.gameObject.components.Remove(c);
                routines.RemoveAll(r => r.owner == c);
            }
            obj.destroyed = true;
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copy = CopyTree(source.transform, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            if (parent != null) copy.transform.Attach(parent);
            if (position != null) copy.transform.position = position.Value;
            if (rotation != null) copy.transform.rotation = rotation.Value;
            WakeTree(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(Transform source, Dictionary<Object, Object> map)
        {
            var g = new GameObject(source.name) { tag = source.gameObject.tag, layer = source.gameObject.layer };
            g.activeSelf = source.gameObject.activeSelf;
            g.transform.localPosition = source.localPosition;
            g.transform.localRotation = source.localRotation;
            g.transform.localScale = source.localScale;
            map[source.gameObject] = g;
            map[source] = g.transform;
            foreach (var c in source.gameObject.components.Where(c => !(c is Transform)))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (var child in source.children) CopyTree(child, map).transform.Attach(g.transform);
            return g;
        }

        /// <summary>
        /// Copies what Unity serializes (the scripts' public and [SerializeField] fields, the engine's
        /// own state), pointing references into the original hierarchy at their copies.
        /// </summary>
        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var t = source.GetType(); t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                        f.SetValue(target, Remap(f.GetValue(source), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var copy) ? copy : o;
            if (value is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(value.GetType());
                foreach (var e in list) n.Add(Remap(e, map));
                return n;
            }
            return value;
        }

        // ---- Coroutines and repeated invokes ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Coroutine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r;
        }

        internal static void Repeat(MonoBehaviour owner, string method, float time, float rate) =>
            repeats.Add((owner, method, Time.time + time, rate));

        private static bool Ready(Coroutine r)
        {
            try
            {
                return r.wait is WaitForSeconds ? Time.time >= r.until
                    : r.wait is WaitUntil w ? w.predicate()
                    : true;
            }
            catch (Exception e)
            {
                LogException(e);
                routines.Remove(r);
                return false;
            }
        }

        /// <summary>Runs the routine up to its next yield; a yielded IEnumerator runs to its end first.</summary>
        private static void Advance(Coroutine r)
        {
            if (!routines.Contains(r)) return;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        r.stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    LogException(e);
                    break;
                }
                if (top.Current is IEnumerator inner)
                {
                    r.stack.Push(inner);
                    continue;
                }
                r.wait = top.Current;
                r.frame = frame;
                if (r.wait is WaitForSeconds s) r.until = Time.time + s.seconds;
                return;
            }
            routines.Remove(r);
        }
    }
}
