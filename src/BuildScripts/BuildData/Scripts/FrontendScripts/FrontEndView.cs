/*
 * Base class for front-end screens. FrontEnd calls setManagers, then create, then update on each
 * frame, and destroy when it switches screens. Most members are empty hooks for subclasses.
 * onApplicationEnterForeground forwards to refresh, and isPopupBusy reports whether the private
 * mPopup is set.
 */
using UnityEngine;

public abstract class FrontEndView
{
	protected GameObject mGuiRoot;
	protected ListItemPoolManager mListItemPoolManager;
	protected Store_MainGUIO mFEIO;
	private PopupBase mPopup;
	
	public FrontEndView()
	{
	}
	
	~FrontEndView()
	{
	}
	
	/// <summary>
	/// Subclasses that override this should call it so that mGuiRoot and mFEIO are set.
	/// </summary>
	public virtual void create(GameObject guiRoot, Store_MainGUIO fe)
	{
		mGuiRoot = guiRoot;
		this.mFEIO = fe;
	}
	
	public Store_MainGUIO feio
	{
		get
		{
			return mFEIO;
		}
	}
	
	public virtual void setManagers(ListItemPoolManager listItemManager)
	{
		mListItemPoolManager = listItemManager;
	}

	public virtual void update(float deltaTime)
	{
	}
	
	public virtual void destroy()
	{
	}
	
	public virtual void scrollToTargetItem(string targetname)
	{
		
	}
	
	public virtual void activateFrontEndButton(string buttonname, string scrollTargetName)
	{
		
	}
	
	/// <summary>
	/// The default reports NORMAL for any button.
	/// </summary>
	public virtual UIButton.CONTROL_STATE getStateOfButton(string buttonname, string scrollTargetName)
	{
		return UIButton.CONTROL_STATE.NORMAL;
	}
	
	public virtual void onApplicationEnterForeground()
	{
		refresh();
	}
	
	public virtual void refresh()
	{
		
	}
	
	public virtual bool isPopupBusy()
	{
		return mPopup != null;
	}
	
	public virtual void dismissPopup()
	{
		
	}
}
