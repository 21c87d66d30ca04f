/*
 * Runs a banner ad service on iOS only. The first instance to start becomes the shared instance,
 * sets up and initializes the ad manager, updates it every physics step and destroys it on quit.
 * Showing or hiding the bottom banner goes through setAd, which shows it only when both the banner
 * flag and the enabled setting are on. A later duplicate, or an instance on another platform,
 * stays inactive, so its ad calls are skipped.
 */
using UnityEngine;

public class GrAdManager : MonoBehaviour
{
	private static GrAdManager sInstance = null;
	private bool mIsActive = false;
	private bool mIsBanner = false;
	private bool mSettingEnabled = true;

	//-----------------------------------------------------------------------------
	/// Unity's Start function
	//-----------------------------------------------------------------------------
	private void Start()
	{
		// A second instance marks itself inactive, so it never updates or destroys the shared ad
		// manager and its OnDestroy leaves sInstance pointing at the first instance.
		if ( sInstance != null )
		{
			mIsActive = false;
			return;
		}
		sInstance = this;

		mIsActive = GrPlatform.isIos();
		if ( mIsActive == false )
		{
			addMessage("AdManager is not available");
			return;
		}

		CAdManagerConfig.AdRotationTime = 15000u;
		CAdManagerConfig.AdTargetingParams.Add("GENDER", "male");
		CAdManager.Init();

		addMessage("SDK: "+CAdManager.GetSDKVersion());

		// The enabled setting is read once here and then gates every setAd call.
		mSettingEnabled = Main.instance.debugSettings.getBool("AdManagerEnabled").value;
	}

	//-----------------------------------------------------------------------------
	/// Unity's FixedUpdate function
	//-----------------------------------------------------------------------------
	private void FixedUpdate()
	{
		if ( mIsActive == false )
		{
			return;
		}
		CAdManager.Update();
	}

	//-----------------------------------------------------------------------------
	/// Unity's OnApplicationQuit function
	//-----------------------------------------------------------------------------
	private void OnApplicationQuit()
	{
		if ( mIsActive == false )
		{
			return;
		}
		CAdManager.Destroy();
	}

	//-----------------------------------------------------------------------------
	/// Unity's OnDestroy function
	//-----------------------------------------------------------------------------
	private void OnDestroy()
	{
		if ( mIsActive == false )
		{
			return;
		}
		sInstance = null;
	}

	//-----------------------------------------------------------------------------
	/// Show a banner
	//-----------------------------------------------------------------------------
	public void setBanner( bool val )
	{
		if ( mIsActive == false )
		{
			return;
		}
		// Passing the current value again does nothing, so setAd runs only when the banner state
		// actually changes.
		if ( mIsBanner == val )
		{
			return;
		}
		mIsBanner = val;
		setAd();
	}

	//-----------------------------------------------------------------------------
	/// Event called when setting value changed
	//-----------------------------------------------------------------------------
	private void onSettingEnabled( GrSettingsValue val )
	{
		setAd();
	}

	//-----------------------------------------------------------------------------
	/// Add debug message
	//-----------------------------------------------------------------------------
	private void addMessage( string message )
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage( GrConsole.eType.Network, "AdManager: " + message );
	}

	//-----------------------------------------------------------------------------
	/// Set ad
	//-----------------------------------------------------------------------------
	private void setAd()
	{
		if ( mIsActive == false )
		{
			return;
		}
		// Example: enabled with banner true shows the bottom banner, while enabled with banner
		// false, or disabled with either value, hides it.
		if ( mSettingEnabled == true )
		{
			if ( mIsBanner == true )
			{
				CAdManager.ShowAd( CAdManager.AdType.AD_BANNER, CAdManager.AdPosition.POS_BOTTOM );
			}
			else
			{
				CAdManager.HideAd();
			}
		}
		else
		{
			CAdManager.HideAd();
		}
	}
}
