/*
 * Connects game events to PlayHaven content placements and to virtual goods purchases. Public
 * event methods such as onStoreLaunch or onMissionCompleted map to placement names passed to
 * contentRequest; the launch, store and bank ones are skipped during a tutorial. update sends
 * queued placements one at a time, holding mCurrentRequest until the dismiss or error handler
 * clears it, and turns a flagged level change into a level-up placement. Purchases started by
 * PlayHaven content go through the GrIap singleton, and their outcome is reported back with a
 * resolution request.
 */
using PlayHaven;
using UnityEngine;
using System.Collections.Generic;
using System;

public class GrPlayHaven
{
    public delegate void RedeemIap(string iapId);

    private enum eLaunch
    {
        AppStart = 0,
        AppResume,
        Store,
        Bank,
        Pause,
        Count
    }
    
    private PopupConfirmation mPopup = null;

    /// <summary>
    /// Pending placement names in arrival order; update takes index 0 first.
    /// </summary>
    private List<string> mRequestList = null;

    /// <summary>
    /// Id of the purchase that PlayHaven started. onVgpPurchased ignores results for any other id
    /// and empties this field after handling one.
    /// </summary>
    private string mPlayHavenVgpItemId = null;

    /// <summary>
    /// Non-null while a placement is outstanding, which stops update from starting another.
    /// </summary>
    private string mCurrentRequest = null;

    private bool mIsActive = false;

    /// <summary>
    /// Set by the level-changed event and cleared by update once the game mode allows the level-up
    /// placement.
    /// </summary>
    private bool mPlayerLevelChanged = false;

    public GrPlayHaven()
    {
        mRequestList = new List<string>();
        mCurrentRequest = null;
        mPlayerLevelChanged = false;
        GrGuiController guiController = GrGuiController.instance;
        // GrGuiController.instance must exist when this object is built.
        guiController.registerCallback( GrGuiController.eCallback.PlayhavenMoreGames, new GrGuiController.Callback( onMoreGames ) );
    }

    ~GrPlayHaven()
    {
        PlayHavenInterface.OnDismiss -= this.PlayHavenContentDidDismiss;
        PlayHavenInterface.OnError -= this.PlayHavenRequestFailedWithError;
        PlayHavenInterface.OnPurchaseInitiated -= this.onVirtualGoodsPurchaseInitiated;
        
        // The finalizer reads the profile through Main.instance, so the profile must still be
        // reachable when this object is collected.
        XpManager xpManager = Main.instance.playerProfile.xpManager;
        xpManager.levelChangedEvent -= onPlayerLevelChanged;
        
        PlayHavenInterface.Destroy();
    }

    public void update( float deltaTime )
    {
        // The flag persists through other game modes, so a level gained elsewhere fires one
        // level-up on reaching Lodge or Adventure. Several level changes collapse into a single
        // call.
        if (mPlayerLevelChanged)
        {
           if(Globals.sGameMode == Globals.EGameMode.Lodge || Globals.sGameMode == Globals.EGameMode.Adventure )    
            {
                mPlayerLevelChanged = false;
                onLevelUp ();
            }
        }
        
        // Example: with "store_launch" and "level_up" queued and nothing outstanding, this pass
        // takes "store_launch"; "level_up" waits until a dismiss or error clears mCurrentRequest.
        if (mCurrentRequest == null && mRequestList.Count > 0)
        {
            mCurrentRequest = mRequestList[0];
            mRequestList.RemoveAt(0);
            addMessage(string.Format("Displaying request: {0}", mCurrentRequest));
            // When inactive or in a debug build, the dequeued placement is dropped by clearing
            // mCurrentRequest, so the queue keeps draining one entry per update.
            if (mIsActive && !Debug.isDebugBuild)
            {
                bool showsOverlayImmediately = false;
				showsOverlayImmediately = true;
				
				PlayHavenInterface.StartPublisherContentRequest( mCurrentRequest, true, showsOverlayImmediately );
            }
            else
            {
                mCurrentRequest = null;
            }
        }
    }

    public void gameLaunch()
    {
        contentRequest("game_launch");
    }

