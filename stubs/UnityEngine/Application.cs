// Stand-in for the Unity engine: Application, PlayerPrefs, Screen, SystemInfo and the other static settings (desktop values, state kept only).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        // Every line the engine logs (Debug) goes to these handlers too, as Unity raises it.
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Logged(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        // Paths come from the environment (UNITY_DATA_PATH, UNITY_STREAMING_ASSETS, UNITY_PERSISTENT_DATA)
        // or from the setters; by default dataPath is <current dir>/Assets.
        static string s_dataPath, s_streamingAssetsPath, s_persistentDataPath;

        public static string dataPath
        {
            get => s_dataPath ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
            set => s_dataPath = value;
        }
        public static string streamingAssetsPath
        {
            get => s_streamingAssetsPath ?? Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS") ?? Path.Combine(dataPath, "StreamingAssets");
            set => s_streamingAssetsPath = value;
        }
        public static string persistentDataPath
        {
            get
            {
                string p = s_persistentDataPath ?? Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA") ?? Path.Combine(Path.GetTempPath(), "unity-persistent");
                Directory.CreateDirectory(p);
                return p;
            }
            set => s_persistentDataPath = value;
        }

        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Fixed at a local network here, unlike Unity, which reports NotReachable when the device
        /// is offline.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        // Quit only raises a flag: the host reads it and stops its loop.
        public static bool quitRequested { get; private set; }
        public static void Quit() { quitRequested = true; }

        /// <summary>
        /// Unity opens the address in the system's browser; here it is only written to the console.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        internal static void Reset()
        {
            quitRequested = false;
            targetFrameRate = -1;
        }
    }

    // Kept as "key<TAB>type<TAB>value" lines in <persistentDataPath>/PlayerPrefs.txt.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] f = line.Split(new[] { '\t' }, 3);
                        if (f.Length < 3) continue;
                        string value = Uri.UnescapeDataString(f[2]);
                        s_values[Uri.UnescapeDataString(f[0])] = f[1] == "i" ? int.Parse(value) : f[1] == "f" ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : (object)value;
                    }
                return s_values;
            }
        }

        static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(kv =>
            {
                string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                string value = kv.Value is float f ? f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
                return Uri.EscapeDataString(kv.Key) + "\t" + type + "\t" + Uri.EscapeDataString(value);
            }).ToArray());
        }

        internal static void Reset() { s_values = null; }
    }

    public enum ScreenOrientation { Landscape = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi => 96f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// fullscreen is ignored here, unlike Unity, which switches the window mode as well.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel => "PC";
        public static string deviceUniqueIdentifier => Environment.MachineName;
        public static string operatingSystem => Environment.OSVersion.ToString();
        public static string graphicsDeviceName => "Null Device";
        /// <summary>
        /// This zero and the two below are fixed here; Unity reports the machine's real graphics
        /// memory, processor frequency and system memory.
        /// </summary>
        public static int graphicsMemorySize => 0;
        public static int processorCount => Environment.ProcessorCount;
        public static int processorFrequency => 0;
        public static int systemMemorySize => 0;
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static int antiAliasing { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static int masterTextureLimit { get; set; }
        public static int pixelLightCount { get; set; }
        public static int vSyncCount { get; set; }
    }

    public enum CursorLockMode { None = 0, Locked = 1 }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public enum FogMode { Exponential = 2 }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static float fogDensity { get; set; }
        public static FogMode fogMode { get; set; }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }

    // The machine's microphone: one device that records silence. A recording is a clip of the asked
    // length; the device hands over its samples in buffers of a tenth of a second, the first as it
    // starts, and stops at the clip's end (or loops over it).
    public static class Microphone
    {
        static AudioClip s_clip;
        static bool s_loop;
        static float s_start;
        public static string[] devices => new[] { "Microphone" };
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_clip = new AudioClip(lengthSec * frequency, frequency);
            s_loop = loop;
            s_start = Time.realtimeSinceStartup;
            return s_clip;
        }
        public static void End(string deviceName) { s_clip = null; }
        public static bool IsRecording(string deviceName) => s_clip != null && (s_loop || Recorded < s_clip.samples);
        static int Recorded => ((int)((Time.realtimeSinceStartup - s_start) * 10) + 1) * (s_clip.frequency / 10);
        public static int GetPosition(string deviceName) => s_clip == null ? 0 : s_loop ? Recorded % s_clip.samples : Math.Min(Recorded, s_clip.samples);
    }

    public static class Profiler
    {
        public static uint GetMonoHeapSize() => (uint)GC.GetTotalMemory(false);
        public static uint GetTotalAllocatedMemory() => (uint)GC.GetTotalMemory(false);
        public static uint GetTotalReservedMemory() => (uint)Process.GetCurrentProcess().WorkingSet64;
    }

    public static class StackTraceUtility
    {
        public static string ExtractStackTrace() => new StackTrace(1, true).ToString();
        public static string ExtractStringFromException(object exception) => exception?.ToString() ?? "";
    }

    // Only Unity's built-in layer names are known.
    public struct LayerMask
    {
        static readonly string[] s_builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int layer = Array.IndexOf(s_builtin, n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }

    // Java is only reached on Android; on this desktop build every call fails.
    public class AndroidJavaObject
    {
        internal AndroidJavaObject() { }
        public void Call(string methodName, params object[] args) { throw NotAndroid(); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NotAndroid(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NotAndroid(); }
        public FieldType GetStatic<FieldType>(string fieldName) { throw NotAndroid(); }
        internal static Exception NotAndroid() => new PlatformNotSupportedException("Java is not available on this platform");
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw NotAndroid(); }
    }
}
