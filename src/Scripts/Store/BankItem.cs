/*
 * Describes one store bank entry read from an XML node: a display-name key, a texture, a price, a
 * price type, and currency and energy amounts. Recommendation data can overwrite these fields, and
 * an optional sale can be attached. IAP items show a store price string supplied through
 * setIapPrice. Other items show a cash symbol followed by the sale-adjusted price.
 */
using System;
using System.Xml;
using UnityEngine;

public class BankItem : StoreItemBase
{
	public enum EPriceType
	{
		iap,
		hard,
	}
	
	public BankItem( XmlNode node )
		: base( node ) 
	{
		mDisplayName = GrXml.getString( node, "display_name", string.Empty );
		mDisplayTexturePath = GrXml.getString( node, "display_texture", null );
		mPrice = (float)GrXml.getFloat( node, "price", 0f );
		
		string priceType = GrXml.getString( node, "price_type", null );
		// A missing or unrecognised price_type falls back to hard.
		if ( string.IsNullOrEmpty( priceType ) || !GrUtils.stringToEnum<EPriceType>( priceType, out mPriceType ) )
			mPriceType = EPriceType.hard;
		
		mSoftCurrency = 0;
		mHardCurrency = 0;
		mEnergy = 0;
		
		// TryParse yields 0 when an attribute is missing or not an unsigned number, so each amount
		// defaults to 0.
		uint.TryParse( GrXml.getString( node, "soft_currency", null ), out mSoftCurrency );
		uint.TryParse( GrXml.getString( node, "hard_currency", null ), out mHardCurrency );
		uint.TryParse( GrXml.getString( node, "energy", null ), out mEnergy );
	}
	
	~BankItem()
	{
	}
	
	public void setIapPrice( string price )
	{
		mIapDisplayPrice = price;
	}
	
	public void setSale( StoreSale sale )
	{
		// A null sale clears the current sale, and an invalid one is ignored. IAP-priced items
		// never take a sale.
		if ( sale == null || sale.valid )
		{
			if ( mPriceType != EPriceType.iap )
			{
				mSale = sale;
			}
		}
	}
	
	public void setNewIAPRecommendations( string displayName, int price, int amount, string texturePath, string id )
	{
		mDisplayName = ( mDisplayName != null ? displayName : string.Empty );
		// The price arrives in hundredths, so 499 becomes 4.99.
		mPrice = price / 100f;
		
		mHardCurrency = 0;
		mSoftCurrency = 0;
		// The key prefix decides which currency receives the amount. The checked cast throws
		// OverflowException for a negative amount.
		if ( displayName.StartsWith( "core:buck" ) )
		{
			mHardCurrency = checked( ( uint )amount );
		}
		else if ( displayName.StartsWith( "core:coin" ) )
		{
			mSoftCurrency = checked( ( uint )amount );
		}
		
		mDisplayTexturePath = ( texturePath != null ? texturePath : string.Empty );
		mId = ( id != null ? id.ToLower() : string.Empty );
		mPriceType = EPriceType.iap;
	}
	
	public void setNewSUBRecommendations( string displayName, string texturePath, string skuCode )
	{
		mDisplayName = string.Empty;
		mDisplayTexturePath = texturePath != null ? texturePath : string.Empty;
		mId = ( texturePath != null ? displayName : string.Empty );
		mPrice = 0f;
		mHardCurrency = 0;
		
		mPriceType = EPriceType.hard;
	}
	
	public uint softCurrency  { get { return mSoftCurrency; } }
	public uint hardCurrency  { get { return mHardCurrency; } }
	public uint energy        { get { return mEnergy; } }
	public string displayName { get { return GrUtils.getLocalizedString( mDisplayName ); } }
	public string displayTexturePath { get { return mDisplayTexturePath; } }
	
	public string displayPrice
	{
		get
		{
			if ( mPriceType == EPriceType.iap )
			{
				// An IAP item with no store price yet shows the offline text.
				if ( string.IsNullOrEmpty( mIapDisplayPrice ) )
				{
					return GrUtils.getLocalizedString( "core:generic_offline" );
				}
				else
				{
					return mIapDisplayPrice;
				}
			}
			else
			{
				return Globals.sCashCharacter + price.ToString();
			}
		}
	}
	
	public float price
	{
		get
		{
			if ( mSale != null )
			{
				// The sale is computed from the price truncated to whole units, so 4.99 is passed
				// as 4.
				return ( float )mSale.calculateNewPrice( (uint)mPrice );
			}
			return mPrice;
		}
		set
		{
			mPrice = value;
		}
	}
	
	public EPriceType priceType
	{
		get { return mPriceType; }
	}
	
	public uint discount
	{
		get { return ( mSale == null ? 0 : mSale.discount ); }
	}
	
	public bool isOnSale
	{
		// A sale with a discount of zero still goes through the price calculation, but it does not
		// count as on sale.
		get { return ( mSale != null && mSale.discount != 0 ); }
	}
	
	string mIap;
	string mDisplayName;
	string mDisplayTexturePath;
	float mPrice;
	uint mSoftCurrency;
	uint mHardCurrency;
	uint mEnergy;
	EPriceType mPriceType;
	
	StoreSale mSale = null;
	string mIapDisplayPrice = null;
}
