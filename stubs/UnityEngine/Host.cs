// Stand-in for the Unity engine: the host's side (scene list, frame loop, coroutines, Invoke,
// simulated Time, Input set by the host, PlayerPrefs kept in a file, Application and Debug).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// What the host program does: sets the data folder, loads a scene, runs frames and feeds input.
    /// </summary>
    public static class Host
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static bool loading, inFrame;
        public static bool quit;
        public static int frameCount;

        public static void SetDataFolder(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
            PlayerPrefs.Load();
        }

        /// <summary>
        /// Empties the scene and starts a load: objects made until Load get no lifecycle calls.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Time.time = 0;
            frameCount = 0;
            quit = false;
            Input.keys.Clear();
            Input.held = Input.down = false;
            loading = true;
        }

        /// <summary>
        /// Ends the load: Awake and OnEnable for every active object of the wired scene.
        /// </summary>
        public static void Load()
        {
            loading = false;
            foreach (GameObject g in objects.ToArray())
                if (g.transform.parent == null) g.Refresh();
        }

        public static List<GameObject> Roots()
        {
            return objects.FindAll(g => g.transform.parent == null);
        }

        public static void PressKey(KeyCode key) { Input.keys.Add(key); }

        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.down = pressed && !Input.held;
            Input.held = pressed;
        }

        public static void Frame()
        {
            inFrame = true;
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
            foreach (MonoBehaviour b in Behaviours())
                if (b.live && b.started) b.Send("Update");
            foreach (var call in invokes.ToArray())
                if (call.time <= Time.time && invokes.Remove(call)) call.owner.Send(call.method);
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.frame < frameCount && c.wakeAt <= Time.time && !Step(c)) coroutines.Remove(c);
            foreach (Object o in destroyQueue.ToArray()) Object.DestroyImmediate(o);
            destroyQueue.Clear();
            Input.keys.Clear();
            Input.down = false;
            frameCount++;
            Time.time += Time.deltaTime;
            inFrame = false;
        }

        public static void Run(float seconds)
        {
            for (float end = Time.time + seconds; Time.time < end && !quit;) Frame();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in objects)
                foreach (Component c in g.components)
                    if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        // Runs a coroutine up to its next yield; false once it has ended.
        internal static bool Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            WaitForSeconds wait = c.routine.Current as WaitForSeconds;
            c.wakeAt = wait == null ? 0 : Time.time + wait.seconds;
            // One started by the host's input between frames counts as started in the last frame.
            c.frame = inFrame ? frameCount : frameCount - 1;
            return !c.done;
        }

        internal static void Stop(MonoBehaviour b)
        {
            coroutines.RemoveAll(c => c.owner == b && (c.done = true));
            invokes.RemoveAll(i => i.owner == b);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime is fixed at 0.05 s here, so twenty frames make one second. In Unity it is the
        /// measured duration of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.05f; } }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        internal static List<KeyCode> keys = new List<KeyCode>();
        internal static bool held, down;
        public static Vector3 mousePosition;

        /// <summary>
        /// Only keys given to Host.PressKey count, and only until that frame ends. GetMouseButton
        /// knows button 0 alone, where Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
    }

    public static class Application
    {
        public static string persistentDataPath { get; internal set; }

        /// <summary>
        /// This stub only writes the URL to standard output, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        public static void Quit()
        {
            // Instead of closing the application as Unity does, this stub prints and raises
            // Host.quit, and the calling code keeps running.
            Console.WriteLine("Quit");
            Host.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e) { Console.Error.WriteLine(e); }
    }

    /// <summary>
    /// Kept in playerprefs.txt in the data folder, one "key, type, value" line a key, written on
    /// each change and read when the host sets the folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values = new Dictionary<string, object>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                string[] p = line.Split('\t');
                values[p[0]] = p[1] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : p[1] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
            }
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> pair in values)
                lines.Add(pair.Key + "\t" + (pair.Value is int ? "i" : pair.Value is float ? "f" : "s") + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
            File.WriteAllLines(FilePath, lines);
        }

        static void Set(string key, object value)
        {
            // Every change rewrites the whole file at once. Unity keeps changes in memory until
            // Save or quitting.
            values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int ? (int)v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0) { return values.TryGetValue(key, out object v) && v is float ? (float)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string ? (string)v : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Save();
        }
    }
}
