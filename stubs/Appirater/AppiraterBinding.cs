// Stand-in for the Appirater plugin (AppiraterBinding): no app store here and no one to answer the rating prompt; calls are logged.
using UnityEngine;

public static class AppiraterBinding
{
    public static void AppiraterUserDidSignificantEvent() { Debug.Log("AppiraterBinding.AppiraterUserDidSignificantEvent"); }
    public static void AppiraterRateApp() { Debug.Log("AppiraterBinding.AppiraterRateApp: no app store here"); }

    public static void PresentRateMeAlert(string title, string body, string cancelButton, string acceptButton, string url)
    {
        Debug.Log("AppiraterBinding.PresentRateMeAlert(" + title + "): no one to answer here");
    }
}
