// Stand-in for the Unity engine's services: Time, Application, PlayerPrefs (kept in a file under
// persistentDataPath), Debug, Screen, Input, Random, Mathf, JsonUtility, ColorUtility, the Android
// bridge classes (never created on this desktop platform) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // deltaTime is the frame step times timeScale with no upper bound, whereas Unity
            // clamps it at Time.maximumDeltaTime.
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Fixed at LinuxEditor on any host, and isEditor is always true, unlike Unity, which
            // reports the platform it actually runs on.
            get { return RuntimePlatform.LinuxEditor; }
        }

        public static string identifier
        {
            get { return "com.example.findthedifferences"; }
        }

        public static string version
        {
            get { return "1.0"; }
        }

        public static bool isEditor
        {
            get { return true; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isMobilePlatform
        {
            get { return false; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".findthedifferences");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static event Action<string, string, LogType> logMessageReceived;
        public static event Action quitting;

        internal static void Log(string message, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(message, stackTrace, type);
        }

        /// <summary>
        /// Only writes the address to the log and opens nothing, unlike Unity, which hands it to
        /// the system's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            // The stack trace passed to logMessageReceived is empty here, where Unity passes the
            // calling stack.
            Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
        }

        public static void Log(object message, Object context)
        {
            // The context object is ignored; Unity uses it to link the message to that object in
            // the editor.
            Log(message);
        }

        public static void LogError(object message)
        {
            Application.Log(message?.ToString() ?? "Null", "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Log(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> values;
        private static string loadedFrom;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                string file = FilePath;
                if (values == null || loadedFrom != file)
                {
                    loadedFrom = file;
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(file))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            // Each set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Values[key] = JsonSerializer.SerializeToElement(value);
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            // Unity keeps int and float keys apart and returns the default when the stored type
            // differs. Here a float holding a whole value, such as 3f stored in JSON as 3, reads
            // back through GetInt as 3, and GetFloat below accepts a number stored by SetInt.
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, and 1080 by 1920 until set, while Unity's width and height are read-only and
        /// report the real screen.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Mouse0 = 323
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    /// <summary>Input state; the host and the tests set it, and it lasts one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] buttonsDown = new bool[3];
        private static readonly bool[] buttonsUp = new bool[3];
        private static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttonsDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return buttonsUp[button];
        }

        /// <summary>The key is down during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        /// <summary>Moves the mouse and presses or releases the left button for the next frame.</summary>
        public static void SetMouse(Vector2 position, bool pressed)
        {
            mousePosition = position;
            if (pressed != buttons[0])
            {
                (pressed ? buttonsDown : buttonsUp)[0] = true;
            }
            buttons[0] = pressed;
        }

        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(buttonsDown, 0, buttonsDown.Length);
            Array.Clear(buttonsUp, 0, buttonsUp.Length);
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
        }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The max is never returned here because NextDouble stays below 1, whereas Unity's
            // float Range and Random.value include the max.
            return min + (float)rng.NextDouble() * (max - min);
        }

        [Obsolete]
        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }

        public static float value
        {
            get { return (float)rng.NextDouble(); }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble());
                return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
            }
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json fills public fields and public properties only. Unity's JsonUtility
        /// ignores properties and also fills private fields marked SerializeField.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    public static class ColorUtility
    {
        /// <summary>
        /// Only these eight names are known, fewer than Unity accepts, so a name such as cyan or
        /// magenta fails here.
        /// </summary>
        private static readonly Dictionary<string, Color> named = new Dictionary<string, Color>
        {
            { "red", Color.red }, { "green", Color.green }, { "blue", Color.blue }, { "white", Color.white },
            { "black", Color.black }, { "yellow", Color.yellow }, { "grey", Color.grey }, { "gray", Color.gray }
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            if (string.IsNullOrEmpty(htmlString))
            {
                return false;
            }
            if (named.TryGetValue(htmlString.ToLowerInvariant(), out color))
            {
                return true;
            }
            string hex = htmlString.TrimStart('#');
            if (hex.Length == 3 || hex.Length == 4)
            {
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            }
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint v))
            {
                color = Color.white;
                return false;
            }
            if (hex.Length == 6)
            {
                v = (v << 8) | 0xFF;
            }
            color = new Color((v >> 24 & 0xFF) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }

    /// <summary>The Android bridge: this desktop platform has no Java VM, so none can be made.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new NotSupportedException("No Java VM on this platform: " + className);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return default(T);
        }

        public T GetStatic<T>(string fieldName)
        {
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }

        public RequireComponent(Type requiredComponent, Type requiredComponent2)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}
