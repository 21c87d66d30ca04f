/*
 * Two static helpers. One resolves a config resource path and falls back to the Default folder
 * when the configured folder lacks the file. The other picks the highest-rated owned gun that can
 * still take the gold upgrade.
 */
using System;
using UnityEngine;

public static class HuntUtils
{ 
	public static string getConfigPath( string relativePath )
	{
		// For example, folder "Night" with "guns" gives "Core/Config/Night/guns".
		string resourcePath = string.Format( "Core/Config/{0}/{1}", Globals.configFolder, relativePath );
		
		// The Default folder path is returned without checking that the resource exists.
		if ( Globals.configFolder != "Default" )
		{
			// Verify that the resource exists.
			UnityEngine.Object configObject = null;
			try
			{
				// An exception is logged and treated the same as a missing resource.
				configObject = Resources.Load( resourcePath, typeof(TextAsset) );
			}
			catch ( System.Exception exception )
			{
				GrDebug.log( string.Format( "Caught exception {0}.", exception.ToString() ) );
			}
			
			if ( configObject == null )
			{
				// Load the default configuration.
				string defaultResourcePath = string.Format( "Core/Config/{0}/{1}", "Default", relativePath );
				GrDebug.log( string.Format( "Config file {0} missing, using {1}.", resourcePath, defaultResourcePath ) );
				return defaultResourcePath;
			}
		}
		
		return resourcePath;
	}
	
	public static GrGunData getBestOwnedGunWithoutGoldFinish()
	{
		const string		kGoldItemName	= "UPGRADE2";
		GrGunFactory		gunFactory		= GrSingleton<GrGunFactory>.instance;
		InventoryManager	inventory		= Main.instance.playerProfile.inventoryManager;
		GrGunData[]			gunsArray		= gunFactory.guns;
		
		GrGunData			bestGun			= null;
		uint				bestRating		= 0;
		foreach ( GrGunData gun in gunsArray )
		{
			InventoryItem gunItem = inventory.getItem( gun.name );
			if ( gunItem == null )
			{
				// Don't own this gun.
				continue;
			}
			
			// Owned upgrades are inventory items keyed "<gun name>|UPGRADE2".
			InventoryItem upgradeItem = inventory.getItem( string.Format( "{0}|{1}", gun.name, kGoldItemName ) );
			if ( upgradeItem != null )
			{
				// Already have this upgrade.
				continue;
			}
			
			if ( gun.getUpgrade( kGoldItemName ) == null )
			{
				// This gun can't be upgraded with this.
				continue;
			}
			
			// The strict comparison means that among equal ratings the first gun in factory order
			// wins. A gun rated 0 is never picked, so null is returned when no gun qualifies.
			if ( gun.rating <= bestRating )
			{
				// Already have a better gun.
				continue;
			}
			
			// This could be the one.
			bestRating = gun.rating;
			bestGun = gun;
		}
		
		return bestGun;
	}
}
