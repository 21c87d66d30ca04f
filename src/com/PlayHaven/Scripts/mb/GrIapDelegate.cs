/*
 * Receives the store plugin's callbacks for transaction sync, product data and purchases, logs
 * each to the network console, and forwards results to the GrIap singleton. Valid product data
 * goes to setPurchaseData. Purchase states are mapped to GrIap.ePurchaseState; while the game mode
 * is still Invalid, only the product id is stored for later replay, and otherwise the result goes
 * to onTransactionFinished.
 */
using UnityEngine;

public class GrIapDelegate : ICInAppPurchaseDelegate
{
    public GrIapDelegate()
    {

    }

    /// <summary>
    /// Sync results are only logged; no transaction is forwarded to GrIap from here.
    /// </summary>
    public override void SyncTransactionsComplete(SyncTransactionsState state, ICInAppPurchaseTransaction[] transactions)
    {   
        
        switch(state)
        {
            case SyncTransactionsState.SYNC_TRANSACTIONS_STATE_SUCCEEDED:
            addMessage("SyncTransactions() succeeded, productIdentifiers:");
            if (transactions != null)
            {
                foreach(ICInAppPurchaseTransaction transaction in transactions)
                {
                    addMessage(transaction.GetProductIdentifier());
                }
            }
            else
            {
                addMessage("There is NOT any transaction yet");
            }
            break;

            case SyncTransactionsState.SYNC_TRANSACTIONS_STATE_FAILED:
            addMessage("SyncTransactions() failed");
            break;

            default:
            addMessage("SyncTransactions() returns weird code");
            break;
        }
    }

    public override void RequestProductDataComplete(RequestProductDataState state, ICInAppPurchaseProduct[] validProducts)
    {
        

        switch(state)
        {
            case RequestProductDataState.REQUEST_PRODUCT_DATA_STATE_SUCCEEDED:
            addMessage("RequestProductData() succeeded.\n");
            // Only a non-empty product list is passed on, so an empty success leaves prices unset.
            if (validProducts != null && validProducts.Length > 0)
            {
                GrSingleton<GrIap>.instance.setPurchaseData(validProducts);
            }
            else
            {
                addMessage("There is NOT any valid product (huh?)");
            }
            break;

            case RequestProductDataState.REQUEST_PRODUCT_DATA_STATE_TIMEOUT:
            addMessage("RequestProductData() - time is out");
            break;

            case RequestProductDataState.REQUEST_PRODUCT_DATA_STATE_FAILED:
            addMessage("RequestProductData() failed");
            break;

            default:
            addMessage("RequestProductData() returns weird code");
            break;
        }
    }
    
    public override void BuyProductComplete(BuyProductState state, ICInAppPurchaseTransaction transaction)
    {
        
        // Starts as Failed, so any state not matched below counts as a failure.
        GrIap.ePurchaseState resultState = GrIap.ePurchaseState.Failed;
        switch (state)
        {
            case BuyProductState.BUY_PRODUCT_STATE_SUCCEEDED:
            resultState = GrIap.ePurchaseState.Success;
            break;

            case BuyProductState.BUY_PRODUCT_STATE_CANCELLED:
            resultState = GrIap.ePurchaseState.Cancelled;
            break;

            case BuyProductState.BUY_PRODUCT_STATE_FAILED:
            resultState = GrIap.ePurchaseState.Failed;
            break;
        }
        if(transaction == null)
        {
            // With no transaction, onBuyProduct runs with a null id and clears mBuyingProductId
            // before onTransactionFinished below reads it, so that call then tracks a null product
            // identifier.
            GrSingleton<GrIap>.instance.onBuyProduct(null, resultState);
        }

        // Before a game mode is set, only the product id is stored; the state is logged but not
        // kept, and checkForPreviousTransactions later replays the id as a success.
        if (Globals.sGameMode == Globals.EGameMode.Invalid)
        {
            if (transaction != null && !string.IsNullOrEmpty(transaction.GetProductIdentifier()))
            {
                Debug.Log(string.Format(" Previous Transaction state {0}, Product identifier {1}", state.ToString(), transaction.GetProductIdentifier()));

                GrSingleton<GrIap>.instance.setPreviousTransactionData(transaction.GetProductIdentifier());
            }
        }
        else
        {
            // From a running game mode, onTransactionFinished shows the result popup, grants
            // successful purchases and sends PlayHaven tracking.
            GrSingleton<GrIap>.instance.onTransactionFinished(transaction, resultState);
        }
    }

    private void addMessage(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        console.addMessage(GrConsole.eType.Network, "IAP: " + message);
    }
}
