// Stand-in for Unity's engine services, written for this project: Time advances with the host's frames, Debug
// writes to standard output, PlayerPrefs holds values in memory, Input holds what the host sets, Resources reads
// the text assets under src/**/Resources/ (sprites, clips and prefabs come back as blank placeholders), and the
// scene manager builds scenes through the builders the host registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;
        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = deltaTime = 0; frameCount = 0; timeScale = 1f; }
    }

    public static class Debug
    {
        public static Action<string> output = Console.WriteLine;
        public static void Log(object message) { output(message?.ToString() ?? "Null"); }
        /// <summary>
        /// The context argument is ignored in this stub and only the message is written, unlike
        /// Unity, which also links the log entry to that object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { output("Warning: " + message); }
        public static void LogError(object message) { output("Error: " + message); }
        public static void LogException(Exception e) { output(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteAll() { values.Clear(); }
        /// <summary>
        /// Save does nothing here, so values live only in memory for the process, unlike Unity,
        /// which writes PlayerPrefs to disk.
        /// </summary>
        public static void Save() { }
    }

    public enum KeyCode
    {
        None, Space, BackQuote, A, C, D, E, L, M, P, Q, R, S, T, W, X, Y, Z,
        Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }
    public class Gyroscope
    {
        public bool enabled;
        public Vector3 rotationRate;
        public Vector3 gravity;
        public Vector3 userAcceleration;
        public Quaternion attitude = Quaternion.identity;
    }

    // Input holds what the host sets: keys and mouse buttons pressed for one frame, the pointer and touches.
    public static class Input
    {
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static readonly bool[] mouseHeld = new bool[3];
        public static readonly bool[] mouseDown = new bool[3];
        public static readonly bool[] mouseUp = new bool[3];
        public static Vector3 mousePosition;
        public static readonly List<Touch> touches = new List<Touch>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly Gyroscope gyro = new Gyroscope();
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(mouseDown, 0, 3);
            Array.Clear(mouseUp, 0, 3);
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, LinuxEditor, Android, IPhonePlayer, LinuxPlayer }
    public static class Application
    {
        /// <summary>
        /// The platform is a fixed value that the host may overwrite, unlike Unity, which reports
        /// the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static string dataPath { get { return Resources.SourceRoot; } }
    }

    public static class Handheld
    {
        /// <summary>
        /// Vibrate has an empty body in this stub, unlike Unity, which vibrates a handheld device.
        /// </summary>
        public static void Vibrate() { }
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// An unknown name is appended and its new index returned, so "Foo" gives 6 on first use,
        /// unlike Unity, which returns -1 for a layer that is not defined.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
        public override string ToString() { return content; }
    }

    public static class Resources
    {
        static Dictionary<string, string> files;
        static string sourceRoot;

        // The src/ folder: the one holding Assembly-CSharp.csproj, above the working or the program's folder.
        public static string SourceRoot
        {
            get
            {
                if (sourceRoot != null) return sourceRoot;
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                    {
                        string src = Path.Combine(dir.FullName, "src");
                        if (File.Exists(Path.Combine(src, "Assembly-CSharp.csproj"))) return sourceRoot = src;
                    }
                throw new DirectoryNotFoundException("src/Assembly-CSharp.csproj not found above " + Directory.GetCurrentDirectory());
            }
            set { sourceRoot = value; files = null; }
        }

        static Dictionary<string, string> Files()
        {
            if (files != null) return files;
            files = new Dictionary<string, string>();
            foreach (string dir in Directory.GetDirectories(SourceRoot, "Resources", SearchOption.AllDirectories))
                foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                {
                    string rel = Path.GetRelativePath(dir, file).Replace('\\', '/');
                    if (rel.EndsWith(".cs") || rel.EndsWith(".meta")) continue;
                    int dot = rel.LastIndexOf('.');
                    files[dot > rel.LastIndexOf('/') ? rel.Substring(0, dot) : rel] = file;
                }
            return files;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (Files().TryGetValue(path, out string file) && (type == typeof(Object) || type == typeof(TextAsset)))
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            if (type == typeof(TextAsset) || type == typeof(Object)) return null;
            // A GameObject is built for any path, even one with no file, unlike Unity, which
            // returns null when no asset exists at the path.
            if (type == typeof(GameObject))
            {
                var prefab = new GameObject(Path.GetFileName(path));
                EngineLoop.roots.Remove(prefab);
                return prefab;
            }
            if (type.IsAbstract) return null;
            // Other concrete types come back as freshly built blank objects named after the path,
            // not null as Unity gives for a path with no asset.
            var asset = (Object)Activator.CreateInstance(type);
            asset.name = Path.GetFileName(path);
            return asset;
        }
        /// <summary>
        /// UnloadAsset has an empty body here, unlike Unity, which frees the asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return EngineLoop.loadedScenes.Contains(name); } }
        public bool IsValid() { return name != null && isLoaded; }
        public GameObject[] GetRootGameObjects()
        {
            string n = name;
            return EngineLoop.AllRoots().Where(r => r.scene == n).ToArray();
        }
    }

    // Scenes load at the start of the next frame, as in Unity, through the builder the host registered.
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene }; }
        public static Scene GetSceneByName(string name)
        {
            return EngineLoop.loadedScenes.Contains(name) ? new Scene { name = name } : new Scene();
        }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.nextFrame.Add(() => { EngineLoop.LoadSceneNow(sceneName, mode); op.isDone = true; });
            return op;
        }
        public static bool UnloadScene(string sceneName)
        {
            bool loaded = EngineLoop.loadedScenes.Contains(sceneName);
            EngineLoop.UnloadSceneNow(sceneName);
            return loaded;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            EngineLoop.nextFrame.Add(() => { EngineLoop.UnloadSceneNow(sceneName); op.isDone = true; });
            return op;
        }
    }
}
