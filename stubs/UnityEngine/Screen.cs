// Stand-in for the Unity engine (UnityEngine): Screen (a fixed landscape size, 960 x 640), SleepTimeout, SystemInfo (this machine's facts) and ScreenOrientation.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum ScreenOrientation { LandscapeLeft }

    public struct Resolution
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        const int sWidth = 960, sHeight = 640;
        public static int width { get { return sWidth; } }
        public static int height { get { return sHeight; } }
        public static Resolution currentResolution { get { return new Resolution { width = sWidth, height = sHeight }; } }
        public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } }
        /// <summary>
        /// The value set is ignored in this stub, unlike Unity, where it controls when the device
        /// screen dims.
        /// </summary>
        public static int sleepTimeout { set { } }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceUniqueIdentifier
        {
            get { return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); }
        }
        // Nothing is drawn here: no graphics device.
        public static string graphicsDeviceName { get { return "None"; } }
    }
}
