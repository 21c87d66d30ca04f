// Stand-in for the local notification plugin (ANotificationManager): no notification tray here; schedules are logged, none is shown.
using UnityEngine;

public static class ANotificationManager
{
    static bool sEnabled = true;

    public static void Init(string config) { Debug.Log("ANotificationManager.Init"); }
    public static void SetEnabled(bool enabled) { sEnabled = enabled; Debug.Log("ANotificationManager.SetEnabled(" + enabled + ")"); }
    public static void ClearActiveNotifications() { Debug.Log("ANotificationManager.ClearActiveNotifications"); }
    public static void ClearScheduledNotifications() { Debug.Log("ANotificationManager.ClearScheduledNotifications"); }

    public static void ScheduleNotificationSecFromNow(int seconds, string body, string sound)
    {
        Debug.Log(sEnabled ? "ANotificationManager: in " + seconds + "s, '" + body + "' (no notification tray here)"
                           : "ANotificationManager: notifications disabled, not scheduled: '" + body + "'");
    }
}
