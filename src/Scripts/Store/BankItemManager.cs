using System.Collections.Generic;
using System;
using System.Xml;
using UnityEngine;
#if AMAZON_GIS
using AmazonIAP;
#elif UNITY_ANDROID
using Soomla.Store;
#elif UNITY_IPHONE
using StoreKit;
#endif

public class BankItemManager
{
	public BankItemManager()
	{
		mDict = new Dictionary< string, BankItem >();
		mList = new List< BankItem >();
	}
	~BankItemManager()
	{
	}
	
	public void loadDefault()
	{
		if ( GWalletHelper.IsBillingRecommendationAvailable() )
		{
			setHeaderLocations();
			
			if ( GWalletHelper.IsSubscriptionRecommendationAvailable() )
			{
				BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/ThirdPartyItems.xml" ), onDataLoadedWithSubscriptionRecommendations );
			}
			else
			{
				BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/ThirdPartyItems.xml" ), onDataLoaded );
			}
			if ( GWalletHelper.IsIAPRecommendationAvailable() )
			{
				BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/BankItems.xml" ), onDataLoadedWithIapRecommendations );
			}
			else
			{
				BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/BankItems.xml" ), onDataLoaded );
			}
		}
		else
		{
			GrDebug.log( "No IAP & Subscription Recommendations available." );
			BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/ThirdPartyItems.xml" ), onDataLoaded );
			BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/BankItems.xml" ), onDataLoaded );
		}
		
		BundleManager.instance.loadAssetAsync( BundleManager.eBundle.ConfigFrontend, HuntUtils.getConfigPath( "Store/BankOnSale.xml" ), onDataLoaded );
	}
	
	public void onDataLoaded( object assetData, string filePath )
	{
		TextAsset text = assetData as TextAsset;
		
		
		GrXmlReader reader = new GrXmlReader( text, filePath );
		XmlDocument doc = reader.getDoc();
		
		parseObjects( doc[ "xml" ][ "bank" ] );
	}
	
	public void onDataLoadedWithIapRecommendations( object assetData, string filePath )
	{
		TextAsset text = assetData as TextAsset;
		
		
		GrXmlReader reader = new GrXmlReader( text, filePath );
		XmlDocument doc = reader.getDoc();
		
		addIapRecommendations( doc[ "xml" ][ "bank" ] );
	}
	
	public void onDataLoadedWithSubscriptionRecommendations( object assetData, string filePath )
	{
		TextAsset text = assetData as TextAsset;
		
		
		GrXmlReader reader = new GrXmlReader( text, filePath );
		XmlDocument doc = reader.getDoc();
		
		addSubscriptionRecommendations( doc[ "xml" ][ "bank" ] );
	}
	
	public BankItem getItemByIap( string iap )
	{
		BankItem result;
		if ( mDict.TryGetValue( iap, out result ) )
			return result;
		
		return null;
	}
	
	public void applyOnlineInformations()
	{
		//reset iap store items price
		foreach ( BankItem item in mList )
		{
			if ( item.priceType == BankItem.EPriceType.iap )
			{
				string price = "Buy";
				item.setIapPrice( price );
			}
		}
	}
	
	public delegate void Delegate( BankItem item );
	
	public void applyDelegateToItems( Delegate delegateMethod )
	{
		foreach ( BankItem item in mList )
		{
			delegateMethod.Invoke( item );
		}
	}
	
	public void applyDelegateToItems( string idKeyword, Delegate delegateMethod )
	{
		foreach ( BankItem item in mList )
		{
			if ( item != null && !string.IsNullOrEmpty( item.id ) && item.fullId.Contains( idKeyword ) )
			{
				delegateMethod.Invoke( item );
			}
		}
	}
	
	private void parseObjects( XmlNode node )
	{
		for ( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if ( child.Name == "item" )
			{
				BankItem item = new BankItem( child );
				mDict[ item.id ] = item;
				mList.Add( item );
			}
			else if ( child.Name == "header" )
			{
				BankItem item = new BankItem( child );
				mList.Add( item );
			}
			else if ( child.Name == "sale" )
			{
				StoreSale sale = new StoreSale( child );
				if ( !string.IsNullOrEmpty( sale.itemId ) )
				{
					BankItem item = null;
					if ( mDict.TryGetValue( sale.itemId, out item ) )
					{
						item.setSale( sale );
					}
					else
					{
						Debug.LogWarning( string.Format( "SALE: item ({0}) not found. Make sure sales are loaded after items and that IDs match.", sale.itemId ) );
					}
				}
			}
		}
	}
	
