// Stand-in for the push notification plugin (PushNotification, PushNotificationData): no push service here, no device token, no notification arrives.
using UnityEngine;

public class PushNotification
{
    static readonly PushNotification sInstance = new PushNotification();
    public static PushNotification instance { get { return sInstance; } }

    // Not registered with a push service here.
    public string DeviceToken { get { return null; } }

    public void setActive(bool active) { Debug.Log("PushNotification.setActive(" + active + "): no push service here"); }
    public int count() { return 0; }
    public PushNotificationData popNotification() { return null; }

    public class PushNotificationData
    {
        public string mNotificationType;
        public string mNotificationMsg;
        public bool mNotificationProcessed;
        public string mXP;
        public string mSoftCurrency;
        public string mHardCurrency;
        public string mEnergy;
        public string mRareHuntMissionName;
    }
}
