// Stand-in for the Unity engine's services (UnityEngine): time, log, screen, application, player
// prefs, camera, animator, audio, assets and attributes, with only the members that the game's
// scripts and the start call. Not the real engine; the host (the start or a test) sets the screen
// and the platform.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenu : Attribute
    {
        public string fileName;
        public string menuName;
        public int order;
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1.0f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }

        internal static void Advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5,
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        /// <summary>
        /// Set once Quit was called; the host ends the program then.
        /// </summary>
        public static bool isQuitting { get; private set; }

        public static readonly List<string> openedUrls = new List<string>();

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            isQuitting = true;
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL " + url);
            openedUrls.Add(url);
        }
    }

    /// <summary>
    /// Kept in a file, so that the values survive a restart of the program. The file's path is a
    /// setting: PLAYERPREFS_FILE, or playerprefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        private static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";
        private static Dictionary<string, string> values;

        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                values = null;
            }
        }

        private static Dictionary<string, string> Values => values ??= File.Exists(filePath)
            ? File.ReadAllLines(filePath).Select(x => x.Split('\t', 2)).ToDictionary(x => x[0], x => x[1])
            : new Dictionary<string, string>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var value) ? value : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => HasKey(key) ? int.Parse(Values[key], CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllLines(filePath, Values.Select(x => x.Key + "\t" + x.Value));
        }
    }

    public class Camera : Behaviour
    {
        private const float pixelsPerUnit = 100.0f;

        public static Camera main => Object.FindObjectOfType<Camera>();

        /// <summary>
        /// A top-down view centred on the screen: world x goes right, world z and y go up.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            return new Vector3(Screen.width / 2.0f + offset.x * pixelsPerUnit, Screen.height / 2.0f + (offset.z + offset.y) * pixelsPerUnit, offset.magnitude);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor = 1.0f;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// The triggers set so far, in order.
        /// </summary>
        public readonly List<string> triggers = new List<string>();

        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Renderer : Component
    {
    }

    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// What played so far: the sound device is not here.
        /// </summary>
        public static readonly List<(AudioClip clip, Vector3 position)> played = new List<(AudioClip, Vector3)>();

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => played.Add((clip, position));
    }
}