	// this is just for console out, no need to localize
	private void addMessage( string message )
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage( GrConsole.eType.Message, "Bank Item Manager: " + message );
	}
	
	private string getDisplayTexturePath( string type, int amount )
	{
		string displayTexturePath = string.Empty;
		
		if ( type.StartsWith( "coin_" ) )
			type = "buck";
		if ( type.StartsWith( "buck_" ) )
			type = "coin";
		
		switch ( type )
		{
		case "coin":
		{
			if ( amount < 110 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_singlestack";
			else if ( amount < 640 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_doublestack";
			else if ( amount < 5200 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_tripplestack";
			else
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_megastack";
			break;
		}
		case "buck":
		{
			if ( amount < 5500 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_singleCoins";
			else if ( amount < 32000 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_doubleCoins";
			else if ( amount < 260000 )
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_trippleCoins";
			else
				displayTexturePath = "Core/GUI/Store/StoreItems/bank_megaCoins";
			break;
		}
		case "gold":    displayTexturePath = "Core/GUI/Store/StoreItems/gwallet_goldvip";    break;
		case "silver":  displayTexturePath = "Core/GUI/Store/StoreItems/gwallet_silvervip";  break;
		case "gwallet_tapjoy_combo":  displayTexturePath = "Core/GUI/Store/StoreItems/gwallet_goldvip";  break;
		case "get_free_bucks":  displayTexturePath = "Core/GUI/Store/StoreItems/bank_tripplestack";  break;
		}
		return displayTexturePath;
	}
	
	private int toIntFromString( string input )
	{
		int result = 0;
		try
		{
			result = System.Convert.ToInt32( input );
		}
		catch ( System.FormatException )
		{
			GrDebug.error( "toIntFromString: Input string [" + input + "] is not a sequence of digits." );
		}
		catch ( System.OverflowException )
		{
			GrDebug.error( "toIntFromString: The number [" + input + "] cannot fit in an Int32." );
		}
		
		return result;
	}
	
	private void setHeaderLocations()
	{
		string categorie = "start";
		
		for ( int x = 0; x < GWalletHelper.combined_recommendations.Length; x++ )
		{
			if ( GWalletHelper.combined_recommendations[x].isSubscription )
			{
				if ( categorie == "start" )
				{
					_headerLocationList.Add( string.Empty );
				}
				else if ( categorie != "vip" )
				{
					_headerLocationList.Add( "vip" );
					categorie = "vip";
				}
				else
				{
					_headerLocationList.Add( string.Empty );
				}
			}
			else
			{
				if ( categorie != GWalletHelper.combined_recommendations[x].iap.m_itemName.Remove( 4 ) )
				{
					_headerLocationList.Add( GWalletHelper.combined_recommendations[x].iap.m_itemName.Remove( 4 )  );
					categorie = GWalletHelper.combined_recommendations[x].iap.m_itemName.Remove( 4 );
				}
				else
				{
					_headerLocationList.Add( string.Empty );
				}
			}
		}
	}
	
	private void setHeader( XmlNode child, int x )
	{
		if ( _headerLocationList[x] != string.Empty )
		{
			BankItem item = new BankItem( child );
			item.setNewIAPRecommendations( "core:" + _headerLocationList[x] + "s_h", 0, 0,
										  string.Empty, string.Empty );
			mList.Add( item );
		}
	}
	
	private void addIapRecommendations( XmlNode node )
	{
		XmlNode item_header_child = node.FirstChild;
		XmlNode item_child        = node.FirstChild.NextSibling;
		
		for ( int x = 0; x < GWalletHelper.combined_recommendations.Length; x++ )
		{
			setHeader( item_header_child, x );
			
			if ( GWalletHelper.combined_recommendations[x].isSubscription )
			{
				GWSubscriptionRecommendation_Unity subscriptionRec = new GWSubscriptionRecommendation_Unity();
				subscriptionRec = GWalletHelper.combined_recommendations[x].sub;
				
				BankItem item = new BankItem( item_child );
				item.setNewSUBRecommendations( "gwallet_" + subscriptionRec.m_planName + "vip", getDisplayTexturePath( subscriptionRec.m_planName, 0 ),
											  subscriptionRec.m_storeSkuCode );
				mDict[item.id] = item;
				mList.Add( item );
			}
			else
			{
				GWIAPRecommendation_Unity iapRecommendation = new GWIAPRecommendation_Unity();
				iapRecommendation = GWalletHelper.combined_recommendations[x].iap;
				
				BankItem item = new BankItem( item_child );
				int amount = toIntFromString( iapRecommendation.m_displayUrl );
				item.setNewIAPRecommendations( "core:" + iapRecommendation.m_itemName, iapRecommendation.m_currencyValue,
											  amount, getDisplayTexturePath( iapRecommendation.m_itemName, amount ),
											  iapRecommendation.m_storeSkuCode );
				mDict[item.id] = item;
				mList.Add( item );
			}
		}
		
		int coinsCount = 2;
		
		while ( coinsCount > 0 )
		{
			item_child = item_child.NextSibling;
			if ( item_child.Name == "header" )
			{
				coinsCount--;
			}
		}
		
		BankItem header = new BankItem( item_header_child );
		header.setNewIAPRecommendations( "core:energy_h", 0, 0,
										string.Empty, string.Empty );
		mList.Add( header );
		
		item_child = item_child.NextSibling;
		
		// now add the rest of the items
		for ( ; item_child != null; item_child = item_child.NextSibling )
		{
			if ( item_child.Name == "item" )
			{
				BankItem item = new BankItem( item_child );
				mDict[item.id] = item;
				mList.Add( item );
			}
		}
	}
	
	private void addSubscriptionRecommendations( XmlNode node )
	{
		for ( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			BankItem item = new BankItem( child );
			if ( !item.id.Contains( "vip" ) )
			{
				mDict[item.id] = item;
				mList.Add( item );
			}
		}
		
		if ( !GWalletHelper.IsIAPRecommendationAvailable() )
		{
			for ( int x = 0; x < GWalletHelper.subscription_recommendations.Length; x++ )
			{
				GWSubscriptionRecommendation_Unity subscriptionRec = new GWSubscriptionRecommendation_Unity();
				subscriptionRec = GWalletHelper.combined_recommendations[x].sub;
				
				BankItem item = new BankItem( node.FirstChild );
				item.setNewSUBRecommendations( "gwallet_" + subscriptionRec.m_planName + "vip", getDisplayTexturePath( subscriptionRec.m_planName, 0 ),
											  subscriptionRec.m_storeSkuCode );
				mDict[item.id] = item;
				mList.Add( item );
			}
		}
	}
	
	private Dictionary< string, BankItem > mDict;
	private List< BankItem > mList;
	
	private List< string > _headerLocationList = new List< string >();
}
