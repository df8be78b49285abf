// Stand-in for UnityEngine.Application (the Unity engine is not available here): paths under a data folder that the
// environment may name (EVROFEN_DATA), else one under the system's temp folder; the log event; state that the host sets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Where the console output goes; the host may silence it.</summary>
        public static bool writeLogToConsole = true;

        /// <summary>URLs that the game asked to open, in order (there is no browser here).</summary>
        public static readonly List<string> openedUrls = new List<string>();

        public static string dataFolder = Environment.GetEnvironmentVariable("EVROFEN_DATA") ?? Path.Combine(Path.GetTempPath(), "Evrofen");

        public static string persistentDataPath
        {
            get { return Folder("Persistent"); }
        }

        public static string temporaryCachePath
        {
            get { return Folder("Cache"); }
        }

        public static string dataPath
        {
            get { return Folder("Data"); }
        }

        /// <summary>
        /// Each path is a folder under dataFolder, created when it is read. Unity's paths are fixed
        /// by the platform and the product.
        /// </summary>
        private static string Folder(string name)
        {
            var path = Path.Combine(dataFolder, name);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// These properties can be set by the host and start from fixed values. In Unity they are
        /// read-only and report the real device, build and settings.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.evrofen.game";
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static bool isQuitting { get; private set; }

        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("[Application] OpenURL " + url);
        }

        /// <summary>
        /// This stub only sets isQuitting and logs. Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            isQuitting = true;
            Debug.Log("[Application] Quit");
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (writeLogToConsole)
            {
                (type == LogType.Log ? Console.Out : Console.Error).WriteLine(type == LogType.Log ? condition : type + ": " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
            }
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
