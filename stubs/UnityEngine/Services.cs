// Stand-in for the plain Unity services the scripts call: Debug, Application, PlayerPrefs (kept in a
// file), Resources (what the host registered), scenes, Input (what the host presses), Screen, device
// figures, Camera, particles, renderers and audio (no image or sound is made).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Application.RaiseLog(text, type);
        }

        public static void Log(object message, Object context = null) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message, Object context = null) { Write(LogType.Warning, message); }
        public static void LogError(object message, Object context = null) { Write(LogType.Error, message); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Both productName and persistentDataPath can be set here, while Unity makes them
        /// read-only; the default data path is fixed when the class first loads, so setting
        /// productName later does not change it.
        /// </summary>
        public static string productName { get; set; } = "Game";

        /// <summary>
        /// Where PlayerPrefs and saved files live: ~/.local/share/unity3d/(productName) unless the
        /// host points it elsewhere.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "unity3d", productName);

        internal static void RaiseLog(string text, LogType type)
        {
            if (logMessageReceived != null)
            {
                // The stack trace passed to listeners is always empty here, while Unity passes the
                // trace of the logged message.
                logMessageReceived(text, string.Empty, type);
            }
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Load()
        {
            values = File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();
        }

        static void Set(string key, string value)
        {
            values[key] = value;
            // Every set writes the whole file at once here, while Unity keeps changes in memory
            // until Save or quit.
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value.ToString()); }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return values.ContainsKey(key) && int.TryParse(values[key], out value) ? value : defaultValue;
        }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            return EngineLoop.resources.TryGetValue(path, out asset) ? asset as T : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            // An empty path here matches only keys that begin with a slash, while Unity's LoadAll
            // with an empty path returns everything under Resources.
            return EngineLoop.resources.Where(r => r.Key.StartsWith(path + "/")).Select(r => r.Value).OfType<T>().ToArray();
        }
    }

    public enum KeyCode { None, Escape, Space, Menu }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        static HashSet<KeyCode> heldThisFrame = new HashSet<KeyCode>();
        static Touch[] touchList = new Touch[0];

        public static Touch[] touches { get { return touchList; } }
        public static int touchCount { get { return touchList.Length; } }

        public static bool GetKey(KeyCode key) { return heldThisFrame.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return heldThisFrame.Contains(key) && !heldLastFrame.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !heldThisFrame.Contains(key) && heldLastFrame.Contains(key); }

        /// <summary>
        /// The host's fingers on the screen, from the next frame on, until it sets others.
        /// </summary>
        public static void SetTouches(params Vector2[] positions)
        {
            touchList = positions.Select((p, i) => new Touch { fingerId = i, position = p }).ToArray();
        }

        /// <summary>
        /// The host presses (true) or releases (false) a key; the scripts see it from the next frame.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void BeginFrame()
        {
            heldLastFrame = heldThisFrame;
            heldThisFrame = new HashSet<KeyCode>(held);
        }

        internal static void Reset()
        {
            held.Clear();
            heldLastFrame.Clear();
            heldThisFrame.Clear();
            touchList = new Touch[0];
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
        /// <summary>
        /// The graphics figures are fixed values here, not read from a device as in Unity.
        /// </summary>
        public static string graphicsDeviceName { get { return "None (stand-in)"; } }
        public static string graphicsDeviceVersion { get { return "None"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int maxTextureSize { get { return 0; } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    public static class QualitySettings
    {
        static int level;

        public static void SetQualityLevel(int index) { level = index; }
        public static int GetQualityLevel() { return level; }
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Car", "Player" };

        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (mask, l) => mask | 1 << l);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            float height = 2f * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float width = height * Screen.width / Screen.height;
            var direction = new Vector3((position.x - 0.5f) * width, (position.y - 0.5f) * height, 1f);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class TrailRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
        }

        Particle[] live = new Particle[0];

        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        void Awake()
        {
            isPlaying = playOnAwake;
        }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>
        /// Nothing is emitted here, so GetParticles returns only what SetParticles stored and gives
        /// 0 until then, even while playing, unlike Unity.
        /// </summary>
        public int GetParticles(Particle[] particles)
        {
            int count = Math.Min(particles.Length, live.Length);
            Array.Copy(live, particles, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            live = particles.Take(size).ToArray();
        }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true after the clip's length here, while Unity clears it once the clip
        /// ends.
        /// </summary>
        public void Play() { isPlaying = true; }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Object.Destroy(go, clip.length);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects()
        {
            return EngineLoop.objects.Where(go => go.InScene && go.transform.parent == null).ToArray();
        }

        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            rootGameObjects.AddRange(GetRootGameObjects());
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = EngineLoop.activeScene };
        }

        /// <summary>
        /// The old scene's objects go and the host's builder for that name makes the new ones, at the
        /// end of the frame when called from a script.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            EngineLoop.LoadScene(sceneName);
        }
    }
}
