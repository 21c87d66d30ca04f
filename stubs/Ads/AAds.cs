// Stand-in for the ads and offers plugin (AAds: Tapjoy, PlayHaven, ChartBoost, Amazon, Custom): nothing to show here, zero points; calls are logged.
using System;
using UnityEngine;

public static class AAds
{
    public static void Init(string config) { Debug.Log("AAds.Init"); }

    // Answers go as messages to the named object, as the game's Main expects.
    static void Send(string listener, string method, string value)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null)
            target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    public static class Tapjoy
    {
        static string sListener;

        public static void Init(string listenerObjectName, string bannerSize)
        {
            sListener = listenerObjectName;
            Debug.Log("AAds.Tapjoy.Init(" + bannerSize + ")");
        }

        // No offers here: the points balance answers 0 (onTapjoyPointsReceived).
        public static void GetPoints() { Send(sListener, "onTapjoyPointsReceived", "0"); }
        public static void ClearPoints() { Debug.Log("AAds.Tapjoy.ClearPoints"); }

        // The offer wall has nothing to show: it closes at once (onTapjoyOfferWallClosed).
        public static void Launch(bool featured)
        {
            Debug.Log("AAds.Tapjoy.Launch(" + featured + "): no offers here");
            Send(sListener, "onTapjoyOfferWallClosed", string.Empty);
        }

        public static void ShowFullScreenAd() { Debug.Log("AAds.Tapjoy.ShowFullScreenAd: nothing to show"); }
        public static void ActionComplete(string action) { Debug.Log("AAds.Tapjoy.ActionComplete(" + action + ")"); }
    }

    public static class PlayHaven
    {
        public static void Init(string listenerObjectName) { Debug.Log("AAds.PlayHaven.Init"); }
        public static void Show(string placement) { Debug.Log("AAds.PlayHaven.Show(" + placement + "): no content"); }
        public static void ReportResolution(string item, int resolution, string action)
        {
            Debug.Log("AAds.PlayHaven.ReportResolution(" + item + ", " + resolution + ", " + action + ")");
        }
    }

    public static class ChartBoost
    {
        public static void Init() { Debug.Log("AAds.ChartBoost.Init"); }
    }

    public static class Amazon
    {
        public static void Init(string bannerSize) { Debug.Log("AAds.Amazon.Init(" + bannerSize + ")"); }
    }

    public static class Custom
    {
        public static void Init(string id, string listenerObjectName, string image, string landscapeImage)
        {
            Debug.Log("AAds.Custom.Init(" + id + ", " + image + ")");
        }

        public static void Show(string id, int width, int height, int gravity)
        {
            Debug.Log("AAds.Custom.Show(" + id + ", " + width + "x" + height + "): nothing to show");
        }

        public static void Hide(string id) { Debug.Log("AAds.Custom.Hide(" + id + ")"); }
    }
}

// Android's view gravity flags, as the ad placement takes them.
[Flags]
public enum Gravity
{
    LEFT = 3,
    CENTER_HORIZONTAL = 1,
    TOP = 48,
    CENTER_VERTICAL = 16,
}
