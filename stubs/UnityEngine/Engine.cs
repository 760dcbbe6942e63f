// Stand-in for the game engine's runtime: the scene, the frame loop, messages, Invoke, coroutines,
// time, input, scenes and the application. The player builds the scenes and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static long ids;
        internal static long NextId() => ++ids;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool loading;
        static int phase;
        static string pendingScene;

        /// <summary>The scenes the player can build, by name.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Told each scene name once it is built.</summary>
        public static Action<string> SceneLoaded = n => { };
        public static bool Quit { get; private set; }
        public static string Scene { get; private set; } = "";

        internal static void Register(GameObject g) => objects.Add(g);
        internal static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed);
        /// <summary>A scene object by name, live or not.</summary>
        public static GameObject Any(string name) => objects.FirstOrDefault(g => !g.destroyed && !g.inPrefab && g.name == name);
        public static IEnumerable<GameObject> Live() => objects.Where(g => g.live).ToList();
        internal static IEnumerable<T> LiveComponents<T>() where T : Component =>
            objects.Where(g => g.live).SelectMany(g => g.components.OfType<T>()).Where(c => !c.destroyed).ToList();

        /// <summary>Takes an object and its children out of the scene: a prefab, for Instantiate only.</summary>
        public static GameObject Prefab(GameObject g)
        {
            g.prefab = true;
            return g;
        }

        /// <summary>A new start of the application: time from zero, no input, no quit.</summary>
        public static void Boot()
        {
            Unload();
            Quit = quitAsked = false;
            logged.Clear();
            Time.time = 0; Time.frameCount = 0; Time.levelLoaded = 0;
            held = wasHeld = false; pressed = null; keys.Clear(); touches = new Touch[0];
        }

        public static void LoadScene(string name)
        {
            if (!Scenes.ContainsKey(name)) { Debug.Log($"Scene '{name}' couldn't be loaded because it has not been added to the build settings"); return; }
            pendingScene = name;
        }

        /// <summary>Unloads the scene now (OnDestroy to its scripts) and builds the named one.</summary>
        public static void Build(string name)
        {
            Unload();
            Scene = name;
            Time.levelLoaded = Time.time;
            loading = true;
            try { Scenes[name](); } finally { loading = false; }
            foreach (var g in objects.ToList()) if (g.live) AwakeTree(g);
            SceneLoaded(name);
        }

        static void Unload()
        {
            foreach (var g in objects.ToList()) if (!g.destroyed && g.transform.parent == null) Kill(g);
            objects.Clear(); scripts.Clear(); coroutines.Clear(); doomed.Clear();
            Physics2D.Clear();
            // Time.timeScale goes back to 1 on every unload, so each scene and each Boot starts at
            // normal speed. In Unity it keeps its value across scene loads.
            Time.timeScale = 1;
        }

        public static void ApplicationQuit()
        {
            Unload();
            Quit = true;
        }

        internal static void AwakeTree(GameObject g)
        {
            if (loading || !g.live) return;
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Awake(m);
            foreach (Transform c in g.transform) AwakeTree(c.gameObject);
        }

        internal static void Added(MonoBehaviour m)
        {
            scripts.Add(m);
            if (m.gameObject.live) Awake(m);
        }

        internal static void Awake(MonoBehaviour m)
        {
            if (loading || m.awoken || m.destroyed) return;
            m.awoken = true;
            Call(m, "Awake", null);
        }

        internal static void OnDeactivated(GameObject g)
        {
            var tree = new HashSet<GameObject>(Tree(g));
            coroutines.RemoveAll(c => tree.Contains(c.owner.gameObject));
        }

        static IEnumerable<GameObject> Tree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        /// <summary>Calls a script's method by name, public or private, with or without its one argument.</summary>
        public static object Call(MonoBehaviour m, string name, object arg)
        {
            var key = (m.GetType(), name);
            if (!methods.TryGetValue(key, out var mi))
            {
                for (var t = m.GetType(); mi == null && t != null; t = t.BaseType)
                    mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length == (arg == null ? 0 : 1) ? 0 : 1).FirstOrDefault();
                methods[key] = mi;
            }
            if (mi == null) return null;
            var ps = mi.GetParameters();
            try
            {
                return mi.Invoke(m, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, m.GetType().Name + "." + name);
                return null;
            }
        }

        static readonly HashSet<string> logged = new HashSet<string>();

        /// <summary>As the engine's console does: a script's exception is logged (repeats collapsed) and the frame goes on.</summary>
        static void LogException(Exception e, string where)
        {
            var line = $"{e.GetType().Name}: {e.Message} (in {where})";
            // Each distinct line is printed only once until Boot clears the set. Unity logs every
            // occurrence, and collapsing is only a console view.
            if (logged.Add(line)) Debug.Log(line + Environment.NewLine + string.Join(Environment.NewLine, (e.StackTrace ?? "").Split('\n').Take(3)));
        }

        // ---------------------------------------------------------------- destroy

        internal static void Destroy(Object o, float t)
        {
            if (o == null) return;
            doomed.Add((o, Time.time + t));
        }

        static void Kill(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform) Kill(c.gameObject);
                foreach (var c in g.components.ToList()) Kill(c);
                g.destroyed = true;
                g.transform.SetParentKeep(null);
            }
            else if (o is Transform) o.destroyed = true;
            else if (o is Component c)
            {
                if (c is MonoBehaviour m && m.awoken) Call(m, "OnDestroy", null);
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour mb) { scripts.Remove(mb); coroutines.RemoveAll(x => x.owner == mb); }
            }
            else o.destroyed = true;
        }

        // ---------------------------------------------------------------- instantiate

        static readonly HashSet<string> baseFields = new HashSet<string> { "name", "destroyed", "made", "enabled", "awoken", "started", "invokes" };

        /// <summary>
        /// worldPosition is never read. With no position given, the copy takes the source's
        /// localPosition under the new parent, while Unity, passed true, keeps the source's world
        /// position.
        /// </summary>
        internal static T Clone<T>(T original, Vector3? position, Transform parent, bool worldPosition) where T : Object
        {
            GameObject src = original is Component oc ? oc.gameObject : original as GameObject;
            if (src == null) return original;
            var map = new Dictionary<object, object>();
            var copy = CloneTree(src, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.SetParentKeep(parent);
            if (position.HasValue) copy.transform.position = position.Value;
            else copy.transform.localPosition = src.transform.localPosition;
            foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) Remap(c, map);
            AwakeTree(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g;
            var t = g.transform;
            t.localPosition = src.transform.localPosition;
            t.localScale = src.transform.localScale;
            t.rotation = src.transform.rotation;
            map[src.transform] = t;
            foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                // Fields are copied by reference. Remap later gives the copy fresh arrays and
                // lists only when their elements are engine Objects, so an int[] or a List<string>
                // stays shared between the original and the copy. Unity's Instantiate gives the
                // copy its own serialized arrays and lists.
                for (var ty = c.GetType(); ty != typeof(Component) && ty != typeof(Object); ty = ty.BaseType)
                    foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !baseFields.Contains(f.Name) && (f.IsPublic || ty.Assembly == typeof(Engine).Assembly))
                            f.SetValue(n, f.GetValue(c));
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                n.Reset();
                g.components.Add(n);
                if (n is MonoBehaviour m) scripts.Add(m);
                if (n is Collider2D col) Physics2D.Add(col);
                map[c] = n;
            }
            foreach (Transform child in src.transform)
                CloneTree(child.gameObject, map).transform.SetParentKeep(t);
            return g;
        }

        static void Remap(Component c, Dictionary<object, object> map)
        {
            for (var ty = c.GetType(); ty != typeof(Component) && ty != typeof(Object); ty = ty.BaseType)
                foreach (var f in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly) continue;
                    var v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out var to)) f.SetValue(c, to);
                    else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                    {
                        var na = (Array)a.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is Object e && map.TryGetValue(e, out var m)) na.SetValue(m, i);
                        f.SetValue(c, na);
                    }
                    else if (v is IList l && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) nl.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                        f.SetValue(c, nl);
                    }
                }
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine Start(MonoBehaviour m, IEnumerator routine)
        {
            var c = new Coroutine { owner = m };
            if (routine == null) { c.done = true; return c; }
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                if (c.owner.destroyed || c.owner.gameObject.destroyed) break;
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e, c.owner.GetType().Name + " coroutine"); c.stack.Clear(); break; }
                if (!more) { c.stack.Pop(); continue; }
                if (top.Current is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.wait = top.Current;
                c.phase = phase;
                c.resumeAt = c.wait is WaitForSeconds w ? Time.time + w.seconds : 0;
                return;
            }
            c.done = true;
            coroutines.Remove(c);
        }

        static void RunCoroutines(Func<Coroutine, bool> due)
        {
            foreach (var c in coroutines.ToList())
                if (!c.done && coroutines.Contains(c) && c.phase < phase && due(c)) Step(c);
        }

        // ---------------------------------------------------------------- frames

        static Vector2 mouse;
        static bool held, wasHeld;
        static GameObject pressed;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static Touch[] touches = new Touch[0];

        /// <summary>Where the mouse is (screen pixels) and whether button 0 is held, for the next frame.</summary>
        public static void Mouse(Vector2 position, bool button) { mouse = position; held = button; }
        public static void Key(KeyCode key) => keys.Add(key);
        public static void Touches(params Touch[] t) => touches = t;
        internal static Vector3 MousePosition => mouse;
        internal static bool MouseHeld => held;
        internal static bool MouseDown => held && !wasHeld;

        /// <summary>Runs one frame of 1/60 s of real time.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            // deltaTime is fixed at timeScale/60 instead of being measured as in Unity. At
            // timeScale 0.5 it is 1/120 s, so WaitForSeconds(1) resumes after about 120 frames,
            // and at 0 time stands still.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            phase++;

            MouseMessages();

            foreach (var m in scripts.ToList())
                if (!m.started && Runs(m)) { m.started = true; Call(m, "Start", null); }
            foreach (var m in scripts.ToList())
                if (m.started && Runs(m)) Call(m, "Update", null);

            phase++;
            RunCoroutines(c => c.wait is WaitForSeconds ? Time.time >= c.resumeAt
                : c.wait is Coroutine o ? o.done : !(c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame));
            foreach (var m in scripts.ToList())
            {
                if (m.destroyed) continue;
                var due = m.invokes.Where(i => i.due <= Time.time).ToList();
                foreach (var i in due)
                {
                    m.invokes.Remove(i);
                    if (!m.destroyed && !m.gameObject.destroyed) Call(m, i.method, null);
                }
            }

            phase++;
            // Physics and WaitForFixedUpdate run exactly once per frame here. Unity runs its fixed
            // step at its own rate, zero or more times per frame.
            Physics2D.Step();
            RunCoroutines(c => c.wait is WaitForFixedUpdate);

            foreach (var a in LiveComponents<Animator>()) if (a.enabled) a.Tick(Time.deltaTime);

            phase++;
            RunCoroutines(c => c.wait is WaitForEndOfFrame);
            foreach (var d in doomed.Where(d => d.due <= Time.time).ToList())
            {
                doomed.Remove(d);
                Kill(d.obj);
            }
            keys.Clear();
            wasHeld = held;

            if (pendingScene != null)
            {
                var n = pendingScene;
                pendingScene = null;
                Build(n);
            }
            if (quitAsked) { quitAsked = false; ApplicationQuit(); }
        }

        internal static bool quitAsked;

        static bool Runs(MonoBehaviour m) => m.enabled && !m.destroyed && m.gameObject.live;

        static void MouseMessages()
        {
            if (held && !wasHeld)
            {
                pressed = Pick();
                pressed?.SendMessage("OnMouseDown");
            }
            else if (held && pressed != null && pressed.live) pressed.SendMessage("OnMouseDrag");
            else if (!held && wasHeld && pressed != null)
            {
                var p = pressed;
                pressed = null;
                if (!p.live) return;
                p.SendMessage("OnMouseUp");
                if (Pick() == p) p.SendMessage("OnMouseUpAsButton");
            }
        }

        /// <summary>What is under the pointer, looking through the cameras from the highest depth down.</summary>
        static GameObject Pick() =>
            Camera.allCameras.OrderByDescending(c => c.depth).Select(c => Physics2D.At(c.ScreenToWorldPoint(mouse), c.cullingMask)).FirstOrDefault(c => c != null)?.gameObject;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal int phase;
        internal bool done;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        public static float time { get; internal set; }
        internal static float levelLoaded;
        public static float timeSinceLevelLoad => time - levelLoaded;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; set; } = ".";
        public static void Quit() => Engine.quitAsked = true;
    }

    public static class Debug
    {
        public static Action<string> Output = Console.WriteLine;
        public static void Log(object message) => Output(message?.ToString());
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;
        public static int height { get; set; } = 1280;
    }

    /// <summary>
    /// Only these keys and touch phases exist here. Unity's KeyCode has many more members, and its
    /// TouchPhase also has Stationary and Canceled.
    /// </summary>
    public enum KeyCode { None, Escape }
    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition => Engine.MousePosition;
        /// <summary>
        /// Only button 0 is tracked, and any other button gives false. Unity reports the other
        /// mouse buttons too.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Engine.MouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && Engine.MouseDown;
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
        public static int touchCount => Engine.touches.Length;
        public static Touch GetTouch(int index) => Engine.touches[index];
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        public static Scene GetActiveScene() => new Scene { name = Engine.Scene };
    }
}
