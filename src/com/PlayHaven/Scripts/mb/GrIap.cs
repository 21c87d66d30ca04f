/*
 * Drives in-app purchases through the AInAppPurchase plugin and turns their results into currency
 * grants, analytics events and confirmation popups. onDataLoaded fills an id-keyed catalogue of
 * IapItem from XML, and setPurchaseData later adds store titles and prices and refreshes the
 * current view. buyProduct stores the product id and callback, starts a 60-second timeout polled
 * by update, and requests the purchase. Results come back from GrIapDelegate through
 * onTransactionFinished or onBuyProduct, which logs analytics and calls the stored callback;
 * onBuyIapResult credits the player. mBuyingProductId marks a purchase in progress and is cleared
 * at the end of each onBuyProduct.
 */
using UnityEngine;
using System.Collections.Generic;
using AOT;
using System.Xml;

public class GrIap : GrSingleton<GrIap>
{
    public delegate void BuyCallback(string iapId, ePurchaseState state);
    /// <summary>
    /// Called by onBuyProduct for every result state; onTransactionFinished replaces it with
    /// onBuyIapResult on a successful transaction.
    /// </summary>
    public BuyCallback              mBuyCallback;
    /// <summary>
    /// Non-empty while a purchase is pending; onBuyProduct asserts it is set, and
    /// onTransactionSuccess does nothing when it is empty.
    /// </summary>
    public string                   mBuyingProductId;
    public enum                     ePurchaseState {Success, Failed,Cancelled}
    public PopupConfirmation        mPopup;
    public PopupConfirmation        mConnectingPopup;
    /// <summary>
    /// Set by showConnectingPopup; iapTimeout acts only while it is true.
    /// </summary>
    public bool                     mConnecting;

    private GameObject              mZenmetorListener;
    private Dictionary<string,IapItem> mIapItems;
    /// <summary>
    /// Product id reported by the store while the game mode was still Invalid;
    /// checkForPreviousTransactions replays it as a success.
    /// </summary>
    private string                  mPreviousTransactionId;
    /// <summary>
    /// Real-time start of the current purchase attempt; a negative value means no timeout is
    /// running.
    /// </summary>
    public float 					mStartTime = -1f;
    /// <summary>
    /// Set when the last transaction was cancelled so cancelPopup can notify PlayHaven after the
    /// popup is closed.
    /// </summary>
    private bool 					mCancelledTranscaction;

    public GrIap()
    {
        mBuyingProductId = null;
        mIapItems        = new Dictionary<string,IapItem>();
        mConnecting      = false;
    }
    //------------------------------------------------------------------------
    ~GrIap()
    {

    }
    //------------------------------------------------------------------------

    public void init()
    {
        addMessage (" GrIap : Initiating");
        AInAppPurchase.Init(Main.instance.gameObject.name);
        AInAppPurchase.RequestPendingPurchases();
    }

    //------------------------------------------------------------------------
    public void onBuyIapResult(string iapId, ePurchaseState state)
    {
        // Only successful purchases grant anything; Failed and Cancelled results are ignored here.
        if (state != ePurchaseState.Success)
            return;

        BankItem potentialIAP = Main.instance.purchaseManager.bankItemManager.getItemByIap(iapId);

        GrDebug.assert(potentialIAP!=null);
        PlayerProfile profile = Main.instance.playerProfile;
        
        // Hard currency is granted only when positive, tagged with the product id and a credit
        // reason.
        if(potentialIAP.hardCurrency>0)
        {
            profile.addHardCurrency(potentialIAP.hardCurrency, iapId, "CREDIT_GC_PURCHASE");
        }

        if(potentialIAP.softCurrency>0)
        {
            // Soft currency goes to GWallet only when positive, cast to int, but addSoftCurrency
            // on the profile below runs every time, even with zero.
            GWallet.AddSoftCurrency ((int)potentialIAP.softCurrency, iapId, "CREDIT_SC");
        }

        profile.addSoftCurrency(potentialIAP.softCurrency);
        profile.energyManager.addEnergy(potentialIAP.energy);
        // Saving after energy is added keeps the hard currency, soft currency and energy grants
        // together in the stored profile.
        profile.save();
    }
    //------------------------------------------------------------------------
    public void OnApplicationEnterForeground()
    {
		// Coming back to the foreground closes any connecting popup left over from a purchase that
		// was in progress.
		if(mConnectingPopup != null)
		{
			PopupConfirmation.destroyAndNull(ref mConnectingPopup);
			mConnectingPopup = null;
		}
    }
    //------------------------------------------------------------------------
    public void onDataLoaded(object assetData, string filePath)
    {
        // Clearing first lets a reload replace the catalogue; within one file a repeated iap id
        // still makes addItem throw.
        mIapItems.Clear();
        
        TextAsset textAsset   = assetData as TextAsset;
        GrXmlReader xmlReader = new GrXmlReader(textAsset,filePath);
        XmlDocument xmlDoc    = xmlReader.getDoc();
        XmlNode    iapItems    = xmlDoc["xml"]["iap_products"];
        
        // A file without iap_products leaves the catalogue empty, and every find then returns
        // null.
        if (iapItems != null)
        {
            for (XmlNode child = iapItems.FirstChild; child != null; child = child.NextSibling)
            {
                if (child.Name == "item")
                    addItem(child);
            }
        }

        requestProductInfo();
    }
    //------------------------------------------------------------------------
    public void iapTimeout()
    {
        // A negative start time means no purchase is being timed.
        if(mStartTime < 0.0f)
            return;
        
        // realtimeSinceStartup ignores time scale, so the limit is 60 wall-clock seconds, e.g. a
        // purchase started at 100 s times out on the first update after 160 s.
        if(Time.realtimeSinceStartup - mStartTime > 60.0f)
        {
            if(mConnecting)
            {
				// On timeout the attempt is abandoned: the timer and connecting flag reset,
				// pending purchases are requested again and the completion popup is dismissed.
				mStartTime = -1;
				mConnecting = false;
				AInAppPurchase.RequestPendingPurchases();
				dismissPopup();
            }
        }
    }
    //------------------------------------------------------------------------
    public void update(float deltaTime)
    {
        iapTimeout();
    }
    //------------------------------------------------------------------------
    public void requestProductInfo()
    {
    }
    //------------------------------------------------------------------------    
    public void setPreviousTransactionData(string iapId)
    {
        mPreviousTransactionId = iapId;
    }

