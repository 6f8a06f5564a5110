// Part of the engine stand-in: Application, Screen, Display, QualitySettings and SystemInfo (read from the OS).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static class Application
    {
        private static readonly string[] s_LanguageCodes =
        {
            "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr", "de", "el", "he",
            "hu", "is", "id", "it", "ja", "ko", "lv", "lt", "no", "pl", "pt", "ro", "ru", "sh", "sk", "sl", "es", "sv",
            "th", "tr", "uk", "vi"
        };

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Like the engine's, raised for messages logged on the main thread only.
        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

        internal static void ForgetLogListeners() { logMessageReceived = null; }

        /// <summary>
        /// Unlike Unity, which builds this from the company and product names, the stub takes the
        /// host's path, then APP_DATA_PATH, then a temp folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = EngineHost.PersistentDataPath;
                if (string.IsNullOrEmpty(path))
                    path = Environment.GetEnvironmentVariable("APP_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetTempPath(), "app-persistent-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// Fixed here; Unity returns the version set in the player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (code == "nb" || code == "nn")
                    code = "no";
                if (code == "hr" || code == "sr" || code == "bs")
                    code = "sh";
                int index = Array.IndexOf(s_LanguageCodes, code);
                return index < 0 ? SystemLanguage.Unknown : (SystemLanguage)index;
            }
        }

        /// <summary>
        /// Only sets a flag for the host; Unity closes the player.
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; }
        /// <summary>
        /// Only records the URL; Unity asks the system to open it.
        /// </summary>
        public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static bool fullScreen { get; set; }

        /// <summary>
        /// Takes effect at once here; Unity applies it when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        internal static void ResetScreen() { SetResolution(1280, 720, false); }
    }

    public class Display
    {
        public static Display main { get; } = new Display();

        /// <summary>
        /// Fixed at 1280 by 720; Unity reports the monitor's native resolution.
        /// </summary>
        public int systemWidth { get { return 1280; } }
        public int systemHeight { get { return 720; } }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.Exists(path) ? File.ReadLines(path).FirstOrDefault()?.Trim() : null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        public static string deviceModel { get { return ReadFirstLine("/sys/devices/virtual/dmi/id/product_name") ?? RuntimeInformation.OSArchitecture.ToString(); } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        /// <summary>
        /// Always 0 here; Unity reports graphics memory in megabytes.
        /// </summary>
        public static int graphicsMemorySize { get { return 0; } }

        public static string processorType
        {
            get
            {
                try
                {
                    if (File.Exists("/proc/cpuinfo"))
                        foreach (string line in File.ReadLines("/proc/cpuinfo"))
                            if (line.StartsWith("model name"))
                                return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                catch (IOException)
                {
                }
                return RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        public static string deviceUniqueIdentifier
        {
            get
            {
                string source = ReadFirstLine("/etc/machine-id") ?? Environment.MachineName;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(source));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }
}
