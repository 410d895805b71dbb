// Stand-in for the engine's device access: Input (keys the host presses), Screen, immediate-mode GUI (no drawing),
// SystemInfo, the Android Java bridge (the default Locale only), network reachability and WWW (no network).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressedNext = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedNow = new HashSet<KeyCode>();

        /// <summary>A key the host pressed is down, held and released within the next frame.</summary>
        internal static void BeginFrame()
        {
            pressedNow.Clear();
            pressedNow.UnionWith(pressedNext);
            pressedNext.Clear();
        }

        internal static void Reset()
        {
            pressedNow.Clear();
            pressedNext.Clear();
        }

        public static bool GetKeyDown(KeyCode key) { return pressedNow.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return pressedNow.Contains(key); }
    }

    /// <summary>A fixed phone-sized screen.</summary>
    public static class Screen
    {
        public static int width { get { return 960; } }
        public static int height { get { return 640; } }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn and no button is ever pressed.</summary>
    public static class GUI
    {
        public static Color color = Color.white;

        public static void Label(Rect position, string text)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class SystemInfo
    {
        /// <summary>A hash of the machine's and the user's names: stable per machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    /// <summary>A Java object seen through the bridge: here only a java.util.Locale, made from a .NET culture.</summary>
    public class AndroidJavaObject
    {
        internal CultureInfo culture;

        public T Call<T>(string methodName, params object[] args)
        {
            if (culture != null && methodName == "getLanguage")
            {
                string language = culture.TwoLetterISOLanguageName;
                return (T)(object)(language == "iv" ? "en" : language);     // the invariant culture reads as Java's default, English
            }
            throw new NotSupportedException("No Java method " + methodName + " in the stand-in.");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaClass(string className)
        {
            this.className = className;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (className == "java.util.Locale" && methodName == "getDefault")
            {
                AndroidJavaObject locale = new AndroidJavaObject();
                locale.culture = CultureInfo.CurrentCulture;
                return (T)(object)locale;
            }
            throw new NotSupportedException("No Java method " + className + "." + methodName + " in the stand-in.");
        }
    }

    public enum iPhoneNetworkReachability
    {
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaWiFiNetwork = 2
    }

    public static class iPhoneSettings
    {
        /// <summary>The device is on a local network.</summary>
        public static iPhoneNetworkReachability internetReachability
        {
            get { return iPhoneNetworkReachability.ReachableViaWiFiNetwork; }
        }
    }

    /// <summary>A download: there is no network, so it fails at once and its texture is empty.</summary>
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
        }

        internal bool isDone
        {
            get { return true; }
        }

        public Texture2D texture
        {
            get { return new Texture2D(); }
        }

        /// <summary>Why the download failed: there is no network.</summary>
        public string error
        {
            get { return "No network"; }
        }

        public void Dispose()
        {
        }
    }
}