    public void storeLaunch()
    {
        contentRequest("store_launch");
    }

    public void bankLaunch()
    {
        contentRequest("bank_launch");
    }

    public void tapjoyOfferWallClosed()
    {
        contentRequest("tj_closed");
    }

    public void iapCancelledInStore()
    {
        contentRequest("iap_cancelled_in_store");
    }

    public void tutorialStart()
    {
        contentRequest("tutorial_start");
    }

    public void tutorialEnd()
    {
        contentRequest("tutorial_end");
    }

    public void missionFailed()
    {
        contentRequest("mission_failed");
    }

    public void missionCompleted()
    {
        contentRequest("mission_completed");
    }

    public void levelUp()
    {
        contentRequest("level_up");
    }

    public void stampedeCompleted()
    {
        contentRequest("complete_stampede");
    }

    public void exitStoreWithoutPurchase()
    {
        contentRequest("exit_store_no_purchase");
    }

    public void exitBankWithoutPurchase()
    {
        contentRequest("exit_bank_no_purchase");
    }

    public void showMoreGames()
    {
        if (!mIsActive)
        {
            return;
        }
    }

    public void sendIapTrackingRequest(string productId, PlayHaven.PurchaseResolution purchaseResolution)
    {
        addMessage(string.Format("Sending IAP Tracking Request: id:{0} status:{1}", productId, purchaseResolution));
        PlayHavenInterface.SendIapTrackingRequest(productId, purchaseResolution);
    }

	public void onAppStart()
	{
		if (isInTutorial ())
		{
			return;
		}
		
		gameLaunch ();
	}
    
    public void onAppResume()
    {
		if (isInTutorial ())
		{
			return;
		}

		gameLaunch ();

	}

    public void onAppHide()
    {
        // Clearing mCurrentRequest lets update start the next queued placement after the cancel.
        if(mCurrentRequest != null)
        {
            addMessage("Cancelling current content request.");
            PlayHavenInterface.CancelCurrentContentRequest();
            mCurrentRequest = null;
        }
    }

    public void onStoreLaunch()
    {
		if (isInTutorial ())
		{
			return;
		}
		storeLaunch ();
    }

    public void onBankLaunch()
    {
		if (isInTutorial ())
		{
			return;
		}
		bankLaunch ();
    }

    public void onPauseMenu()
    {
		if (isInTutorial ())
		{
			return;
		}
    }

    public void onTapjoyOfferWallClosed()
    {
        tapjoyOfferWallClosed();
    }

    public void onIapCancelledInStore()
    {
        iapCancelledInStore();
    }

    public void onTutorialStart()
    {
        tutorialStart();
    }

    public void onTutorialEnd()
    {
        tutorialEnd();
    }

    public void onMissionFailed()
    {
        missionFailed();
    }

    public void onMissionCompleted()
    {
        missionCompleted();
    }

    public void onLevelUp()
    {
        levelUp();
    }

    public void onStampedeCompleted()
    {
        stampedeCompleted();
    }

    public void onExitStoreWithoutPurchase()
    {
        exitStoreWithoutPurchase();
    }

    public void onExitBankWithoutPurchase()
    {
        exitBankWithoutPurchase();
    }

    /// <summary>
    /// The level value is ignored; update acts on the flag later.
    /// </summary>
    public void onPlayerLevelChanged(uint level)
    {
        mPlayerLevelChanged = true;
    }

    public void onMoreGames(string argument)
    {
        // This build-type branch runs before the mIsActive check, so the store link or the
        // more_games placement opens even while inactive.
        if (AJavaTools.Properties.GetBuildType().Equals("amazon"))
        {
            Application.OpenURL("amzn://apps/android?p=com.example.huntgame&showAll=1");
        }
        else
        {
            AAds.PlayHaven.Show("more_games");
        }

        if (!mIsActive)
        {
            return;
        }
        
        showMoreGames();
    }

    public void debugPrint()
    {
        addMessage(string.Format("version:{0} token:{1}.",
               PlayHavenInterface.Version, PlayHavenBinding.token));
    }