    public string checkForPreviousTransactions()
    {
        if(string.IsNullOrEmpty(mPreviousTransactionId))
            return null;

        // onBuyProduct asserts that a purchase is in progress, so the stored id is set as the
        // buying product before the replay.
        mBuyingProductId = mPreviousTransactionId ;
        // The replay always reports Success, whatever state the store gave when the id was stored.
        onBuyProduct(mPreviousTransactionId,ePurchaseState.Success);
        
        return mPreviousTransactionId;
    }

    public void setBuyCallback(BuyCallback callback)
    {
        mBuyCallback = callback;
    }
    //------------------------------------------------------------------------
    public bool buyProduct(string name, BuyCallback callback)
    {
        return buyProduct(name, callback, string.Empty);
    }
    
    public bool buyProduct(string name, BuyCallback callback, string payload)
    {
        // Without billing support nothing is stored, a localized "unavailable" popup is shown and
        // false is returned.
        if(AInAppPurchase.BillingSupported)
        {
            mBuyingProductId = name;
            mBuyCallback = callback;
            
            // Starts the timeout that iapTimeout checks on each update.
            mStartTime = Time.realtimeSinceStartup;
            showConnectingPopup();
            
            // A non-empty payload is passed through; otherwise an empty string is sent.
            if(payload.Length > 0)
            {
                AInAppPurchase.RequestPurchase(name, payload);
            }
            else
            {
                AInAppPurchase.RequestPurchase(name, string.Empty);
            }
        }
        else
        {
            showCompletePopup(GrUtils.getLocalizedString("core:purchase_unavailable"), string.Empty);
            return false;
        }
        
        return true;
    }
    //------------------------------------------------------------------------
    public float getItemPrice(string id)
    {
        return 0.0f;
    }
    //------------------------------------------------------------------------
    public void syncTransactions()
    {

    }
    //--------------------------------------------------------------------------
    public void setPurchaseData(ICInAppPurchaseProduct[] purchaseData)
    {
        foreach (ICInAppPurchaseProduct product in purchaseData)
        {
            // Null entries are skipped, and ids missing from the catalogue are logged as errors
            // and skipped rather than added.
            if (product == null)
                continue;

            string productId = product.GetProductIdentifier();

            IapItem myItem   = find(productId);
            if(myItem == null)
            {
                GrDebug.error(string.Format("IAP: {0} not found.", productId));
                continue;
            }
            
            // The display price is the currency symbol followed by the price text, either part
            // left out when empty, e.g. "$" and "0.99" give "$0.99".
            string priceString = string.Empty;
            if(!string.IsNullOrEmpty(product.GetCurrencySymbol()))
            {
                priceString += product.GetCurrencySymbol();
            }

            if(!string.IsNullOrEmpty(product.GetPriceAsString()))
            {
                priceString += product.GetPriceAsString();
            }
            

            myItem.setProductInfo(product.GetTitle(),product.GetDescription(),priceString,product.GetCurrencySymbol(), product.GetPrice());
            addMessage(string.Format("Got product info for IAP {0}", productId));

        }

        // Once prices are known, the front end refreshes its current view, and any other mode
        // hands the data to MainGame through applyOnlineIapData.
        if(Main.instance != null)
        {
            addMessage(string.Format("Refreshing IAP in game mode {0}.", Globals.sGameMode));
            if(Globals.sGameMode == Globals.EGameMode.FrontEnd)
            {
                FrontEnd feGameMode = Main.instance.currentGameMode as FrontEnd;
                if (feGameMode != null)
                {
                    FrontEndView currentFeView = feGameMode.getCurrentView();
                    if(currentFeView != null)
                    {
                        currentFeView.refresh();
                    }
                }
            }
            else
            {
                MainGame mainGameMode = Main.instance.currentGameMode as MainGame;
                if(mainGameMode!=null)
                {
                    mainGameMode.applyOnlineIapData();
                }
            }
        }
    }
    //------------------------------------------------------------------------
    public IapItem find(string id)
    {
        IapItem item = null;
        // Unknown ids give null; a null id throws from the dictionary.
        if (!mIapItems.TryGetValue(id, out item))
            return null;

        return item;
    }
    //------------------------------------------------------------------------
    public void onBuyProduct(string iapId, ePurchaseState state)
    {
        // Callers must set mBuyingProductId before reporting a result.
        GrDebug.assert(!string.IsNullOrEmpty(mBuyingProductId));

        if(state==ePurchaseState.Success)
        {
			int priceNum = 0;
			IapItem item = find(iapId);
			if(item != null)
			{
				string priceString = string.Empty;
				// Only digit characters of the display price are kept, so "$4.99" becomes 499; a
				// price with no digits leaves priceNum at 0.
				for(int i=0;i<item.price.Length;i++)
				{
					if(char.IsNumber(item.price[i]))
						priceString+=item.price[i];
				}
				if(!string.IsNullOrEmpty(priceString))
				{
					priceNum = int.Parse(priceString);
				}
			}
		
			int place = GrFlurry.getPurchaseLocation(Main.instance.currentSceneMode);
            // The analytics name is the last dot-separated part of the id, e.g.
            // "com.game.gold_pack" gives "gold_pack".
            string[] iapIdArray = iapId.Split('.');

            string iapName = iapIdArray[iapIdArray.Length - 1];

			Main.instance.flurry.logEvent(GrFlurry.eEvent.InAppPurchase, iapName, priceNum, place);
			Main.instance.playerProfile.playerStatistics.addHardCurrencyBought(priceNum);
			AStats.MobileAppTracking.TrackAction ("iap_purchased");
		}
        // The callback runs for every state while mBuyingProductId is still set; it is cleared
        // only after the callback returns.
        if (mBuyCallback != null)
            mBuyCallback(iapId, state);
        
        mBuyingProductId= null;
    }
    //------------------------------------------------------------------------
    public void onTransactionSuccess(string iapId)
    {
        // Popups are cleared even when no purchase is pending.
        clearPopups();

        if (!string.IsNullOrEmpty(mBuyingProductId))
        {
            ePurchaseState state = ePurchaseState.Success;
            // An empty id is reported as Failed; cancelPopup passes the identifier the popup was
            // created with, which showCompletePopup callers give as empty.
            if(string.IsNullOrEmpty(iapId))
            {
                state = ePurchaseState.Failed;
            }
            onBuyProduct(iapId, state);

        }
    }

