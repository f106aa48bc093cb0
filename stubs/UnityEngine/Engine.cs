// Stand-in for the Unity engine: the frame loop, scene loading, time, input, preferences and the
// application. Engine is the host's side of it: it builds scenes, steps frames and keeps what the GUI drew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float Step = 0.05f;

        /// <summary>The host's scene builders by scene name.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        /// <summary>What OnGUI drew in the last frame, in screen pixels from the bottom left.</summary>
        public static readonly List<string> Drawn = new List<string>();
        public static string Scene { get; private set; }

        internal static string levelToLoad;
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;

        class Routine
        {
            public IEnumerator body;
            public object wait;
            public int frame;
            public float until;
        }

        /// <summary>Starts the program at its first scene, with the clock at 0.</summary>
        public static void Boot(string scene)
        {
            Time.time = 0;
            levelToLoad = null;
            Load(scene);
        }

        /// <summary>Takes an object out of the scene: a prefab gets no frames and no raycasts.</summary>
        public static GameObject Prefab(GameObject o)
        {
            Objects.Remove(o);
            return o;
        }

        static void Load(string scene)
        {
            Objects.Clear();
            started.Clear();
            routines.Clear();
            Drawn.Clear();
            Scene = scene;
            Time.timeSinceLevelLoad = 0;
            Builders[scene]();
            foreach (Component b in Behaviours()) Call(b, "Awake");
        }

        static List<Component> Behaviours()
        {
            var list = new List<Component>();
            foreach (GameObject o in Objects)
                if (o.active)
                    foreach (Component c in o.components)
                        if (c is MonoBehaviour) list.Add(c);
            return list;
        }

        /// <summary>Runs one frame; press and release name the mouse button that goes down or up in it.</summary>
        public static void Frame(int press = -1, int release = -1)
        {
            frame++;
            Time.deltaTime = Step;
            Time.time += Step;
            Time.timeSinceLevelLoad += Step;
            Input.pressed = press;
            Input.released = release;

            foreach (Component b in Behaviours())
                if (started.Add(b) && Call(b, "Start") is IEnumerator routine) StartCoroutine(routine);
            foreach (Component b in Behaviours())
                if (started.Contains(b)) Call(b, "Update");
            foreach (Routine r in routines.ToArray())
                if (r.frame < frame && Ready(r)) Advance(r);
            Drawn.Clear();
            foreach (Component b in Behaviours())
            {
                if (!started.Contains(b)) continue;
                GUI.matrix = Matrix4x4.identity;
                Call(b, "OnGUI");
            }

            Input.pressed = Input.released = -1;
            if (levelToLoad != null)
            {
                string scene = levelToLoad;
                levelToLoad = null;
                Load(scene);
            }
        }

        internal static Coroutine StartCoroutine(IEnumerator body)
        {
            var r = new Routine { body = body };
            routines.Add(r);
            Advance(r);
            return new Coroutine();
        }

        static bool Ready(Routine r)
        {
            if (r.wait is WaitForSeconds) return Time.time + 1e-4f >= r.until;
            if (r.wait is WWW www) return www.Wait();
            return true;
        }

        static void Advance(Routine r)
        {
            try
            {
                if (r.body.MoveNext())
                {
                    r.wait = r.body.Current;
                    r.frame = frame;
                    if (r.wait is WaitForSeconds w) r.until = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            routines.Remove(r);
        }

        /// <summary>Calls a script method, private or virtual, if the script has it; an exception is printed.</summary>
        internal static object Call(object target, string name, object arg = null)
        {
            var key = (target.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo m))
                methods[key] = m = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, arg == null ? Type.EmptyTypes : new[] { arg.GetType() }, null);
            try
            {
                return m?.Invoke(target, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public static class Input
    {
        /// <summary>The mouse in screen pixels, (0, 0) at the bottom left; the host moves it.</summary>
        public static Vector3 mousePosition { get; set; }
        internal static int pressed = -1, released = -1;
        public static bool GetMouseButtonDown(int button) => pressed == button;
        public static bool GetMouseButtonUp(int button) => released == button;
    }

    public static class Screen
    {
        public static int width => 800;
        public static int height => 600;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, OSXDashboardPlayer, LinuxPlayer }

    public static class Application
    {
        public static RuntimePlatform platform =>
            OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer;

        public static string dataPath => Environment.CurrentDirectory;

        /// <summary>The scene goes at the end of the frame and the host's builder makes the new one.</summary>
        public static void LoadLevel(string name) => Engine.levelToLoad = name;

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);
    }

    /// <summary>Saved preferences, read from a plain key=value file; a missing file or key gives the default.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";

        static string Get(string key)
        {
            if (!File.Exists(path)) return null;
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0 && line.Substring(0, i).Trim() == key) return line.Substring(i + 1).Trim();
            }
            return null;
        }

        public static float GetFloat(string key, float defaultValue) =>
            float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;

        public static int GetInt(string key, int defaultValue) =>
            int.TryParse(Get(key), out int v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue) => Get(key) ?? defaultValue;
    }
}
