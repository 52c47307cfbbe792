// Stand-in for the Unity engine: time, input, screen, application, PlayerPrefs, JsonUtility,
// Resources, Debug, math types, assets and attributes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_Last;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)s_Clock.Elapsed.TotalSeconds;
        internal static void Advance()
        {
            double now = s_Clock.Elapsed.TotalSeconds;
            // Caps each step at 0.1 seconds, while Unity's default maximumDeltaTime is about a
            // third of a second.
            deltaTime = (float)Math.Min(now - s_Last, 0.1);
            s_Last = now;
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        Mouse0 = 323, Mouse1
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
    }

    public class LocationService
    {
        LocationServiceStatus m_Status;
        static string Env => Environment.GetEnvironmentVariable("LOCATION");
        public bool isEnabledByUser => !string.IsNullOrEmpty(Env);
        public LocationServiceStatus status => m_Status;
        /// <summary>
        /// Goes straight to Running, or to Failed when LOCATION is unset or empty, while Unity
        /// passes through Initializing first.
        /// </summary>
        public void Start() { m_Status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }
        public void Stop() { m_Status = LocationServiceStatus.Stopped; }
        public LocationInfo lastData
        {
            get
            {
                if (m_Status != LocationServiceStatus.Running) return default;
                string[] p = Env.Split(',');
                return new LocationInfo { latitude = float.Parse(p[0], CultureInfo.InvariantCulture), longitude = float.Parse(p[1], CultureInfo.InvariantCulture) };
            }
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Next = new HashSet<KeyCode>();
        public static LocationService location { get; } = new LocationService();
        public static int touchCount => 0;
        public static bool anyKeyDown => s_Down.Count > 0;
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        /// <summary>
        /// Gives the same answer as GetKeyDown: true in the frame a key is pressed, while Unity
        /// reports a key up in the frame it is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => s_Down.Contains(key);
        public static bool GetMouseButtonDown(int button) => s_Down.Contains(KeyCode.Mouse0 + button);
        internal static void Press(KeyCode key) => s_Next.Add(key);
        internal static void EndFrame()
        {
            s_Down.Clear();
            s_Down.UnionWith(s_Next);
            s_Next.Clear();
        }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public class Display
    {
        public static Display main { get; } = new Display();
        /// <summary>
        /// Takes the size from DISPLAY_SIZE, or uses 1920x1080, instead of the real monitor as
        /// Unity does.
        /// </summary>
        static int[] Size => (Environment.GetEnvironmentVariable("DISPLAY_SIZE") ?? "1920x1080").Split('x').Select(int.Parse).ToArray();
        public int systemWidth => Size[0];
        public int systemHeight => Size[1];
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability =>
            Environment.GetEnvironmentVariable("OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void Quit() => Engine.Quit();
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Gives the machine name, while Unity gives an identifier derived from the device's
        /// hardware.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Out("log: " + message);
        public static void LogWarning(object message) => Engine.Out("warning: " + message);
        public static void LogError(object message) => Engine.Out("error: " + message);
        public static void LogException(Exception e) => Engine.LogException(e);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JToken> s_Values;
        static string File => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Dictionary<string, JToken> Values => s_Values ??= System.IO.File.Exists(File)
            ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, JToken>();
        static T Get<T>(string key, T fallback) => Values.TryGetValue(key, out JToken v) && v.Type != JTokenType.Null ? v.ToObject<T>() : fallback;
        /// <summary>
        /// Each set writes the whole file at once, while Unity keeps changes in memory until Save
        /// is called or the player quits.
        /// </summary>
        static void Set(string key, JToken value) { lock (Values) { Values[key] = value; Save(); } }
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static void Save()
        {
            lock (Values)
            {
                System.IO.File.WriteAllText(File + ".tmp", JsonConvert.SerializeObject(Values, Formatting.Indented));
                System.IO.File.Move(File + ".tmp", File, true);
            }
        }
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            /// <summary>
            /// Unity also leaves out fields of custom class types that are not marked Serializable,
            /// and this resolver has no such check.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type type) =>
                type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized).Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
        /// <summary>
        /// Marks every error as handled, so bad JSON or a bad member is passed over quietly, while
        /// Unity's JsonUtility throws an ArgumentException on a parse error.
        /// </summary>
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly(), Error = (s, e) => e.ErrorContext.Handled = true };
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);
        public static void FromJsonOverwrite(string json, object target) => JsonConvert.PopulateObject(json, target, s_Settings);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, s_Settings);
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        /// <summary>
        /// Loads a ScriptableObject from a .json file, or gives a Sprite that holds only its name
        /// when a .png exists; any other case gives null, while Unity loads the real asset of any
        /// type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && System.IO.File.Exists(file + ".json"))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(file + ".json"), so);
                so.name = Path.GetFileName(path);
                return so;
            }
            if (type.IsAssignableFrom(typeof(Sprite)) && System.IO.File.Exists(file + ".png")) return new Sprite { name = Path.GetFileName(path) };
            return null;
        }
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause is called, while Unity sets it to false when a
        /// clip that does not loop ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void PlayOneShot(AudioClip c) { }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = clip != null;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Clamp01(float v) => Math.Clamp(v, 0f, 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        /// <summary>
        /// Returns the remainder without Unity's clamp to the range 0 to length.
        /// </summary>
        public static float Repeat(float t, float length) => t - (float)Math.Floor(t / length) * length;
    }

    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
        /// <summary>
        /// Never returns max, because NextDouble is below 1, while Unity's float Range includes
        /// max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
    }
}

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
        public float angularVelocity { get; set; }
        public Rigidbody2D() { Engine.s_OnFrame += Step; }
        /// <summary>
        /// Turns the transform once each frame by angularVelocity times the frame time, with no
        /// drag, forces or collisions, while Unity steps a Rigidbody2D on physics time.
        /// </summary>
        void Step(float dt)
        {
            if (m_Destroyed) Engine.s_OnFrame -= Step;
            else if (simulated && angularVelocity != 0 && gameObject.activeInHierarchy) transform.Rotate(0, 0, angularVelocity * dt);
        }
    }
}
