// Stand-in for Unity's player loop, Time, Application, Screen, Input, PlayerPrefs and Debug (Unity is not rebuilt here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// The player loop: Step() runs one frame (Start, FixedUpdate, Update, animation, coroutines,
    /// OnGUI, the frame's Destroy calls, then the cameras that draw the screen); Run(maxFrames)
    /// steps until Application.Quit().
    /// </summary>
    public static class Player
    {
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool quitRequested;
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The text of every GUI.Label drawn in the last OnGUI pass.</summary>
        public static readonly List<string> Drawn = new List<string>();

        public static int frameCount { get; private set; }

        public static void Step()
        {
            Time.BeginFrame();
            List<MonoBehaviour> live = Live();
            foreach (MonoBehaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            live = Live();
            // FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
            // frame on a fixed timestep.
            foreach (MonoBehaviour b in live)
            {
                Send(b, "FixedUpdate");
            }
            foreach (MonoBehaviour b in live)
            {
                Send(b, "Update");
            }
            // No LateUpdate message is sent anywhere in this loop, whereas Unity sends it after
            // Update each frame.
            foreach (Animator a in all.OfType<Animator>().Where(a => !a.destroyed && a.enabled).ToList())
            {
                a.Advance(Time.deltaTime);
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
            Drawn.Clear();
            foreach (MonoBehaviour b in Live())
            {
                Send(b, "OnGUI");
            }
            DestroyPending();
            foreach (Camera c in all.OfType<Camera>().Where(c => !c.destroyed && c.enabled && c.targetTexture == null).ToList())
            {
                c.Render();
            }
            frameCount++;
        }

        public static void Run(int maxFrames)
        {
            for (int i = 0; i < maxFrames && !quitRequested; i++)
            {
                long begin = Stopwatch.GetTimestamp();
                Step();
                if (Application.targetFrameRate > 0)
                {
                    int wait = 1000 / Application.targetFrameRate - (int)Stopwatch.GetElapsedTime(begin).TotalMilliseconds;
                    if (wait > 0)
                    {
                        Thread.Sleep(wait);
                    }
                }
            }
            if (quitRequested)
            {
                Broadcast("OnApplicationQuit");
            }
        }

        /// <summary>Sends an application message (OnApplicationFocus, OnApplicationPause, ...) to every live behaviour, as the OS would.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour b in Live())
            {
                Send(b, message, args);
            }
        }

        private static List<MonoBehaviour> Live()
        {
            return all.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.enabled).ToList();
        }

        /// <summary>Calls the named message on the target, private ones too; exceptions are logged, as Unity does.</summary>
        internal static void Send(object target, string message, params object[] args)
        {
            Type type = target.GetType();
            MethodInfo method;
            lock (messages)
            {
                if (!messages.TryGetValue((type, message), out method))
                {
                    for (Type t = type; t != null && method == null; t = t.BaseType)
                    {
                        method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                    }
                    messages[(type, message)] = method;
                }
            }
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Advance(Coroutine co)
        {
            if (co.done || co.lastFrame == frameCount)
            {
                return;
            }
            if (co.owner.destroyed)
            {
                co.done = true;
                return;
            }
            bool ready = co.waitFor == null
                || (co.waitFor is AsyncOperation op && op.isDone)
                || (co.waitFor is WWW www && www.isDone)
                || (co.waitFor is Coroutine inner && inner.done);
            // Any other yielded value, such as a number, never counts as ready here, so the
            // coroutine stops advancing; Unity treats an unrecognised value as a one-frame wait.
            if (!ready)
            {
                return;
            }
            co.lastFrame = frameCount;
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                co.done = true;
                Debug.LogException(e);
                return;
            }
            object current = co.routine.Current;
            co.waitFor = current is IEnumerator nested ? co.owner.StartCoroutine(nested) : current;
        }

        private static void DestroyPending()
        {
            List<Object> list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object obj in list.Where(o => !o.destroyed))
            {
                if (obj is GameObject go)
                {
                    DestroyGameObject(go);
                }
                else if (obj is Component comp)
                {
                    DestroyComponent(comp);
                    comp.gameObject.components.Remove(comp);
                }
                else
                {
                    obj.destroyed = true;
                }
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            Transform t = go.transform;
            t.SetParent(null);
            foreach (Transform child in t.children.ToList())
            {
                DestroyGameObject(child.gameObject);
            }
            foreach (Component comp in go.components.ToList())
            {
                DestroyComponent(comp);
            }
            go.destroyed = true;
        }

        private static void DestroyComponent(Component comp)
        {
            if (comp is Behaviour b && b.enabled)
            {
                Send(comp, "OnDisable");
            }
            Send(comp, "OnDestroy");
            comp.destroyed = true;
            all.Remove(comp);
        }
    }

    public static class Time
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime
        {
            get { return deltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame()
        {
            float now = realtimeSinceStartup;
            // deltaTime is the raw wall-clock gap, so it is never scaled or capped; Unity
            // multiplies it by Time.timeScale and caps it at Time.maximumDeltaTime.
            deltaTime = now - time;
            time = now;
        }
    }

    public enum RuntimePlatform
    {
        Android = 11,
        LinuxPlayer = 13,
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static string dataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets");

        public static string streamingAssetsPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");

        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "persistent");

        public static void Quit()
        {
            Player.quitRequested = true;
        }

        internal static void Log(string text, LogType type)
        {
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            // The stackTrace argument is always empty here, whereas Unity passes the stack trace
            // of the logging call.
            logMessageReceived?.Invoke(text, "", type);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(Convert.ToString(message), LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(Convert.ToString(message), LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(Convert.ToString(message), LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.ToString(), LogType.Exception);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;

        public static int height { get; set; } = 720;

        public static int sleepTimeout { get; set; }
    }

    public enum KeyCode
    {
        Return = 13,
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }

        /// <summary>No keyboard is attached to the stand-in.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for this process; Unity stores PlayerPrefs on disk so they
        /// outlast the run.
        /// </summary>
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            lock (values)
            {
                return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            lock (values)
            {
                values[key] = value;
            }
        }
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        public static float Range(float min, float max)
        {
            lock (rng)
            {
                // NextDouble stays below 1, so max is never returned here, while Unity's float
                // Range includes max.
                return min + (float)rng.NextDouble() * (max - min);
            }
        }

        /// <summary>The max is excluded, unless it equals the min.</summary>
        public static int Range(int min, int max)
        {
            lock (rng)
            {
                return max <= min ? min : rng.Next(min, max);
            }
        }
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style)
        {
            // Only the text is recorded; position and style are ignored and nothing is drawn,
            // unlike Unity, which draws the label.
            Player.Drawn.Add(text);
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }
}
