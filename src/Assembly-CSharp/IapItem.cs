/// <summary>
/// Holds one in-app purchase product: its id and type are fixed at construction, while the display
/// title, description, localized price string and numeric original price stay at placeholder values
/// until setProductInfo supplies them.
/// </summary>
public class IapItem
{
	// Class definitions
	public enum eType
	{
		Invalid,
		Currency,
		Pack
	}
	
	// Constructors
	public IapItem( string id, eType type )
	{
		mId					= id;
		mType				= type;
		
		// Strings start empty rather than null, so the getters can be read safely before any
		// product info arrives.
		mPrice				= string.Empty;
		mTitle				= string.Empty;
		mDescription		= string.Empty;
		
		// Until setProductInfo runs, the original price reads as 0 with a "$" symbol.
		mOriginalCurrencySymbol	= "$";
		mOriginalPrice			= 0.0f;
	}

	~IapItem()
	{
	}	
	
	// Functions
	public void setProductInfo( string title, string desc, string price, string currenySymbol, float originalPrice )
	{
		mTitle			= title;
		mDescription	= desc;
		mPrice			= price;
		mOriginalCurrencySymbol	= currenySymbol;
		mOriginalPrice	= originalPrice;
	}
	
	// Attributes
	public string id
	{
		get { return mId; }
	}
	
	public string title
	{
		get { return mTitle; }
	}
	
	public string description
	{
		get { return mDescription; }
	}
	
	public string price
	{
		get { return mPrice; }
	}
	
	public float originalPrice
	{
		get { return mOriginalPrice; }
	}
	
	public string originalCurrencySymbol
	{
		get { return mOriginalCurrencySymbol; }
	}
	
	// Members
	private string	mId;
	private eType	mType;
	private string	mTitle;
	private string	mDescription;
	private string	mPrice;
	private string	mOriginalCurrencySymbol;
	private float	mOriginalPrice;
}
