/*
 * Platform queries and a few device services: static checks for iOS, the editor and iPad models, a
 * rate-this-app prompt with localized texts, and local notification scheduling. The instance holds
 * a performance tier that setDebugIphoneGeneration can force; the tier checks and the generation
 * property all read that same field.
 */
using UnityEngine;

public class GrPlatform : GrSingleton<GrPlatform>
{
    public enum eGeneration
    {
        Low,
        Mid,
        High,
    }
    /// <summary>
    /// Both fields start at Low, the enum's zero value, until they are set.
    /// </summary>
    private eGeneration mGeneration;
    private eGeneration mDefaultGeneration;

    public GrPlatform()
    {
    }

    public static bool isIos()
    {
        return Application.platform == (RuntimePlatform.IPhonePlayer);
    }
    
    public static bool isEditor()
    {
        // Only the macOS and Windows editors count; any other editor platform returns false.
        return (Application.platform == RuntimePlatform.OSXEditor) || (Application.platform == RuntimePlatform.WindowsEditor);
    }
    
    public static bool isIpadFamily()
    {
        if( isIos() == false ) {
            return false;
        }
        string model = SystemInfo.deviceModel;
        return (model.Substring( 0, 4 ) == "iPad");
    }
    
    public static void rateThisApp()
    {
        string url = "http://www.studio.example";
        // The title, the body and the two button labels come from localization keys, and the store
        // address is passed last.
        AppiraterBinding.PresentRateMeAlert(GrUtils.getLocalizedString("core:rateapp_title"),
                                            GrUtils.getLocalizedString("core:rateapp_body"),
                                            GrUtils.getLocalizedString("core:rateapp_button_cancel"),
                                            GrUtils.getLocalizedString("core:rateapp_button_accept"),
                                            url);
    }

    public void setDebugIphoneGeneration(int val)
    {
        // 0, 1 and 2 select Low, Mid and High; any other value restores mDefaultGeneration.
        switch (val) {
            case 0:
                mGeneration = eGeneration.Low;
                break;
            case 1:
                mGeneration = eGeneration.Mid;
                break;
            case 2:
                mGeneration = eGeneration.High;
                break;
            default:
                mGeneration = mDefaultGeneration;
                break;
        }
    }
    
    public bool isLowGeneration()
    {
		return mGeneration == eGeneration.Low;
    }
    
    public bool isMidGeneration()
    {
		return mGeneration == eGeneration.Mid;
    }
    
    public bool isHighGeneration()
    {
		return mGeneration == eGeneration.High;
    }
    
    public static void clearAllNotifications()
    {
        ANotificationManager.ClearActiveNotifications();
        ANotificationManager.ClearScheduledNotifications();
    }

    public static void scheduleNotification(string title, string body, int seconds)
    {
        GrDebug.log(string.Format("Notification Scheduled: {0}:{1} seconds:{2}.", title, body, seconds));
        // Only the body and the delay in seconds are scheduled; the title appears in the log line
        // alone.
        ANotificationManager.ScheduleNotificationSecFromNow(seconds, body, string.Empty);
    }
    
    public eGeneration generation
    {
        get { return mGeneration; }
    }
}
