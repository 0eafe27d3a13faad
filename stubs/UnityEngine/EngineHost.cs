// Stand-in for the Unity engine (written for this project, no engine runs here): the player loop, scenes,
// coroutines, time, input, screen, logging and PlayerPrefs. EngineHost is the small host entry that the
// example and the tests use to load a scene, set touches and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<Object> PendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> TimedDestroys = new List<KeyValuePair<Object, float>>();
        private static List<Action> _later = new List<Action>();
        private static List<GameObject> _created;
        internal static AsyncOperation pendingLoad;
        internal static Touch[] touches = new Touch[0];

        /// <summary>Exceptions thrown by game code during callbacks; logged and swallowed, as the engine does.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static IEnumerable<GameObject> SceneObjects { get { return Objects.Where(cur => !cur.destroyed).ToArray(); } }

        private static bool Building { get { return _created != null; } }

        public static void RegisterScene(string name, Action build) { Scenes[name] = build; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!Scenes.TryGetValue(name, out var build))
            {
                throw new ArgumentException(string.Format("Scene '{0}' is not registered.", name));
            }
            if (mode == LoadSceneMode.Single)
            {
                DestroyAll();
            }
            _created = new List<GameObject>();
            List<GameObject> created;
            try
            {
                build();
            }
            finally
            {
                created = _created;
                _created = null;
            }
            foreach (var go in created)
            {
                if (!go.destroyed && !go.isPrefab && go.activeInHierarchy)
                {
                    Activate(go);
                }
            }
        }

        public static void MakePrefab(GameObject root)
        {
            root.isPrefab = true;
            Objects.Remove(root);
            if (_created != null)
            {
                _created.Remove(root);
            }
            foreach (var child in root.transform.children)
            {
                MakePrefab(child.gameObject);
            }
        }

        public static void SetTouches(params Touch[] newTouches) { touches = newTouches.ToArray(); }

        public static void Later(Action action) { _later.Add(action); }

        public static void Run(float seconds)
        {
            var frames = Math.Max(1, (int)Math.Round(seconds * 60));
            for (var i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Each frame runs Start, Update, coroutines and OnGUI only. FixedUpdate and LateUpdate are
        /// never called as Unity would call them, and OnGUI runs once per frame rather than once
        /// per GUI event.
        /// </summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            var later = _later;
            _later = new List<Action>();
            foreach (var action in later)
            {
                Guard(action);
            }

            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                var operation = pendingLoad;
                pendingLoad = null;
                LoadScene(operation.sceneName, operation.mode);
                operation.isDone = true;
            }

            ForEachLive(cur => !cur.started, cur =>
            {
                cur.started = true;
                CallLifecycle(cur, "Start");
            });
            ForEachLive(cur => cur.started, cur => CallLifecycle(cur, "Update"));

            foreach (var coroutine in Coroutines.ToList())
            {
                if (!coroutine.done && coroutine.lastStepFrame != Time.frameCount && IsReady(coroutine))
                {
                    Step(coroutine);
                }
            }
            Coroutines.RemoveAll(cur => cur.done);

            ForEachLive(cur => cur.started, cur => CallLifecycle(cur, "OnGUI"));

            foreach (var timed in TimedDestroys.Where(cur => cur.Value <= Time.time).ToList())
            {
                TimedDestroys.Remove(timed);
                PendingDestroys.Add(timed.Key);
            }
            while (PendingDestroys.Count > 0)
            {
                var obj = PendingDestroys[0];
                PendingDestroys.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void ForEachLive(Func<Component, bool> filter, Action<Component> action)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var component in go.components.ToArray())
                {
                    if (!component.destroyed && component.awoken && component.IsOn && go.activeInHierarchy && filter(component))
                    {
                        action(component);
                    }
                }
            }
        }

        /// <summary>Destroys everything and clears queued work, so the next scene starts clean.</summary>
        public static void Reset()
        {
            DestroyAll();
            Coroutines.Clear();
            _later.Clear();
            PendingDestroys.Clear();
            TimedDestroys.Clear();
            pendingLoad = null;
            touches = new Touch[0];
            Time.timeScale = 1;
            Exceptions.Clear();
        }

        private static void DestroyAll()
        {
            foreach (var go in Objects.Where(cur => cur.transform.parent == null).ToList())
            {
                DestroyNow(go);
            }
            PendingDestroys.Clear();
            TimedDestroys.Clear();
        }

        internal static void Created(GameObject go)
        {
            Objects.Add(go);
            if (_created != null)
            {
                _created.Add(go);
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (Building || go.isPrefab || go.destroyed)
            {
                return;
            }
            if (nowActive)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        internal static void Woken(GameObject root)
        {
            if (!Building && !root.isPrefab && root.activeInHierarchy)
            {
                Activate(root);
            }
        }

        internal static void ComponentAdded(Component component)
        {
            var go = component.gameObject;
            if (Building || go.isPrefab || !go.activeInHierarchy)
            {
                return;
            }
            Wake(component);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            var go = behaviour.gameObject;
            if (Building || go == null || go.isPrefab || !behaviour.awoken || !go.activeInHierarchy)
            {
                return;
            }
            if (behaviour.enabled && !behaviour.live)
            {
                behaviour.live = true;
                CallLifecycle(behaviour, "OnEnable");
            }
            else if (!behaviour.enabled && behaviour.live)
            {
                behaviour.live = false;
                CallLifecycle(behaviour, "OnDisable");
            }
        }

        private static void Wake(Component component)
        {
            if (!component.awoken)
            {
                component.awoken = true;
                CallLifecycle(component, "Awake");
            }
            if (component is Behaviour behaviour && behaviour.enabled && !behaviour.live && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.live = true;
                CallLifecycle(behaviour, "OnEnable");
            }
        }

        /// <summary>Awake on first activation, then OnEnable, component by component, then the children.</summary>
        private static void Activate(GameObject go)
        {
            foreach (var component in go.components.ToList())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!component.destroyed)
                {
                    Wake(component);
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf && go.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            StopCoroutines(cur => cur.owner.gameObject == go);
            foreach (var component in go.components.ToList())
            {
                if (component is Behaviour behaviour && behaviour.live)
                {
                    behaviour.live = false;
                    CallLifecycle(behaviour, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (delay > 0)
            {
                TimedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
            else
            {
                PendingDestroys.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (!go.isPrefab && go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                var parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
            }
            else if (obj is Component component)
            {
                // A Transform is silently kept. Unity also keeps it, but logs an error.
                if (component is Transform)
                {
                    return;
                }
                if (component is Behaviour behaviour && behaviour.live)
                {
                    behaviour.live = false;
                    CallLifecycle(behaviour, "OnDisable");
                }
                EndComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (var component in go.components.ToList())
            {
                EndComponent(component);
            }
            foreach (var child in go.transform.children.ToList())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            Objects.Remove(go);
        }

        private static void EndComponent(Component component)
        {
            if (component.awoken)
            {
                CallLifecycle(component, "OnDestroy");
            }
            StopCoroutines(cur => cur.owner == (object)component);
            component.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name));
                return null;
            }
            var coroutine = new Coroutine { owner = owner, methodName = methodName, root = routine };
            coroutine.stack.Push(routine);
            Coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> match)
        {
            foreach (var coroutine in Coroutines.Where(match).ToList())
            {
                coroutine.done = true;
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            switch (coroutine.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.time >= coroutine.resumeTime;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                // Only WaitForSeconds, other coroutines and AsyncOperation are waited on. Any
                // other yielded value, such as WaitForEndOfFrame or WaitForFixedUpdate, resumes on
                // the next frame, while Unity would wait for the end of the frame or the next
                // physics step.
                default:
                    return true;
            }
        }

        /// <summary>Runs a coroutine up to its next yield; a yielded IEnumerator runs nested until it ends.</summary>
        private static void Step(Coroutine coroutine)
        {
            coroutine.lastStepFrame = Time.frameCount;
            coroutine.waitingFor = null;
            while (!coroutine.done)
            {
                var top = coroutine.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    coroutine.done = true;
                    return;
                }
                if (coroutine.done)
                {
                    return;
                }
                if (!moved)
                {
                    coroutine.stack.Pop();
                    coroutine.done = coroutine.stack.Count == 0;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingFor = top.Current;
                if (top.Current is WaitForSeconds wait)
                {
                    coroutine.resumeTime = Time.time + wait.seconds;
                }
                return;
            }
        }

        private static void CallLifecycle(Component component, string name)
        {
            var method = Lifecycle.Find(component.GetType(), name);
            // Methods with parameters are skipped. A lifecycle method that returns an IEnumerator,
            // such as IEnumerator Start, is invoked but its result is dropped, so the iterator
            // body never runs, while Unity would run it as a coroutine.
            if (method != null && method.GetParameters().Length == 0)
            {
                Call(component, method, null);
            }
        }

        internal static void Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogError(e.ToString());
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        /// <summary>
        /// The touches stay the same every frame until SetTouches is called again and carry only a
        /// finger id and a position, while Unity updates them each frame, with a phase and a delta.
        /// </summary>
        public static Touch[] touches { get { return EngineHost.touches.ToArray(); } }
    }

    public enum ScreenOrientation
    {
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        AutoRotation
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 whatever the display, while Unity reports the actual screen or
        /// window size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static ScreenOrientation orientation { get; set; }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        /// <summary>
        /// Always LinuxPlayer, whatever the host system is.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        /// <summary>
        /// Writes to standard output with an "Error: " prefix instead of to Unity's log, and adds
        /// no stack trace.
        /// </summary>
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
    }

    /// <summary>
    /// Kept in a file (path from the FIREWORKS_PREFS environment variable, by default in the user's home), so saved
    /// values survive a restart. Save writes the file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _loadedPath;

        private static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("FIREWORKS_PREFS");
                return string.IsNullOrEmpty(path)
                    ? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fireworks-playerprefs")
                    : path;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                var path = FilePath;
                // The file is reread whenever the environment path changes, which drops the
                // unsaved values of the old path, while Unity keeps one store per application.
                if (_values == null || _loadedPath != path)
                {
                    _loadedPath = path;
                    _values = new Dictionary<string, object>();
                    if (File.Exists(path))
                    {
                        foreach (var line in File.ReadAllLines(path))
                        {
                            var parts = line.Split('\t');
                            if (parts.Length == 3)
                            {
                                var key = Unescape(parts[1]);
                                _values[key] = parts[0] == "i" ? (object)int.Parse(parts[2]) : Unescape(parts[2]);
                            }
                        }
                    }
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var value) && value is string s ? s : defaultValue;
        }

        /// <summary>
        /// The setters change only memory, and nothing is written until Save, while Unity also
        /// writes the values when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            var text = new StringBuilder();
            foreach (var pair in Values)
            {
                var kind = pair.Value is int ? "i" : "s";
                text.Append(kind).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value.ToString())).Append('\n');
            }
            var directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(_loadedPath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(_loadedPath, text.ToString());
        }

        private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }

        private static string Unescape(string s)
        {
            var result = new StringBuilder();
            for (var i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    result.Append(s[i] == 't' ? '\t' : s[i] == 'n' ? '\n' : s[i]);
                }
                else
                {
                    result.Append(s[i]);
                }
            }
            return result.ToString();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        internal LoadSceneMode mode;

        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0.9f; } }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        /// <summary>The scene is loaded at the start of the first frame in which activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            // Only one load can be pending. A second call before the first runs replaces it, so
            // the first scene never loads and its operation never finishes, while Unity queues
            // asynchronous loads in order.
            var operation = new AsyncOperation { sceneName = sceneName, mode = mode };
            EngineHost.pendingLoad = operation;
            return operation;
        }
    }
}
