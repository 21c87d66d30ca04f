// Stand-in for the GWallet plugin (GWallet, GWalletHelper and the GW* recommendation types): no wallet service here, no subscriber, no balance.
using System;
using UnityEngine;

public enum eGWalletCompletionStatus { SUCCESS, FAILED }

public struct GWSubscriptionPlan_Unity
{
    public string m_planName;
}

public struct GWSubscriptionRecommendation_Unity
{
    public string m_planName;
    public string m_storeSkuCode;
}

public struct GWIAPRecommendation_Unity
{
    public string m_itemName;
    public int m_currencyValue;
    public string m_displayUrl;
    public string m_storeSkuCode;
}

// One entry of GWalletHelper.combined_recommendations: a subscription or an in-app purchase.
public struct GWCombinedRecommendation
{
    public bool isSubscription;
    public GWIAPRecommendation_Unity iap;
    public GWSubscriptionRecommendation_Unity sub;
}

public static class GWallet
{
    // Any status but 0 tells the game the wallet is not available (Main.IsGWalletAvailable).
    const int NoWalletService = -1;

    public static int GetDeviceStatus() { return NoWalletService; }

    public static eGWalletCompletionStatus AddCurrency(uint amount, string description, string activityType, ref int currentBalance)
    {
        Debug.Log("GWallet.AddCurrency(" + amount + ", " + description + "): no wallet service here");
        return eGWalletCompletionStatus.FAILED;
    }

    public static eGWalletCompletionStatus SubtractCurrency(uint amount, string description, string activityType, ref int currentBalance)
    {
        Debug.Log("GWallet.SubtractCurrency(" + amount + ", " + description + "): no wallet service here");
        return eGWalletCompletionStatus.FAILED;
    }

    public static void AddSoftCurrency(int amount, string item, string activityType)
    {
        Debug.Log("GWallet.AddSoftCurrency(" + amount + ", " + item + ", " + activityType + "): not recorded, no wallet service here");
    }

    public static void Subscribe(string receipt, string userId)
    {
        Debug.Log("GWallet.Subscribe: no wallet service here");
    }

    public static bool IsSubscriber() { return false; }
    public static string GetAccountEmail() { return string.Empty; }
    public static long GetAccountId() { return 0; }

    public static int GetNumSubscriptionPlans() { return 0; }
    public static void GetSubscriptionPlanAtIndex(int index, ref GWSubscriptionPlan_Unity plan)
    {
        throw new ArgumentOutOfRangeException("index", "GWallet: no subscription plans");
    }

    public static int GetNumSubscriptionRecommendations() { return 0; }
    public static void GetSubscriptionRecommendationAtIndex(int index, ref GWSubscriptionRecommendation_Unity recommendation)
    {
        throw new ArgumentOutOfRangeException("index", "GWallet: no subscription recommendations");
    }

    public static void Pause() { }
    public static void Resume() { }
    public static void Update(int deltaMilliseconds) { }
}

public static class GWalletHelper
{
    public static GWCombinedRecommendation[] combined_recommendations = new GWCombinedRecommendation[0];
    public static GWSubscriptionRecommendation_Unity[] subscription_recommendations = new GWSubscriptionRecommendation_Unity[0];

    public static void Init(GameObject listener) { Log("Init: no wallet service here"); }
    public static bool IsBillingRecommendationAvailable() { return false; }
    public static bool IsIAPRecommendationAvailable() { return false; }
    public static bool IsSubscriptionRecommendationAvailable() { return false; }

    public static void AddSoftCurrency(int amount, string activityType, string description)
    {
        Log("AddSoftCurrency(" + amount + ", " + activityType + ", " + description + "): not recorded");
    }

    public static void SubtractSoftCurrency(int amount, string activityType, string description)
    {
        Log("SubtractSoftCurrency(" + amount + ", " + activityType + ", " + description + "): not recorded");
    }

    public static void HideAd() { Log("HideAd"); }
    public static void Log(string message) { Debug.Log("GWalletHelper: " + message); }
}
