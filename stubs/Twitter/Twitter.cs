// Stand-in for the Twitter plugin (TwitterBinding, TwitterManager): not available, no network; posts fail through the game's events.
using System;
using UnityEngine;

public static class TwitterManager
{
    public static event Action<string> userSignIn;
    public static event Action<string> statusPosted;
    public static event Action<string> photoPosted;
    public static event Action<string> tweetCancelled;
    public static event Action<string> tweetUnauthorize;
    public static event Action<string> twitterUnavailable;

    internal static void RaiseTweetCancelled(string output) { if (tweetCancelled != null) tweetCancelled(output); }
    internal static void RaiseTwitterUnavailable(string output) { if (twitterUnavailable != null) twitterUnavailable(output); }
}

public static class TwitterBinding
{
    public static bool isAvailable() { return false; }
    public static void init() { Debug.Log("TwitterBinding.init"); }
    public static void setWebAddressForApp(string url) { Debug.Log("TwitterBinding.setWebAddressForApp(" + url + ")"); }

    public static void postStatus(string status)
    {
        Debug.Log("TwitterBinding.postStatus: no network here, not posted");
        TwitterManager.RaiseTwitterUnavailable("no network");
    }

    public static void postPhoto(string path, string caption)
    {
        Debug.Log("TwitterBinding.postPhoto(" + path + "): no network here, not posted");
        TwitterManager.RaiseTweetCancelled("no network");
    }
}
