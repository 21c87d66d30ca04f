/*
 * Drives a store list entry for a weapon. It splits the store item's children into scope and
 * finish options. It fills the front panel with a DPS figure measured against the weapon in equip
 * slot 0, and fills the gun back panel with colour-coded stat lines, the current finish, a scope
 * zoom line and an upgrade button. refresh hooks refreshBackPanel and onListItemFocus into the
 * Store_ItemPannel, so the back panel is also rebuilt through that delegate. The current, next and
 * best scopes live in fields that updateScopeRefs recomputes; getGunStatString and the upgrade
 * popup read them, so updateScopeRefs must run first.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// List item for weapons in the store only.
/// </summary>
public class StoreListItemWeapon : StoreListItem
{
   	#region Private Members
	/// <summary>
	/// Cached inventory instance of this weapon, copied from mInventoryItem in refresh or looked up
	/// by fullId when still null; it stays null while the player does not own the gun.
	/// </summary>
	private InventoryItem	mWeaponItem		= null;
	/// <summary>
	/// Gun data for this item, fetched once by fullId and reused by refresh, refreshBackPanel and
	/// updateScopeRefs.
	/// </summary>
	private GrGunData		mWeaponData		= null;
	
	/// <summary>
	/// Scope children in the store item's child order; updateScopeRefs treats this order as the
	/// upgrade path, with the last entry as the best scope.
	/// </summary>
	private List<StoreItem>	mScopes			= new List<StoreItem>();
	/// <summary>
	/// Finish children in child order; the first entry is the fallback shown when no matching
	/// finish is equipped.
	/// </summary>
	private List<StoreItem> mFinishes		= new List<StoreItem>();
	/// <summary>
	/// Scope state rebuilt by updateScopeRefs: the equipped or default scope, the one after it in
	/// mScopes, and the last one in mScopes.
	/// </summary>
	private StoreItem		mCurrentScope	= null;
	private StoreItem		mNextScope		= null;
	private StoreItem		mBestScope		= null;
	#endregion // Private Members

	#region Constructor
	/// <summary>
	/// Sorts children by inventory type. Children that are neither Scope nor WeaponFinish are
	/// ignored, and an item with no children leaves both lists empty.
	/// </summary>
	public StoreListItemWeapon( UIStoreListItemContainer obj, StoreItemBase item ) : base( obj, item )
	{
		StoreItem storeItem = item as StoreItem;
		if (storeItem != null && storeItem.childCount > 0)
		{
			for (int i = 0; i < storeItem.childList.Count; ++i)
			{
				StoreItem childItem = storeItem.childList[ i ];
				if (childItem.inventoryType == InventoryItem.eType.Scope)
				{
					mScopes.Add( childItem );
				}
				else if (childItem.inventoryType == InventoryItem.eType.WeaponFinish)
				{
					mFinishes.Add( childItem );
				}
			}
		}
	}
	#endregion

	#region Public: General
	// Static, Const
	private static readonly string smStatNumberFormat	= "0.";
	private static readonly string smScopeTextDefault	= "1x";
	
	public override void
	refresh()
	{
		base.refresh();

		if (!shouldRefresh())
			return;

		// Overwritten on every refresh, so a weapon bought since the last refresh is picked up
		// here.
		mWeaponItem = mInventoryItem;
		if (mWeaponData == null)
			mWeaponData		= GrGunFactory.instance.getData( item.fullId );

		StoreItem storeItem = item as StoreItem;
		if (storeItem != null && obj != null)
		{	
			Store_ItemPannel storePanel = obj.GetComponent<Store_ItemPannel>();
			if (storePanel != null)
			{
				// Registers the info toggle under a key suffixed with the item's fullId, so each
				// list entry gets its own record even though every panel's button shares a name.
				GrOnScreenButtonInfo.instance.addButtonInfo( storePanel.infoToggleBtn.name + "_" + item.fullId, storePanel.infoToggleBtn.transform.position, 0f, 0f, storePanel.infoToggleBtn.gameObject );

				storePanel.onFocusChanged			= onListItemFocus;
				storePanel.backPanelSetupDelegate	= refreshBackPanel;

				// set middle stat as damage comparision stat
				EquipSlot weaponSlot	= Main.instance.playerProfile.inventoryManager.getEquipSlot( InventoryItem.eType.Weapon );
				InventoryItem currentWeaponInstance	= weaponSlot.getItem( 0 );
				if (currentWeaponInstance != null)
				{
					// getDPSString passes only the new gun's rounded-up DPS into the localized
					// format; the first format argument is an empty string.
					storePanel.setStatText( getDPSString( currentWeaponInstance.fullId, storeItem.fullId ) );

					// Fills the back panel immediately as well, since the delegate set above only
					// fires when the panel asks for setup.
					refreshBackPanel( storePanel.getBackPanel() );
				}
			}
		}




	}

	public static
	float	getDPS( string gunName )
	{
		// Damage per second is the default upgrade's damage divided by timePerShot. For example,
		// damage 30 and timePerShot 0.5 give 60. A missing gun, a missing default upgrade or a
		// timePerShot of zero or less gives 0.
		GrGunData gunData		= GrGunFactory.instance.getData( gunName );
		GrGunUpgrade gunUpgrade = gunData != null ? gunData.getDefaultUpgrade() : null;
		
		if (gunData != null && gunUpgrade != null && gunData.timePerShot > 0)
			return gunUpgrade.damage / gunData.timePerShot;
		
		return 0f;
	}

	public static
	string	getDPSString( string currentGun, string newGun )
	{
		// Mathf.Ceil rounds up before display, so 59.2 becomes 60.
		float dps_current	= Mathf.Ceil(getDPS( currentGun ));
		float dps_new		= Mathf.Ceil(getDPS( newGun ));

		float diff			= dps_new - dps_current;

		string formatStr	= GrUtils.getLocalizedString( "store:itemlist_weapon_dps" );
		return string.Format( formatStr, string.Empty, dps_new );
	}
	
	public string
	getGunStatString( string currentGun, string newGun )
	{
		GrGunData currentGunData		= GrGunFactory.instance.getData( currentGun );
		GrDebug.assert( null != currentGunData, "Cannot find gun '"+currentGun+"'." );
		GrGunUpgrade currentGunUpgrade	= currentGunData != null ? currentGunData.getDefaultUpgrade() : null;
				
		GrGunData gunData		= GrGunFactory.instance.getData( newGun );
		GrDebug.assert( null != gunData, "Cannot find gun "+newGun+"." );
		GrGunUpgrade gunUpgrade = gunData != null ? gunData.getDefaultUpgrade() : null;
		
		// Returns an empty string when either gun or its default upgrade is missing; the asserts
		// above only report it.
		if (currentGunData == null || currentGunUpgrade == null || gunData == null || gunUpgrade == null)
			return string.Empty;

		float rateOfFire_new	= 1.0f / gunData.timePerShot;
		float rateOfFire_cur	= 1.0f / currentGunData.timePerShot;
		
		// Builds the stat lines in a fixed order: damage, accuracy scaled by 10, reload time,
		// shots per second (1 / timePerShot) and bullet count. Each line shows the new gun's
		// value, coloured by how it compares with the current gun. Reload passes invert true
		// because a shorter reload counts as better.
		List< StatDiff >	statDiff	= new List< StatDiff >();
		statDiff.Add( new StatDiff( (float)gunUpgrade.damage, 	(float)currentGunUpgrade.damage ) );
		statDiff.Add( new StatDiff( gunUpgrade.accuracy * 10f,	currentGunUpgrade.accuracy * 10f ) );
		statDiff.Add( new StatDiff( gunData.reloadTime, 		currentGunData.reloadTime, true ) );
		statDiff.Add( new StatDiff( rateOfFire_new,				rateOfFire_cur ) );
		statDiff.Add( new StatDiff( (float)gunData.bulletCount,	(float)currentGunData.bulletCount ) );

		string statString	= string.Empty;
		foreach (StatDiff diff in statDiff)
		{
			statString += (diff.getString() + '\n');
		}

		string colorHead = Color.white.ToString();
		string textFormat = GrUtils.getLocalizedString("store:listitem_scope_compare");

		// Appends a white line comparing the zoom of the current scope with the best scope. Both
		// come from fields that updateScopeRefs sets, so they are null or stale unless it ran
		// first.
		statString = statString + colorHead + string.Format(textFormat, GuiStoreUtils.getScopeZoom(getCurrentScope()), GuiStoreUtils.getScopeZoom(getBestScope()));
		return statString;
	}

	public static
	bool getGunStatDiff( string currentGun, string newGun, out float dmg, out float acc, out float cap )
	{
		GrGunData cdata			= GrGunFactory.instance.getData( currentGun );
		GrGunUpgrade cupg		= cdata != null ? cdata.getDefaultUpgrade() : null;
		
		GrGunData gdata			= GrGunFactory.instance.getData( newGun );
		GrGunUpgrade gupg		= gdata != null ? gdata.getDefaultUpgrade() : null;
		
		// Out values are zeroed before the early return, so callers get 0 for every stat when the
		// method returns false.
		dmg = acc = cap = 0;
		
		if (cdata == null || cupg == null || gdata == null || gupg == null)
			return false;

		// Raw differences, new minus current. Unlike getGunStatString, accuracy is not scaled by
		// 10 here.
		dmg		= gupg.damage - cupg.damage;
		acc		= gupg.accuracy - cupg.accuracy;
		cap		= gdata.bulletCount - cdata.bulletCount;
		
		return true;
	}

	/// <summary>
	/// Returns the internal list itself, so changes made by a caller affect this item.
	/// </summary>
	public List<StoreItem>	getFinishes()
	{
		return mFinishes;
	}

	public StoreItem
	getCurrentScope()
	{
		return mCurrentScope;
	}

	public StoreItem
	getUpgradeScope()
	{
		return mNextScope;
	}

	public StoreItem
	getBestScope()
	{
		return mBestScope;
	}
	#endregion

	#region Public: Delegates
	public delegate void OpenPopup( StoreItem storeItem );
	public delegate void OpenListPopup( StoreItem parentItem, List< StoreItem > storeItems );
	#endregion // Public: Delegates
	
	#region Public: Event
	/// <summary>
	/// Recomputes scope refs so the upgrade popup reads the current, next and best scopes as they
	/// are now.
	/// </summary>
	public void
	onShowUpgradePopup()
	{
		updateScopeRefs();
	}
	#endregion

	#region Private: Helpers
	#region List item color coding
	/// <summary>
	/// Colour from the sign alone: positive is green, negative is red and zero is white.
	/// </summary>
	protected static
	Color	getStatColor( float stat )
	{
		if (stat > 0)
			return Color.green;
		else if (stat < 0)
			return Color.red;

		return Color.white;
	}
	#endregion
	
	#region Summary stat
	/// <summary>
	/// One coloured stat line. The value shown is statA, the new gun, and the colour comes from
	/// statA - statB, negated when invert is set. For example, reload 2.0 against 2.5 gives -0.5,
	/// inverted to 0.5, which is green. Equal values stay white.
	/// </summary>
	private class StatDiff
	{
		private float	mValue;
		private bool	mInvert;
		
		private Color	mColor 			= Color.white;
		
		public StatDiff( float statA, float statB, bool invert )
		{
			mInvert = invert;
			mValue	= statA;
			float	diff	= statA - statB;
			if (mInvert)
				diff *= -1;
				
			if (diff > 0)	mColor = Color.green;
			if (diff < 0)	mColor = Color.red;
		}
		
		public StatDiff( float statA, float statB )
		: this( statA, statB, false )
		{
		}
		
		public
		string	getString()
		{
			// The colour's ToString text is prefixed to the value, which the "0." format rounds to
			// a whole number; for example, accuracy 0.72 scaled to 7.2 shows as 7.
			return mColor + mValue.ToString( smStatNumberFormat );
		}
	}
	#endregion
	
	#region Backpanel Refresh
	/// <summary>
	/// Only gun back panels are handled; any other panel type returns untouched.
	/// </summary>
	protected void
	refreshBackPanel( Store_BackInfoPanel backPanel )
	{
		Store_BackInfoPanelGun gunPanel		= backPanel as Store_BackInfoPanelGun;
		if (gunPanel == null)
			return;

		if (mWeaponItem == null)
		{
			mWeaponItem 	= Main.instance.playerProfile.inventoryManager.getItem( item.fullId );
		}

		if (mWeaponData == null)
		{
			mWeaponData		= GrGunFactory.instance.getData( item.fullId );
		}
		

		// Must run before getGunStatString below, which reads the current and best scope fields.
		updateScopeRefs();
		
		StoreItem storeItem	= item as StoreItem;
		backPanel.descField.Text	= storeItem.description;

		// stats
		EquipSlot weaponSlot	= Main.instance.playerProfile.inventoryManager.getEquipSlot( InventoryItem.eType.Weapon );
		InventoryItem currentWeaponInstance	= weaponSlot.getItem( 0 );
		if (currentWeaponInstance != null)
		{
			if (null != gunPanel.statValuesField && currentWeaponInstance != null)
			{
				gunPanel.statValuesField.Text	= getGunStatString( currentWeaponInstance.fullId, storeItem.fullId );
			}

			if (null != gunPanel.finishValue)
			{
				// show current finish
				StoreItem finish = null;
				if (mInventoryItem != null)
				{
					// Finds the store entry of the finish equipped in slot 0 by matching fullId
					// against mFinishes; if several match, the last one wins.
					InventoryItem currentFinish = mInventoryItem.getEquippedItem( InventoryItem.eType.WeaponFinish, 0 );
					if (currentFinish != null)
					{
						foreach(StoreItem finishStoreItem in mFinishes)
						{
							if (finishStoreItem.fullId == currentFinish.fullId)
								finish = finishStoreItem;
						}
					}
				}

				// default? show first item
				if (finish == null && mFinishes.Count > 0)
				{
					finish = mFinishes[0];
				}

				if (finish != null)
					gunPanel.finishValue.Text = finish.displayName;
			}
		}

		// upgrade button info
		if (mInventoryItem == null)
		{
			// Hidden when the player does not own the weapon, since upgrades apply to an owned
			// instance.
			gunPanel.UpgradeButton.gameObject.SetActiveRecursively( false );
		}
		else
		{
			gunPanel.UpgradeButton.gameObject.SetActiveRecursively( true );
			gunPanel.UpgradeButton.Text	= GrUtils.getLocalizedString( "core:generic_upgrade" );
			gunPanel.UpgradeButton.setDelegate( onUpgradeButtonPressed, item.fullId );

			// disable upgrade button
			if (mScopes.Count < 2 && mFinishes.Count < 2)
			{
				gunPanel.UpgradeButton.Text = GrUtils.getLocalizedString( "core:tag_notavailable" );
				gunPanel.UpgradeButton.SetControlState( UI.UIButton.CONTROL_STATE.NEW_UNAVAILABLE );
			}
		}

		// add button info
		UIButton upgradeBtn = gunPanel.UpgradeButton;
		GrOnScreenButtonInfo.instance.addButtonInfo( upgradeBtn.name,
													  upgradeBtn.transform.position,
													  upgradeBtn.width,
													  upgradeBtn.height,
													  upgradeBtn.gameObject );

	}

	protected void
	onUpgradeButtonPressed( UIButton button, string param )
	{
		// Records which button opened the popup before the popup is shown.
		GrOnScreenButtonInfo.instance.ButtonName = button.name;
		Main.instance.purchaseManager.showWeaponUpgradePopup( this );
	}

	protected override void setupStoreItemPanelEquipButtons( Store_ItemPannel panel, StoreItem storeItem)
	{
		panel.setButtonType(Store_ItemPannel.ButtonType.Equip) ;
		
		// Walks the buttons from last to first, and buttonIndex reverses the order back. With 3
		// buttons, array element 2 becomes slot index 0 and is labelled with 1. The slot the
		// weapon already occupies is made unavailable.
		for(int i = panel.actionButtons.Length - 1; i >= 0 ; --i)
		{
			UIButton button = panel.actionButtons[i];
			int buttonIndex = panel.actionButtons.Length - 1 - i;
			
			button.controlId		= getEquipItemControlId();
			button.controlIdArgument = getEquipItemControlIdArg( buttonIndex );

			
			if ( mInventoryItem.getEquipSlotIndex() == buttonIndex )
			{
				button.SetControlState( UIButton.CONTROL_STATE.NEW_UNAVAILABLE );
			}
			else
				button.SetControlState( UIButton.CONTROL_STATE.NEW_ACTIVE );

			button.Text		= string.Format( GrUtils.getLocalizedString( "core:button_slotX" ), buttonIndex + 1);
		}
	}
	#endregion
	
	/// <summary>
	/// With no scopes it returns before the reset below, so the previous scope fields are kept.
	/// </summary>
	private void	updateScopeRefs()
	{
		if (mScopes.Count == 0)
			return;

		if (mWeaponItem == null)
		{
			mWeaponItem 	= Main.instance.playerProfile.inventoryManager.getItem( item.fullId );
			// Also stores the lookup in mInventoryItem, so later owned checks in refreshBackPanel
			// see the weapon.
			mInventoryItem	= mWeaponItem;
		}

		if (mWeaponData == null)
		{
			mWeaponData		= GrGunFactory.instance.getData( item.fullId );
		}
		
		// setup model
		mCurrentScope	= null;
		mNextScope		= null;
		mBestScope		= null;
		if (mInventoryItem != null)
		{
			// equipped scope
			InventoryItem invItem = mInventoryItem.getEquippedItem( InventoryItem.eType.Scope, 0 );
			if (invItem != null)
			{
				mCurrentScope = Main.instance.purchaseManager.storeItemManager.getItemById( invItem.fullId );
			}
		}

		// default scope if no scope is equipped
		if (mCurrentScope == null && mWeaponData != null && !string.IsNullOrEmpty( mWeaponData.defaultScope ))
		{
			mCurrentScope = Main.instance.purchaseManager.storeItemManager.getItemById( mWeaponData.defaultScope );
		}

		// determine scope upgrade
		int curScopeIndex = -1;
		if (mCurrentScope != null)
		{
			for (int i = 0; i < mScopes.Count; ++i)
			{
				if (mScopes[i].fullId == mCurrentScope.fullId)
				{
					curScopeIndex = i;
					break;
				}
			}
		}

		// get next scope
		if (curScopeIndex < mScopes.Count - 1)
		{
			mNextScope = mScopes[ curScopeIndex + 1 ];
		}

		// best scope
		mBestScope = mScopes[ mScopes.Count - 1 ];
	}
	#endregion
}
