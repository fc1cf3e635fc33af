// Stand-in for Unity's runtime services: Debug, Application, Screen, PlayerPrefs, Resources/TextAsset, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// isDebugBuild is always true here, while Unity reports true only in the editor and in
        /// development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        /// <summary>
        /// Every message goes to standard output, with a Warning, Error or Exception prefix. The
        /// context overloads drop their object, which Unity uses to highlight it in the editor.
        /// </summary>
        public static void Log(object message) => Console.Out.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e);
        public static void LogException(Exception e, Object context) => LogException(e);
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
        /// <summary>
        /// DrawLine and DrawRay draw nothing here; Unity shows them in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum SystemLanguage { Chinese = 6, English = 10, French = 14, German = 15, Japanese = 22, Korean = 23, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }
    public static class Application
    {
        static string s_Persistent;
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// These are fixed values here (never the editor, always playing and focused), unlike
        /// Unity, where they follow how and where the game runs.
        /// </summary>
        public static bool isEditor => false;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static string identifier { get; set; } = "com.company.game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        public static string dataPath => AppContext.BaseDirectory;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string temporaryCachePath => Path.GetTempPath();
        // stand-in: overridable by setting it or the environment variable UNITY_PERSISTENT_DATA_PATH
        public static string persistentDataPath
        {
            get
            {
                var p = s_Persistent ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, productName);
                Directory.CreateDirectory(p); return p;
            }
            set { s_Persistent = value; PlayerPrefs.Reload(); }
        }
        public static event Action quitting;
        public static void Quit() { PlayerLoopRunner.Quit(); quitting?.Invoke(); IsQuitRequested = true; }
        public static bool IsQuitRequested { get; private set; }
        /// <summary>
        /// Only logs the address, while Unity opens it with the system's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback cb) { cb?.Invoke("", false, "not supported"); return false; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }
    public struct Resolution { public int width, height, refreshRate; }
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions => new[] { currentResolution };
        /// <summary>
        /// Only stores the size and the full-screen flag; no window changes, and width and height
        /// stay 1920 by 1080 until they are set.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { SetSize(w, h); fullScreen = full; }
        // stand-in only
        public static void SetSize(int w, int h) { width = w; height = h; }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Data
        {
            get
            {
                if (s_Data != null) return s_Data;
                s_Data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var kv in JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)))
                        s_Data[kv.Key] = kv.Value is long l ? (int)l : kv.Value is double d ? (float)d : kv.Value;
                return s_Data;
            }
        }
        internal static void Reload() => s_Data = null;
        static T Get<T>(string key, T def) => Data.TryGetValue(key, out var v) && v is T t ? t : def;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Data[key] = value;
        public static void SetFloat(string key, float value) => Data[key] = value;
        public static void SetString(string key, string value) => Data[key] = value;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();
        public static void Save() { if (s_Data != null) File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_Data, Formatting.Indented)); }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() => text;
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    // Resources: real files under <build>/Resources; a missing prefab or media asset is a blank placeholder named after its path
    public static class Resources
    {
        internal static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        public static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (s_Cache.TryGetValue((path, type), out var o) && Object.Alive(o)) return o;
            o = LoadFile(path, type);
            if (o != null) { o.name = Path.GetFileName(path); s_Cache[(path, type)] = o; }
            return o;
        }
        static Object LoadFile(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if ((type == typeof(Object) || type == typeof(TextAsset)))
                foreach (var ext in new[] { ".bytes", ".txt", ".json", ".xml", ".csv" })
                    if (File.Exists(file + ext)) return new TextAsset(File.ReadAllBytes(file + ext));
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return File.Exists(file + ".json") ? ReadScriptable(File.ReadAllText(file + ".json"), type) : null;
            if (type == typeof(TextAsset)) return null;
            if ((type == typeof(Object) || type == typeof(GameObject)) && File.Exists(file + ".prefab.json")) return ReadPrefab(Path.GetFileName(path), JsonConvert.DeserializeObject<PrefabNode>(File.ReadAllText(file + ".prefab.json")), null);
            // Unity's Resources.Load returns null where no asset exists, but here any missing
            // GameObject path yields a blank GameObject.
            if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.CreatePlaceholder(Path.GetFileName(path), true);
            // Other non-component asset types with a public parameterless constructor come back as
            // a new empty instance instead of the null Unity would return.
            if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return (Object)Activator.CreateInstance(type);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                return GameObject.CreatePlaceholder(Path.GetFileName(path), true).GetComponent(type);
            return null;
        }
        // a prefab whose code walks its content (not only looks nodes up by name) is a JSON tree of named nodes, each with its components (type name: serialized fields); each node still answers as a placeholder
        class PrefabNode { public Dictionary<string, Newtonsoft.Json.Linq.JObject> components = new Dictionary<string, Newtonsoft.Json.Linq.JObject>(); public Dictionary<string, PrefabNode> children = new Dictionary<string, PrefabNode>(); }
        static GameObject ReadPrefab(string name, PrefabNode node, Transform parent)
        {
            var go = GameObject.CreatePlaceholder(name, true);
            if (parent != null) go.transform.Attach(parent, false);
            foreach (var kv in node.components)
            {
                var c = go.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(kv.Key)).First(t => t != null));
                if (kv.Value != null) JsonConvert.PopulateObject(kv.Value.ToString(), c, new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver(), Converters = { new AssetRefConverter() } });
            }
            foreach (var kv in node.children) ReadPrefab(kv.Key, kv.Value, go.transform);
            return go;
        }
        static Object ReadScriptable(string json, Type type)
        {
            var so = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(json, so, new JsonSerializerSettings { ContractResolver = new SerializedFieldsResolver(), Converters = { new AssetRefConverter() } });
            return so;
        }
        // Unity's serialized fields: public ones and [SerializeField] private ones
        class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) =>
                t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.DeclaringType != typeof(Object)).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo m, MemberSerialization ms) { var p = base.CreateProperty(m, ms); p.Readable = p.Writable = true; return p; }
        }
        // a reference to another asset is written as its Resources path
        class AssetRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override object ReadJson(JsonReader r, Type t, object existing, JsonSerializer s) => r.Value is string p ? Load(p, t) : null;
            public override void WriteJson(JsonWriter w, object v, JsonSerializer s) => w.WriteValue(((Object)v).name);
        }
        /// <summary>
        /// Always returns an empty array whatever the folder holds, while Unity returns every asset
        /// of type T under the path.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest(); r.m_Finish = () => r.asset = Load(path, type);
            PlayerLoopRunner.s_Operations.Add(r); return r;
        }
        /// <summary>
        /// Does nothing here, while Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); PlayerLoopRunner.s_Operations.Add(op); return op; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public struct Scene
    {
        public readonly int handle;
        internal Scene(int h) { handle = h; }
        public string name => SceneManager.s_Names.TryGetValue(handle, out var n) ? n : "";
        public bool isLoaded => handle != 0 && SceneManager.s_Active.handle == handle;
        public bool IsValid() => handle != 0;
        /// <summary>
        /// Fixed at -1 here; Unity gives the scene's build settings index and uses -1 only for
        /// scenes not listed there.
        /// </summary>
        public int buildIndex => -1;
        public GameObject[] GetRootGameObjects() { int h = handle; return GameObject.LiveObjects().Where(g => g.transform.m_Parent == null && g.m_SceneHandle == h && !g.m_DontDestroy).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object o) => o is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Func<GameObject[]>> s_Builders = new Dictionary<string, Func<GameObject[]>>();
        internal static readonly Dictionary<int, string> s_Names = new Dictionary<int, string> { { 1, "Main" } };
        internal static Scene s_Active = new Scene(1);
        internal static float s_LoadTime;
        static int s_Next = 1;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // stand-in only: the start program names the root objects a scene is made of
        public static void Register(string name, Func<GameObject[]> build) => s_Builders[name] = build;
        internal static void ResetAll() { s_Names.Clear(); s_Names[1] = "Main"; s_Active = new Scene(1); s_Next = 1; s_LoadTime = 0; }

        /// <summary>
        /// Always 1 in this stub, even after additive loads, while Unity counts every loaded scene.
        /// </summary>
        public static int sceneCount => 1;
        public static Scene GetActiveScene() => s_Active;
        /// <summary>
        /// Only the active scene can be found by name here, while Unity searches all loaded scenes.
        /// </summary>
        public static Scene GetSceneByName(string name) => s_Active.name == name ? s_Active : default;
        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        /// <summary>
        /// Runs the whole load, including sceneLoaded, before returning, while Unity completes a
        /// LoadScene call only on the next frame.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            var old = s_Active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (var g in old.GetRootGameObjects()) PlayerLoopRunner.DestroyNow(g);
                sceneUnloaded?.Invoke(old);
            }
            var scene = new Scene(++s_Next); s_Names[scene.handle] = name;
            if (mode == LoadSceneMode.Single) s_Active = scene;
            int prev = s_Active.handle; s_Active = scene;
            if (s_Builders.TryGetValue(name, out var build)) build();
            s_Active = mode == LoadSceneMode.Single ? scene : new Scene(prev);
            s_LoadTime = Time.time;
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
        }
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            var op = new AsyncOperation(); op.m_Finish = () => LoadScene(name, mode);
            PlayerLoopRunner.s_Operations.Add(op); return op;
        }
    }
}
