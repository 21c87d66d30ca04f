// Stand-in for the PlayHaven plugin (PlayHavenInterface, PlayHavenBinding, PlayHaven.PurchaseResolution): no content here; requests answer with an error.
using System;
using UnityEngine;

namespace PlayHaven
{
    public enum PurchaseResolution { Purchased, Cancelled, PurchaseCancelled, PurchaseFailed, CompletedOtherwise }
}

public static class PlayHavenInterface
{
    public static string Version { get { return "stand-in"; } }

    public static event Action<string> OnDismiss;
    public static event Action<string, string> OnError;
    public static event Action<string> OnPurchaseInitiated;

    // No content here: the request fails at once through OnError.
    public static void StartPublisherContentRequest(string placement, bool showsOverlay, bool showsOverlayImmediately)
    {
        Debug.Log("PlayHavenInterface.StartPublisherContentRequest(" + placement + "): no content");
        if (OnError != null)
            OnError(placement, "no content: no network here");
    }

    public static void CancelCurrentContentRequest() { Debug.Log("PlayHavenInterface.CancelCurrentContentRequest"); }

    public static void SendIapTrackingRequest(string productId, PlayHaven.PurchaseResolution resolution)
    {
        Debug.Log("PlayHavenInterface.SendIapTrackingRequest(" + productId + ", " + resolution + ")");
    }

    public static void SendVgpResolutionRequest(PlayHaven.PurchaseResolution resolution)
    {
        Debug.Log("PlayHavenInterface.SendVgpResolutionRequest(" + resolution + ")");
    }

    public static void Destroy() { Debug.Log("PlayHavenInterface.Destroy"); }
}

public static class PlayHavenBinding
{
    // No PlayHaven session here, so no token.
    public static string token { get { return string.Empty; } }
}
