// Stand-in for the analytics plugin (AStats: Flurry, MobileAppTracking) and the Skillz stats service (SkillzStats): nothing is sent; calls are logged.
using System.Collections.Generic;
using UnityEngine;

public static class AStats
{
    public static void Init() { Debug.Log("AStats.Init"); }

    public static class Flurry
    {
        public static void StartSession() { Debug.Log("AStats.Flurry.StartSession"); }
        public static void EndSession() { Debug.Log("AStats.Flurry.EndSession"); }
        public static void SetExtras(string key, string value) { Debug.Log("AStats.Flurry.SetExtras(" + key + ", " + value + ")"); }
        public static void LogEvent(string eventName, string info) { Debug.Log("AStats.Flurry.LogEvent(" + eventName + ", " + info + ")"); }

        public static void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> p in parameters)
                pairs.Add(p.Key + "=" + p.Value);
            Debug.Log("AStats.Flurry.LogEvent(" + eventName + ", " + string.Join(", ", pairs) + ")");
        }
    }

    public static class MobileAppTracking
    {
        public static void Init() { Debug.Log("AStats.MobileAppTracking.Init"); }
        public static void TrackAction(string action) { Debug.Log("AStats.MobileAppTracking.TrackAction(" + action + ")"); }
    }
}

public static class SkillzStats
{
    public static void SubmitScore(int gameId, string secret, string deviceHash, int score, Dictionary<string, string> values)
    {
        Debug.Log("SkillzStats.SubmitScore(" + score + ", " + values.Count + " values): not sent, no network here");
    }
}
