// Stand-in for the Facebook plugins (Zenmetor/Glu ASocial Facebook, FacebookBinding, FacebookManager): never signed in, no network; logins and posts fail through the game's events.
using System;
using UnityEngine;

public class FacebookEventArgs : EventArgs
{
    public enum FaceBookLoginStatus { COMPLETE, CANCELLED, FAILED }

    readonly FaceBookLoginStatus mStatus;
    internal FacebookEventArgs(FaceBookLoginStatus status) { mStatus = status; }
    public FaceBookLoginStatus GetStatus() { return mStatus; }
}

// The Android binding's answers, as static events.
public static class FacebookManager
{
    public static event Action<string> playerSignIn;
    public static event Action<string> logInFailed;
    public static event Action<string> photoPosted;
    public static event Action<string> statusPosted;
    public static event Action<string> crossDailyPostingLimit;
    public static event Action<string> invalidSession;

    internal static void RaiseLogInFailed(string reason)
    {
        if (logInFailed != null)
            logInFailed(reason);
    }
}

public static class FacebookBinding
{
    public static void init() { Debug.Log("FacebookBinding.init"); }
}

namespace Zenmetor.Plugins.ASocial
{
    public class Facebook
    {
        public static event EventHandler<FacebookEventArgs> FacebookLoginHandler;

        public static void Init() { Debug.Log("Facebook.Init"); }
        public static bool IsLoggedIn() { return false; }

        // No network here: the login fails (FacebookLoginHandler and FacebookManager.logInFailed).
        public static void Login(string[] permissions)
        {
            Debug.Log("Facebook.Login: no network here, login failed");
            if (FacebookLoginHandler != null)
                FacebookLoginHandler(null, new FacebookEventArgs(FacebookEventArgs.FaceBookLoginStatus.FAILED));
            FacebookManager.RaiseLogInFailed("no network");
        }

        // Not signed in: no session to extend.
        public static void ExtendAccess() { Debug.Log("Facebook.ExtendAccess: not signed in"); }
        public static void Logout() { Debug.Log("Facebook.Logout: not signed in"); }

        // Not signed in: the post fails as a failed login.
        public static void PostPhoto(string path, string caption)
        {
            Debug.Log("Facebook.PostPhoto(" + path + "): not signed in, not posted");
            FacebookManager.RaiseLogInFailed("not signed in");
        }
    }
}

namespace Glu.Plugins.ASocial
{
    // The same plugin under its other vendor's namespace.
    public class Facebook : Zenmetor.Plugins.ASocial.Facebook
    {
    }
}

// Stand-in for the SynergyIntegration namespace: the game names it (using) and calls nothing in it.
namespace SynergyIntegration { internal static class NothingCalled { } }
