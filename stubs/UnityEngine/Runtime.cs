// Stand-in for Unity's engine (UnityEngine): time, application, screen, prefs, resources, logging, yield instructions, WWW, input, immediate-mode GUI and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    #region Time, Application, Screen

    public static class Time
    {
        internal static double _time, _unscaledTime;

        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)_time;
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; }
        public static string persistentDataPath => Engine._dataPath;

        public static void LoadLevel(int index) => Engine.RequestLoad(index);

        public static AsyncOperation LoadLevelAsync(int index)
        {
            var op = new AsyncOperation();
            Engine.RequestLoad(index, op);
            return op;
        }

        /// <summary>
        /// Both only hand a line to Engine.Record: no browser opens and the program keeps running,
        /// unlike Unity.
        /// </summary>
        public static void OpenURL(string url) => Engine.Record("url " + url);
        public static void Quit() => Engine.Record("quit");
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1280 by 720 that code can overwrite, where Unity reports the real
        /// display and offers no setters.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    #endregion

    #region PlayerPrefs, Resources, Debug

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        static Store _store = new Store();
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
        /// <summary>
        /// Prefs live in one JSON file under persistentDataPath, read only by Load and written only
        /// by Save, rather than in Unity's platform store.
        /// </summary>
        static string FilePath => Path.Combine(Engine._dataPath, "playerprefs.json");

        internal static void Load()
        {
            _store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), Options) : new Store();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Engine._dataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(_store, Options));
        }

        public static int GetInt(string key, int defaultValue = 0) => _store.Ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => _store.Floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => _store.Strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); _store.Ints[key] = value; }
        public static void SetFloat(string key, float value) { Remove(key); _store.Floats[key] = value; }
        public static void SetString(string key, string value) { Remove(key); _store.Strings[key] = value; }
        public static bool HasKey(string key) => _store.Ints.ContainsKey(key) || _store.Floats.ContainsKey(key) || _store.Strings.ContainsKey(key);
        public static void DeleteAll() => _store = new Store();

        static void Remove(string key)
        {
            _store.Ints.Remove(key);
            _store.Floats.Remove(key);
            _store.Strings.Remove(key);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text => Encoding.UTF8.GetString(_bytes);
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly string[] Extensions = { ".json", ".txt", ".bytes", ".xml", ".csv" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        static Object Load(string path, Type type)
        {
            // Only TextAsset requests load, from a Resources folder beside the executable, trying
            // each listed extension in order; any other type gives null, where Unity loads any
            // asset type.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (var ext in Extensions)
            {
                var file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return Read(file);
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            var dir = Path.Combine(Root, path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                foreach (var file in Directory.GetFiles(dir))
                    if (Array.IndexOf(Extensions, Path.GetExtension(file)) >= 0) list.Add((T)(Object)Read(file));
            return list.ToArray();
        }

        static TextAsset Read(string file) => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };

        /// <summary>
        /// Frees nothing and returns an operation that is already done.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { _done = true };
    }

    public static class Debug
    {
        /// <summary>
        /// Warnings and errors print only when this environment variable is 1, where Unity always
        /// logs them; LogException prints regardless.
        /// </summary>
        static readonly bool Verbose = Environment.GetEnvironmentVariable("WOF_LOG") == "1";

        // The host plays a release build.
        public static bool isDebugBuild => false;

        static void Write(string kind, object message)
        {
            if (Verbose) Console.Error.WriteLine(kind + message);
        }

        public static void LogWarning(object message) => Write("warning: ", message);
        public static void LogError(object message) => Write("error: ", message);
        public static void LogException(Exception e) => Console.Error.WriteLine("exception: " + e);
    }

    #endregion

    #region Yield instructions

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal System.Collections.IEnumerator _routine;
        internal string _name;
        internal object _wait;
        internal int _frame;
        internal double _until;
        internal bool _done;
        internal readonly List<Coroutine> _waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        public bool isDone => _done;
        public float progress => _done ? 1 : 0;
    }

    #endregion

    #region WWW

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
        {
            get
            {
                var parts = _fields.ConvertAll(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                return Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        internal Task<HttpResponseMessage> _task;
        internal bool _done;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form.data) { }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            // Only http or https requests to a loopback host are sent; any other URL fails at once
            // with a could-not-resolve error, where Unity's WWW would contact the host.
            if (Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsLoopback && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                _task = postData == null
                    ? Client.GetAsync(uri)
                    : Client.PostAsync(uri, new ByteArrayContent(postData)
                    {
                        Headers = { { "Content-Type", "application/x-www-form-urlencoded" } }
                    });
                Engine._requests.Add(this);
            }
            else
            {
                _error = "Could not resolve host: " + (uri?.Host ?? url);
                _done = true;
            }
        }

        public string url { get; }
        public bool isDone => _done;
        public float progress => _done ? 1 : 0;
        public string error => _error;
        public byte[] bytes => _bytes;
        public string text => Encoding.UTF8.GetString(_bytes);

        public Texture2D texture
        {
            get
            {
                var b = _bytes;
                // Reads just width and height from a PNG header into a Texture2D with no decoded
                // pixels and gives null for anything else, where Unity decodes the image.
                if (b.Length < 24 || b[0] != 0x89 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return null;
                int w = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], h = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return new Texture2D(w, h);
            }
        }

        // Called by the frame loop once the request has ended.
        internal void Finish()
        {
            _done = true;
            try
            {
                var response = _task.Result;
                _bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = (e.InnerException ?? e).Message;
            }
        }

        public void Dispose() { }
    }

    #endregion

    #region Input

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public enum KeyCode { None = 0, Return = 13, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static readonly HashSet<string> _pressed = new HashSet<string>();
        internal static readonly List<Touch> _touches = new List<Touch>();

        public static int touchCount => _touches.Count;
        public static Touch GetTouch(int index) => _touches[index];
        public static bool GetButtonDown(string buttonName) => _pressed.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => _pressed.Contains(key.ToString());
        /// <summary>
        /// GetAxis returns the set value as is, without the smoothing Unity applies.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0;
        public static float GetAxisRaw(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0;
    }

    #endregion

    #region GUI

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public static class GUILayout
    {
        public static void Box(string text, params GUILayoutOption[] options) => Engine._guiTexts?.Add(text);

        /// <summary>
        /// Nothing is drawn: a button reports a click only if the host queued one for the same
        /// text, and each queued click is used up once.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Engine._guiTexts?.Add(text);
            return Engine._guiClicks.Remove(text);
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        public static GUILayoutOption MinWidth(float w) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float w) => new GUILayoutOption();
        public static GUILayoutOption MinHeight(float h) => new GUILayoutOption();
    }

    #endregion

    #region Attributes

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }

    #endregion
}
