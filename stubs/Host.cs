// Stand-in for the Unity player loop (UnityEngine): the host's entry points (scenes, assets, frames,
// touches), the message calls on scripts, Time, Application, Resources, SceneManager, Input,
// PlayerPrefs and Debug. Not Unity API: Host is what the example and the tests drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> allObjects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool building;
        internal static int frame;
        static bool assetMode;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static SortedDictionary<string, Object> assets = new SortedDictionary<string, Object>(StringComparer.Ordinal);
        internal static string activeScene = "";
        internal static SceneManagement.AsyncOperationLoad pendingLoad;

        // Exceptions thrown by scripts; like Unity, the frame goes on after logging them.
        public static List<Exception> exceptions = new List<Exception>();

        public static void Reset()
        {
            foreach (GameObject go in allObjects)
                MarkDestroyed(go);
            roots.Clear();
            allObjects.Clear();
            behaviours.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            assets.Clear();
            exceptions.Clear();
            activeScene = "";
            pendingLoad = null;
            building = false;
            assetMode = false;
            frame = 0;
            Time.Reset();
            Input.touches.Clear();
            Random.Reset();
            PlayerPrefs.Reset();
            Physics2D.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
            Purchasing.Store.AnswerPaid(false);
        }

        public static void BuildAssets(Action build)
        {
            assetMode = true;
            building = true;
            try { build(); }
            finally { assetMode = false; building = false; }
        }

        public static void RegisterAsset(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void StartScene(string name)
        {
            LoadNow(name);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        public static void Press(int finger, Vector2 position)
        {
            Input.touches.RemoveAll(t => t.fingerId == finger);
            Input.touches.Add(new Touch { fingerId = finger, position = position, phase = TouchPhase.Began });
        }

        public static void Move(int finger, Vector2 position)
        {
            int i = Input.touches.FindIndex(t => t.fingerId == finger);
            if (i < 0)
                return;
            Touch t = Input.touches[i];
            t.position = position;
            if (t.phase != TouchPhase.Began)
                t.phase = TouchPhase.Moved;
            Input.touches[i] = t;
        }

        public static void Release(int finger)
        {
            int i = Input.touches.FindIndex(t => t.fingerId == finger);
            if (i < 0)
                return;
            Touch t = Input.touches[i];
            t.phase = TouchPhase.Ended;
            Input.touches[i] = t;
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (Runnable(mb) && mb.awoken)
                    Messages.Call(mb, "OnApplicationPause", paused);
        }

        internal static void Register(GameObject go)
        {
            allObjects.Add(go);
            if (assetMode)
                go.isAsset = true;
            else
                roots.Add(go);
        }

        // Scene objects active in the hierarchy, parents before children, later = in front.
        internal static List<GameObject> ActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
                Walk(root, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            if (!go.activeInHierarchy)
                return;
            list.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
                Walk(child.gameObject, list);
        }

        internal static List<T> ActiveComponents<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (GameObject go in ActiveObjects())
                foreach (Component c in go.components)
                    if (!c.destroyed && c is T t)
                        list.Add(t);
            return list;
        }

        // Brings the scripts of an object and its children in line with their active state:
        // Awake once when first active, OnEnable/OnDisable on every change.
        internal static void Refresh(GameObject go)
        {
            if (building || !go.inScene)
                return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                    continue;
                bool active = go.activeInHierarchy;
                if (active && !mb.awoken)
                {
                    mb.awoken = true;
                    Messages.Call(mb, "Awake", null);
                    active = go.activeInHierarchy;
                }
                bool enable = active && mb.enabledFlag && !mb.destroyed;
                if (enable && !mb.onEnableCalled)
                {
                    mb.onEnableCalled = true;
                    Messages.Call(mb, "OnEnable", null);
                }
                else if (!enable && mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    if (!active)
                        mb.coroutines.Clear();
                    Messages.Call(mb, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && !mb.pendingDestroy && !mb.go.pendingDestroy && mb.enabledFlag && mb.go.activeInHierarchy;
        }

        static void Frame()
        {
            frame++;
            Time.Advance();

            if (pendingLoad != null)
            {
                SceneManagement.AsyncOperationLoad op = pendingLoad;
                pendingLoad = null;
                LoadNow(op.sceneName);
                op.Complete();
            }

            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.started && mb.awoken && Runnable(mb))
                {
                    mb.started = true;
                    Messages.Call(mb, "Start", null);
                }
            }

            // FixedUpdate and the physics step run exactly once per frame whenever timeScale is
            // above zero, and fixedDeltaTime is never read. Unity runs FixedUpdate as many times
            // as whole fixed steps fit into the elapsed time, which can be zero or several times
            // in one frame.
            if (Time.timeScale > 0f)
            {
                CallAll("FixedUpdate");
                Physics2D.Step(Time.deltaTime);
            }

            CallAll("Update");

            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.coroutines.Count == 0 || mb.destroyed || !mb.go.activeInHierarchy)
                    continue;
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.done && co.lastFrame < frame)
                        co.Step(frame);
                mb.coroutines.RemoveAll(co => co.done);
            }

            foreach (Animator an in ActiveComponents<Animator>())
                an.Advance(Time.deltaTime);

            CallAll("LateUpdate");

            ProcessDestroys();
            behaviours.RemoveAll(mb => mb.destroyed);
            Input.EndFrame();
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.started && Runnable(mb))
                    Messages.Call(mb, message, null);
        }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] queue = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object obj in queue)
                {
                    if (obj.destroyed)
                        continue;
                    if (obj is GameObject go)
                        DestroyNow(go);
                    else if (obj is Component c)
                    {
                        if (c is MonoBehaviour mb && mb.onEnableCalled)
                        {
                            mb.onEnableCalled = false;
                            Messages.Call(mb, "OnDisable", null);
                        }
                        c.destroyed = true;
                        c.go.components.Remove(c);
                    }
                }
            }
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            go.activeSelfFlag = false;
            Refresh(go);
            if (go.transform.parentTransform != null)
                go.transform.parentTransform.children.Remove(go.transform);
            roots.Remove(go);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
            foreach (Transform child in go.transform.children)
                MarkDestroyed(child.gameObject);
        }

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            foreach (GameObject root in roots.ToArray())
                if (!root.dontDestroy)
                    DestroyNow(root);
            activeScene = name;
            int first = roots.Count;
            building = true;
            try { build(); }
            finally { building = false; }
            foreach (GameObject root in roots.GetRange(first, roots.Count - first))
                Refresh(root);
        }
    }

    // Finds and calls messages by name on the runtime type; the most derived declaration wins.
    internal static class Messages
    {
        static Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

        static MethodInfo Find(Type type, string name, bool hasArg)
        {
            if (cache.TryGetValue((type, name, hasArg), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo best = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.GetParameters().Length > 1)
                        continue;
                    if (best == null || (m.GetParameters().Length == 1) == hasArg)
                        best = m;
                }
                if (best != null)
                {
                    found = best;
                    break;
                }
            }
            cache[(type, name, hasArg)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Find(mb.GetType(), name, arg != null);
            if (m == null)
                return;
            try
            {
                m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Host.exceptions.Add(inner);
                Console.Error.WriteLine("Exception in " + mb.GetType().Name + "." + name + ": " + inner);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void Advance()
        {
            // Every frame counts as exactly 0.02 seconds of unscaled time, scaled by timeScale. In
            // Unity, deltaTime follows the real time the frame took.
            unscaledDeltaTime = 0.02f;
            deltaTime = 0.02f * timeScale;
        }
    }

    public static class Application
    {
        /// <summary>
        /// This path is settable and defaults to a save folder under the working directory. In
        /// Unity the property is read-only and the platform chooses the path.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "save");
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Host.assets.TryGetValue(path, out Object asset) ? asset as T : null;
        }

        // A folder's assets in path order.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> list = new List<T>();
            foreach (KeyValuePair<string, Object> pair in Host.assets)
                if (pair.Key.StartsWith(path + "/", StringComparison.Ordinal) && pair.Value is T t)
                    list.Add(t);
            return list.ToArray();
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();

        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];

        // A press is Began for one frame, then Stationary; a release Ended for one frame, then gone.
        internal static void EndFrame()
        {
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touches.Count; i++)
            {
                Touch t = touches[i];
                t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, float> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        internal static void Reset()
        {
            values = null;
            loadedFrom = null;
        }

        static Dictionary<string, float> Values()
        {
            if (values == null || loadedFrom != FilePath)
            {
                values = new Dictionary<string, float>();
                loadedFrom = FilePath;
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int eq = line.LastIndexOf('=');
                        if (eq > 0)
                            values[line.Substring(0, eq)] = float.Parse(line.Substring(eq + 1), System.Globalization.CultureInfo.InvariantCulture);
                    }
            }
            return values;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values().TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values()[key] = value;
            // The whole file is rewritten on every SetFloat. Unity keeps a change in memory until
            // Save is called or the application quits.
            Save();
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, float> pair in Values())
                lines.Add(pair.Key + "=" + pair.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, lines);
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public event Action<AsyncOperation> completed = delegate { };

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
            completed(this);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    internal class AsyncOperationLoad : AsyncOperation
    {
        internal string sceneName;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene };

        // Loads on the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperationLoad op = new AsyncOperationLoad { sceneName = sceneName };
            Host.pendingLoad = op;
            return op;
        }
    }
}