    public bool isPopupBusy()
    {
        return mPopup!=null;
    }

    public void dismissPopup()
    {
		if(mPopup != null)
		{
			PopupConfirmation.destroyAndNull(ref mPopup);
			mPopup = null;
		}
    }

    //-------------------------------------------------------------------------
    public void onTransactionFinished(ICInAppPurchaseTransaction transaction, ePurchaseState state)
    {
		// Defaults to CompletedOtherwise; only the Cancelled case changes it, so Success and
		// Failed both report CompletedOtherwise to PlayHaven.
		PlayHaven.PurchaseResolution resolution = PlayHaven.PurchaseResolution.CompletedOtherwise;
		string productIdentifier       = mBuyingProductId;
        mCancelledTranscaction = false;
		switch(state)
        {
            case ePurchaseState.Success:
            if (transaction != null)
            {
                productIdentifier = transaction.GetProductIdentifier();

                addMessage("BuyProduct() succeeded, productIdentifier: " + productIdentifier);

                // Swapping in onBuyIapResult makes the onBuyProduct call below grant the purchase
                // instead of calling the buyer's callback.
                GrSingleton<GrIap>.instance.setBuyCallback(GrSingleton<GrIap>.instance.onBuyIapResult);
                GrSingleton<GrIap>.instance.onBuyProduct(transaction.GetProductIdentifier(),GrIap.ePurchaseState.Success);
                
                // onBuyProduct has just cleared the id, so it is set again; closing the success
                // popup then runs onTransactionSuccess with an empty id, which reports Failed to
                // onBuyIapResult (ignored) and clears the id again.
                GrSingleton<GrIap>.instance.mBuyingProductId = productIdentifier;
                GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_success"), string.Empty);
						
				AStats.MobileAppTracking.TrackAction ("iap_purchased");
            }
            else
            {
                addMessage("Internal IAP error? BuyProduct() succedeed, but there is NOT transaction actually");

                showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_fail"), string.Empty);
            }
            break;

            case ePurchaseState.Cancelled:
            addMessage("BuyProduct() cancelled");
					resolution = PlayHaven.PurchaseResolution.Cancelled;
            mCancelledTranscaction = true;
            showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_cancel"), string.Empty);
            break;

            case ePurchaseState.Failed:
            addMessage("BuyProduct() failed");
            resolution = PlayHaven.PurchaseResolution.CompletedOtherwise;
            GrSingleton<GrIap>.instance.showCompletePopup(GrSingleton<GrLocalizationManager>.instance.localize("store:iap_transaction_fail"), string.Empty);
            break;
        }

		// The tracking request goes out for every state, with the transaction's product id on
		// success and otherwise the id of the purchase in progress.
		if( Main.instance != null )
		{
			GrPlayHaven playHaven = Main.instance.playHaven;
			if( playHaven != null )
			{
				playHaven.sendIapTrackingRequest(productIdentifier, resolution);
			}
		}
    }
    //--------------------------------------------------------------------------
    public bool popupVisible 
    {   
        get { return (mPopup!=null || mConnectingPopup!=null); }
    }

