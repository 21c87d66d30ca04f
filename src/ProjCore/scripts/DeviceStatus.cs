// The device statuses Main.getDeviceStatus() tells (the wallet's status; 13 while the first session is unfinished).
// 0: the wallet service is there (Main.IsGWalletAvailable) on a Google store device; the player's hard currency
// is then kept by the wallet, not on the device.
public static class DeviceStatus
{
    public const int UNSECURE_DEVICE = 0;
    public const int GOOGLE_STORE = 0;
}
