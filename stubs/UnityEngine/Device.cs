// Stand-in for Unity's engine (UnityEngine): the phone the game runs on. Input holds the touches
// that the host sets for one frame; Screen, Application, Handheld, Microphone, SystemInfo and the
// Java bridge answer as a plain Android device would; JsonUtility works on Newtonsoft.Json.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Touches last one frame; on the phone the first touch also stands for mouse button 0.</summary>
    public static class Input
    {
        static List<Touch> current = new List<Touch>();
        static HashSet<int> overUI = new HashSet<int>();

        /// <summary>The host's finger for the next frame; overUI marks it as on the UI.</summary>
        public static void SetTouch(Touch touch, bool onUI)
        {
            current.Add(touch);
            if (onUI) overUI.Add(touch.fingerId);
        }

        internal static bool IsOverUI(int pointerId) { return pointerId < 0 ? overUI.Count > 0 : overUI.Contains(pointerId); }

        internal static void EndFrame()
        {
            current.Clear();
            overUI.Clear();
        }

        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static Vector3 mousePosition { get { return current.Count > 0 ? (Vector3)current[0].position : Vector3.zero; } }
        public static bool GetMouseButton(int button)
        {
            return button == 0 && current.Count > 0 && current[0].phase != TouchPhase.Ended && current[0].phase != TouchPhase.Canceled;
        }
        public static bool GetMouseButtonUp(int button) { return button == 0 && current.Count > 0 && current[0].phase == TouchPhase.Ended; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    public enum UserAuthorization { WebCam = 1, Microphone = 2 }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Raised when the app quits; the host ends then.</summary>
        public static event Action quitting;

        /// <summary>
        /// Only logs the address here; Unity opens it in the device's browser or handling app.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Debug.Log("Application.Quit");
            quitting?.Invoke();
        }

        /// <summary>
        /// Granted at once here and always reported as held, with no prompt; Unity asks the user
        /// and reports the answer.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation { isDone = true }; }
        public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
    }

    public static class Handheld
    {
        /// <summary>
        /// Only logs here; Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
        public static bool PlayFullScreenMovie(string path)
        {
            Debug.Log("PlayFullScreenMovie: " + path);
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in Phone"; } }
        public static string operatingSystem { get { return "Android OS 10 / API-29"; } }
        public static string deviceUniqueIdentifier { get { return "5f2b9c7e1a3d4086"; } }
    }

    /// <summary>The microphone starts recording at once: its position is above 0 once started.</summary>
    public static class Microphone
    {
        static double started = -1;

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            started = Time.timeAsDouble;
            return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
        }
        /// <summary>
        /// Counts 48000 samples per second of game time whatever frequency Start was given, and
        /// grows past the clip's length; Unity's position is a sample index inside the recording
        /// clip, which wraps when looping.
        /// </summary>
        public static int GetPosition(string deviceName) { return started < 0 ? 0 : (int)((Time.timeAsDouble - started) * 48000); }
        public static bool IsRecording(string deviceName) { return started >= 0; }
        public static void End(string deviceName) { started = -1; }
    }

    /// <summary>The Java bridge answers the calls that read Settings.Secure android_id.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string methodName, params object[] args)
        {
            if (methodName == "getContentResolver") return (T)(object)new AndroidJavaObject("android.content.ContentResolver");
            throw new Exception("AndroidJavaException: no method " + methodName + " on " + className);
        }
        public T GetStatic<T>(string fieldName)
        {
            if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
            throw new Exception("AndroidJavaException: no field " + fieldName + " on " + className);
        }
        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "android.provider.Settings$Secure" && methodName == "getString" && args.Length == 2 && (string)args[1] == "android_id")
                return (T)(object)SystemInfo.deviceUniqueIdentifier;
            throw new Exception("AndroidJavaException: no method " + methodName + " on " + className);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft.Json also fills properties, dictionaries and top-level arrays, which Unity's
        /// JsonUtility skips or refuses, and it skips private [SerializeField] fields, which
        /// Unity's fills.
        /// </summary>
        public static T FromJson<T>(string json) { return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json); }
    }
}