    //-------------------------------------------------------------------------
    void showConnectingPopup()
    {
        // Clears any popups and marks the purchase as connecting, which iapTimeout checks.
        clearPopups();
        mConnecting = true;
    }
    //-------------------------------------------------------------------------
    public void showCompletePopup(string message, string productItentifier = "")
    {
        // On an "amazon" build the popup is suppressed; every other build forces it to show.
        if(AJavaTools.Properties.GetBuildType().Equals("amazon"))
        {
            showCompletePopup(message, productItentifier, false);
        }
        else
        {
            showCompletePopup(message, productItentifier, true);
        }
    }

    public void showCompletePopup(string message, string productItentifier, bool force)
    {
        // Without force nothing happens and any existing popup stays as it is.
        if(!force)
            return;
        
        if(mPopup != null)
        {
            PopupConfirmation.destroyAndNull(ref mPopup);
            mPopup = null;
        }
        
        mPopup = PopupConfirmation.create();
        mPopup.setAllText(string.Empty,message, GrUtils.getLocalizedString("core:generic_okay"), null);
        // Closing the popup goes through cancelPopup with this product identifier, which ends any
        // pending purchase.
        mPopup.setCallback(cancelPopup,productItentifier,null);
    }

    private void cancelPopup(PopupResponse response, string productItentifier, string extraInfo)
    {
        // Closing a popup settles any pending purchase before the cancellation notice and the
        // final popup cleanup.
        onTransactionSuccess(productItentifier);
        if(mCancelledTranscaction)
        {
        	Main.instance.playHaven.onIapCancelledInStore();
			mCancelledTranscaction = false;
		}
		
        clearPopups();
    }

    //-------------------------------------------------------------------------
    private GameObject CreateZenmetorListener()
    {
        // The listener object survives scene loads and carries IAPListenerScript.
        GameObject zenmetorListener = new GameObject("IAPListener");
        Object.DontDestroyOnLoad(zenmetorListener);
        zenmetorListener.AddComponent<IAPListenerScript>();

        return zenmetorListener;
    }
    //-------------------------------------------------------------------------
    private void addMessage(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        console.addMessage(GrConsole.eType.Network, "IAP: " + message);
    }
    //-------------------------------------------------------------------------

    private void clearPopups()
    {
        if(mConnectingPopup != null)
        {
        	PopupConfirmation.destroyAndNull(ref mConnectingPopup);
	        mConnectingPopup = null;
        }
        if(mPopup != null)
        {
        	PopupConfirmation.destroyAndNull(ref mPopup);
	        mPopup = null;
        }
    }
    //-------------------------------------------------------------------------        
    private void addItem(XmlNode item)
    {
        string iap    = GrXml.getString(item, "iap", null);

        IapItem.eType type;
        // A missing type attribute falls back to the name of eType.Invalid, so the parsed type
        // defaults to Invalid.
        GrUtils.stringToEnum(GrXml.getString(item, "type", IapItem.eType.Invalid.ToString()), out type);
        IapItem newItem = new IapItem(iap, type);        
        // Each item needs a unique, non-null iap value, because Add throws on a duplicate or null
        // key.
        mIapItems.Add(iap, newItem);
    }

}
