// Stand-in for the Android Java tools plugin (AJavaTools): this machine's facts where it has them, plain defaults where not; the signature is never verified here.
using System;
using System.Reflection;
using UnityEngine;

public static class AJavaTools
{
    const string RunCountKey = "AJavaTools.RunCount";

    // Counts this launch (kept in PlayerPrefs, overall and for this build of the app).
    public static void Init(GameObject listener)
    {
        PlayerPrefs.SetInt(RunCountKey, Util.GetRunCount() + 1);
        PlayerPrefs.SetInt(VersionRunCountKey, Util.GetRunCountThisVersion() + 1);
        PlayerPrefs.Save();
        Debug.Log("AJavaTools.Init: run " + Util.GetRunCount() + ", " + Util.GetRunCountThisVersion() + " of this version");
    }

    static string VersionRunCountKey
    {
        get { return RunCountKey + "." + (Assembly.GetEntryAssembly() ?? typeof(AJavaTools).Assembly).GetName().Version; }
    }

    public static class Util
    {
        public static int GetRunCount() { return PlayerPrefs.GetInt(RunCountKey, 0); }
        public static int GetRunCountThisVersion() { return PlayerPrefs.GetInt(VersionRunCountKey, 0); }
        public static bool IsFirstLaunch() { return GetRunCount() <= 1; }
        public static bool IsFirstLaunchThisVersion() { return GetRunCountThisVersion() <= 1; }
        public static void LogEventOBB() { Debug.Log("AJavaTools.Util.LogEventOBB: no expansion file here"); }

        // No signed package here: the signature is not verified (the answer is false).
        public static bool VerifySignature()
        {
            Debug.LogWarning("AJavaTools.Util.VerifySignature: no signed package here, not verified");
            return false;
        }
    }

    public static class DeviceInfo
    {
        // Rooted: this process runs with superuser rights.
        public static bool IsDeviceRooted() { return Environment.IsPrivilegedProcess; }
        public static string GetAndroidID() { return SystemInfo.deviceUniqueIdentifier; }
    }

    public static class UI
    {
        // No one here to answer the prompt: no answer is sent to the listener.
        public static void ShowNotificationPrompt(string listenerObjectName, string callbackMethod)
        {
            Debug.Log("AJavaTools.UI.ShowNotificationPrompt: no one to answer here");
        }
    }

    public static class Backup
    {
        public static void DataChanged() { Debug.Log("AJavaTools.Backup.DataChanged: no backup service here"); }
    }

    // No build properties file here: every property answers its default.
    public static class Properties
    {
        public static string GetBuildType() { return string.Empty; }
        public static string GetBuildTag() { return string.Empty; }
        public static string GetTapjoyPPASubscription() { return null; }
        public static string GetProperty(string key) { return null; }
        public static string GetProperty(string key, string defaultValue) { return defaultValue; }
        public static int GetPropertyInt(string key) { return 0; }
    }
}
