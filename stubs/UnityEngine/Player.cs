// A plain stand-in for the rest of Unity that the game calls (not the engine): input, screen,
// application, logging, sound, animators, renderers, cameras, particles, resources, saved
// preferences and the Java bridge, kept as state that the host and tests can read and set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape }

    public struct Touch { }

    /// <summary>Set by the host for the next frame; the down and up flags clear after it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        static HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        static bool[] sHeld = new bool[3], sDown = new bool[3], sUp = new bool[3];

        public static bool GetKeyDown(KeyCode key) => sKeysDown.Contains(key);
        public static bool GetMouseButton(int button) => sHeld[button];
        public static bool GetMouseButtonDown(int button) => sDown[button];
        public static bool GetMouseButtonUp(int button) => sUp[button];

        public static void PressKey(KeyCode key) => sKeysDown.Add(key);
        public static void SetMouseButton(int button, bool held)
        {
            if (held && !sHeld[button]) sDown[button] = true;
            if (!held && sHeld[button]) sUp[button] = true;
            sHeld[button] = held;
        }

        internal static void EndFrame()
        {
            sKeysDown.Clear();
            Array.Clear(sDown, 0, 3);
            Array.Clear(sUp, 0, 3);
        }
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class Application
    {
        public static string identifier = "com.racing.game";
        public static int targetFrameRate = -1;
        public static List<string> OpenedUrls = new List<string>();
        internal static bool sQuit;
        public static bool HasQuit => sQuit;

        /// <summary>
        /// The address is only recorded and logged, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("[open url] " + url); }
        /// <summary>
        /// Only a flag is set and logged here, whereas Unity's Quit ends the player.
        /// </summary>
        public static void Quit() { sQuit = true; Debug.Log("[quit]"); }
    }

    public static class Debug
    {
        public static Action<string> Output = Console.WriteLine;
        public static void Log(object message) => Output(message?.ToString());
        /// <summary>
        /// Nothing is drawn in this stub, whereas Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public class AudioClip : Object
    {
        public float length = 1f;
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public AudioClip lastOneShot;
        public int oneShots;
        float mStart = float.MaxValue, mEnd;

        public bool isPlaying => clip != null && Time.time >= mStart && (loop || Time.time < mEnd);
        public void Play() => PlayDelayed(0f);
        public void PlayDelayed(float delay)
        {
            mStart = Time.time + delay;
            mEnd = mStart + (clip != null ? clip.length : 0f);
        }
        public void PlayOneShot(AudioClip c) { lastOneShot = c; oneShots++; }
        /// <summary>
        /// Pause acts the same as Stop here, whereas Unity keeps the playback position so that
        /// UnPause resumes from it.
        /// </summary>
        public void Pause() => mStart = float.MaxValue;
        public void Stop() => mStart = float.MaxValue;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> mInts = new Dictionary<string, int>();
        public void SetInteger(string name, int value) => mInts[name] = value;
        public int GetInteger(string name) => mInts.TryGetValue(name, out var v) ? v : 0;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// This stub does not check the camera's enabled flag, whereas Unity returns only an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Runtime.Objects
            .Where(o => o.tag == "MainCamera" && o.activeInHierarchy).Select(o => o.GetComponent<Camera>())
            .FirstOrDefault(c => c != null);
    }

    public class ParticleSystem : Component
    {
        public bool isEmitting;
        public EmissionModule emission => new EmissionModule(this);

        public struct EmissionModule
        {
            readonly ParticleSystem mSystem;
            internal EmissionModule(ParticleSystem s) { mSystem = s; }
            public bool enabled { get => mSystem.isEmitting; set => mSystem.isEmitting = value; }
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public static class Resources
    {
        /// <summary>Art is not shipped: a blank placeholder named after the path's last part.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string n = path.Substring(path.LastIndexOf('/') + 1);
            return (T)(object)(typeof(T) == typeof(AudioClip) ? (Object)new AudioClip(n) : new Sprite(n));
        }
    }

    /// <summary>Kept in memory; the host reads them from a file and writes them back, as a device keeps them.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> sValues = new Dictionary<string, string>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void SetInt(string key, int value) => sValues[key] = value.ToString(Inv);
        public static void SetFloat(string key, float value) => sValues[key] = value.ToString("R", Inv);
        public static int GetInt(string key, int defaultValue = 0) =>
            sValues.TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, Inv, out var i) ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) =>
            sValues.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, Inv, out var f) ? f : defaultValue;
        public static void DeleteAll() => sValues.Clear();

        public static void ReadFile(string path)
        {
            if (!File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                if (i > 0) sValues[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }

        public static void WriteFile(string path) =>
            File.WriteAllLines(path, sValues.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>The Java bridge: objects know their class name; static calls are recorded and printed.</summary>
    public class AndroidJavaObject
    {
        public static List<(string className, string method, object[] args)> Calls =
            new List<(string, string, object[])>();
        public string ClassName { get; }

        public AndroidJavaObject(string className) { ClassName = className; }

        /// <summary>
        /// Unity reads the static field through JNI, whereas this stub makes an object whose class
        /// name is the class and field joined by a dot.
        /// </summary>
        public T GetStatic<T>(string fieldName) =>
            (T)(object)new AndroidJavaObject(ClassName + "." + fieldName);

        /// <summary>
        /// The call is only recorded and logged, whereas Unity invokes the static Java method.
        /// </summary>
        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add((ClassName, methodName, args));
            Debug.Log("[java] " + ClassName + "." + methodName + "(" +
                      string.Join(", ", args.Select(a => a is AndroidJavaObject j ? j.ClassName : a?.ToString())) + ")");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
