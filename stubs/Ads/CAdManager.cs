// Stand-in for the banner ad manager plugin (CAdManager, CAdManagerConfig): no ads here; calls are logged.
using System.Collections.Generic;
using UnityEngine;

public static class CAdManagerConfig
{
    public static uint AdRotationTime;
    public static Dictionary<string, string> AdTargetingParams = new Dictionary<string, string>();
}

public static class CAdManager
{
    public enum AdType { AD_BANNER }
    public enum AdPosition { POS_BOTTOM }

    public static void Init() { Debug.Log("CAdManager.Init"); }
    public static string GetSDKVersion() { return "stand-in"; }
    public static void Update() { }
    public static void ShowAd(AdType type, AdPosition position) { Debug.Log("CAdManager.ShowAd(" + type + ", " + position + "): nothing to show"); }
    public static void HideAd() { Debug.Log("CAdManager.HideAd"); }
    public static void Destroy() { Debug.Log("CAdManager.Destroy"); }
}
