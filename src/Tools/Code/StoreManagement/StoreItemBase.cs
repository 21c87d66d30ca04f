/*
 * Holds the identity fields that every store entry shares, read from an XML node, and builds
 * hierarchical ids by walking the parent chain. fullId joins ancestor ids with '|' from the root
 * down, so a parent rifle and child scope give rifle|scope. purchaseId falls back to fullId when
 * purchase_id is missing or empty.
 */
using System.Xml;

public class StoreItemBase
{
	
	public StoreItemBase(XmlNode node)
	{
		mParent							= null;
        mId                             = GrXml.getString(node, "id");
		mPurchaseId						= GrXml.getString(node, "purchase_id");
		// hud_index defaults to -1 when absent.
		mHudIndex						= GrXml.getInt(node, "hud_index", -1);
		mIsSectionHeader				= node.Name == "header";
	}
	
	~StoreItemBase()
	{
	}

	public string id
	{
		get { return mId; }
	}
	
	public string fullId
	{
		get
		{
			string full					= mId;
			StoreItemBase parent		= mParent;
			while (parent != null)
			{
				full					= parent.mId + "|" + full;
				parent					= parent.mParent;
			}
			return full;
		}
	}
	
	public string purchaseId
	{
		get { return string.IsNullOrEmpty(mPurchaseId) ? fullId : mPurchaseId; }
	}
		
	public StoreItemBase parent
	{
		get { return mParent; }
	}

	public int hudIndex
	{
		get { return mHudIndex; }
	}
	
	public bool isSectionHeader
	{
		get { return mIsSectionHeader; }
	}
	
	protected StoreItemBase			mParent;
	
	protected string				mId;
	protected string				mPurchaseId;
	protected int					mHudIndex;
	protected bool					mIsSectionHeader;
}
