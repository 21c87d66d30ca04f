// Stand-in for the Tapjoy plugin (TapjoyInterface): no offers here, the offer wall never opens; points come only from the debug call.
using UnityEngine;

public static class TapjoyInterface
{
    static uint sPoints;

    public static bool InterfaceIsOpen() { return false; }
    public static void OpenTapjoyInterface() { Debug.Log("TapjoyInterface.OpenTapjoyInterface: no offers here"); }
    public static void showAd(int position) { Debug.Log("TapjoyInterface.showAd: nothing to show"); }
    public static void hideAd() { Debug.Log("TapjoyInterface.hideAd"); }
    public static void showFeaturedAppFullScreenAd() { Debug.Log("TapjoyInterface.showFeaturedAppFullScreenAd: nothing to show"); }
    public static void Update() { }
    public static void Destroy() { Debug.Log("TapjoyInterface.Destroy"); }

    public static string GetTapjoyID() { return string.Empty; }
    public static uint GetRemainingTapjoyPoints() { return sPoints; }

    public static void ConsumeTapjoyPoints(uint points) { sPoints = points > sPoints ? 0 : sPoints - points; }
    public static void DebugGivePoints(uint points) { sPoints += points; }

    // One point per unit of game currency, as the game's own Tapjoy award (Main.onTapjoyPointsReceived) counts them.
    public static uint GetExchangeRate() { return 1; }
    public static uint ConvertPointsToGameCurrency(uint points) { return points * GetExchangeRate(); }
}