    private void PlayHavenContentDidDismiss(string placement)
    {
        // mCurrentRequest is cleared whatever the assertion finds, which frees update to send the
        // next queued placement.
        GrDebug.assert(mCurrentRequest == placement, string.Format("Expected placement {0} but got {1}.", mCurrentRequest, placement));
        mCurrentRequest = null;
        addMessage(string.Format("Dismissed placement {0}.", placement));
    }

    private void PlayHavenRequestFailedWithError(string placement, string error)
    {
        // A failed placement is handled like a dismissal and is not retried.
        GrDebug.assert(mCurrentRequest == placement, string.Format("Expected placement {0} but got {1}.", mCurrentRequest, placement));
        mCurrentRequest = null;
        addMessage(string.Format("Placement {0} failed with error '{1}'.", placement, error));
    }

    private void onVirtualGoodsPurchaseInitiated(string id)
    {
        mPlayHavenVgpItemId = id;
        addMessage("PlayHavenVGP Purchase Initiated: " + id);
        
        // Unknown ids, and items the purchase manager will not sell, are reported as cancelled at
        // once. That report is accepted because mPlayHavenVgpItemId already holds the same id.
        IapItem item = GrSingleton<GrIap>.instance.find( id );
        if (item == null)
        {
            addMessage(string.Format("PlayHavenVGP IAP {0} not recognised, cancelled.", id));
            onVgpPurchased(id, GrIap.ePurchaseState.Cancelled);
            return;
        }
        PurchaseManager pm = Main.instance.purchaseManager;
        if (!pm.canBuyIap(id))
        {
            addMessage(string.Format("PlayHavenVGP {0} already owned, cancelled.", id));
            onVgpPurchased(id, GrIap.ePurchaseState.Cancelled);
            return;
        }
        GrSingleton<GrIap>.instance.buyProduct( id, onVgpPurchased );
    }

    private void onVgpPurchased(string id, GrIap.ePurchaseState state)
    {
        if (id != mPlayHavenVgpItemId)
        {
            return;
        }
        
        switch (state)
        {
            // Only a success also redeems the item through the purchase manager. States outside
            // these three send no resolution, yet the stored id is still cleared.
            case GrIap.ePurchaseState.Success:
                addMessage("PlayHavenVGP Purchase Success: " + id);
                PlayHavenInterface.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.Purchased);
                Main.instance.purchaseManager.redeemIap(id);
                break;
            case GrIap.ePurchaseState.Failed:
                addMessage("PlayHavenVGP Purchase Failed: " + id);
                PlayHavenInterface.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.PurchaseFailed);
                break;
            case GrIap.ePurchaseState.Cancelled:
                addMessage("PlayHavenVGP Purchase Cancelled: " + id);
                PlayHavenInterface.SendVgpResolutionRequest(PlayHaven.PurchaseResolution.PurchaseCancelled);
                break;
        }

        mPlayHavenVgpItemId = string.Empty;
    }

    private void showOfflinePopup()
    {
        // Any open popup is destroyed first, so only one exists at a time.
        if (mPopup != null)
        {
            PopupConfirmation.destroyAndNull(ref mPopup);
            mPopup = null;
        }

        mPopup = PopupConfirmation.create();
        mPopup.setAllText(
            string.Empty,
            GrUtils.getLocalizedString("core:generic_offline_body"),
            GrUtils.getLocalizedString("core:generic_okay"),
            null);
        // The single button's response runs cancelPopup, which destroys the popup and clears the
        // field.
        mPopup.setCallback(cancelPopup, null, null);
    }

    private void cancelPopup(PopupResponse response, string identifier, string extraInfo)
    {
        mPopup.destroy();
        mPopup = null;
    }

    private void addMessage(string message)
    {
        GrConsole console = GrSingleton<GrConsole>.instance;
        console.addMessage(GrConsole.eType.Network, "PlayHaven: " + message);
    }

    private void contentRequest(string message)
    {
    }

    private bool isInTutorial()
    {
        if (GrSingleton<GrTutorialManager>.instance.CurrentTutorial != null)
            return true;
        return false;
    }
}
