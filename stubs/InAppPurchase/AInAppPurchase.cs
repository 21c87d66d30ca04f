// Stand-in for the in-app purchase plugin (AInAppPurchase and the ICInAppPurchase types): no store here, every purchase answers unpaid.
using System.Collections.Generic;
using UnityEngine;

// Answers go as messages to the object named in Init, as the game's Main expects
// (onBillingSupported, onSubscriptionSupported, onPurchaseStateChange "request|state|product|type|receipt").
public static class AInAppPurchase
{
    // Set by the game from the onBillingSupported / onSubscriptionSupported / onGetUserIdResponse answers.
    public static bool BillingSupported { get; set; }
    public static bool SubscriptionSupported { set { } }
    public static string UserID { get; set; }

    // For tests only (nothing in the game or the host sets it): the next purchase request answers PURCHASED. StandIn.Reset clears it.
    public static bool TestOnlyNextPurchaseSucceeds;

    static string sListener;
    static int sNextRequest;
    // Answers not yet confirmed by the game: sent again on RequestPendingPurchases.
    static readonly Dictionary<string, string> sUnconfirmed = new Dictionary<string, string>();

    public static void Init(string listenerObjectName)
    {
        sListener = listenerObjectName;
        Debug.Log("AInAppPurchase.Init(" + listenerObjectName + ")");
        // The stand-in store takes requests (and fails them); it sells no subscriptions.
        Send("onBillingSupported", "true");
        Send("onSubscriptionSupported", "false");
    }

    public static void RequestPurchase(string productId) { RequestPurchase(productId, string.Empty); }

    public static void RequestPurchase(string productId, string payload)
    {
        string request = "standin-" + (++sNextRequest);
        string state = TestOnlyNextPurchaseSucceeds ? "PURCHASED" : "FAILED";
        TestOnlyNextPurchaseSucceeds = false;
        Debug.Log("AInAppPurchase.RequestPurchase(" + productId + "): " + (state == "FAILED" ? "no store here, failed" : "purchased (test only)"));
        string response = request + "|" + state + "|" + productId + "|inapp|";
        sUnconfirmed[request] = response;
        Send("onPurchaseStateChange", response);
    }

    public static void ConfirmPurchase(string requestId)
    {
        sUnconfirmed.Remove(requestId);
        Debug.Log("AInAppPurchase.ConfirmPurchase(" + requestId + ")");
    }

    public static void RequestPendingPurchases()
    {
        Debug.Log("AInAppPurchase.RequestPendingPurchases: " + sUnconfirmed.Count + " unconfirmed");
        foreach (string response in new List<string>(sUnconfirmed.Values))
            Send("onPurchaseStateChange", response);
    }

    public static void Destroy()
    {
        Debug.Log("AInAppPurchase.Destroy");
        sListener = null;
    }

    static void Send(string method, string value)
    {
        GameObject listener = sListener == null ? null : GameObject.Find(sListener);
        if (listener != null)
            listener.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }
}

public enum SyncTransactionsState { SYNC_TRANSACTIONS_STATE_SUCCEEDED, SYNC_TRANSACTIONS_STATE_FAILED }
public enum RequestProductDataState { REQUEST_PRODUCT_DATA_STATE_SUCCEEDED, REQUEST_PRODUCT_DATA_STATE_FAILED, REQUEST_PRODUCT_DATA_STATE_TIMEOUT }
public enum BuyProductState { BUY_PRODUCT_STATE_SUCCEEDED, BUY_PRODUCT_STATE_FAILED, BUY_PRODUCT_STATE_CANCELLED }

public interface ICInAppPurchaseProduct
{
    string GetProductIdentifier();
    string GetTitle();
    string GetDescription();
    string GetCurrencySymbol();
    string GetPriceAsString();
    float GetPrice();
}

public interface ICInAppPurchaseTransaction
{
    string GetProductIdentifier();
}

// The game's delegate (GrIapDelegate) overrides these; no store here calls them.
public abstract class ICInAppPurchaseDelegate
{
    public abstract void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions);
    public abstract void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts);
    public abstract void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction);
}

// The purchase listener component the game adds to its "IAPListener" object; its answers go through AInAppPurchase's messages.
public class IAPListenerScript : MonoBehaviour
{
}
