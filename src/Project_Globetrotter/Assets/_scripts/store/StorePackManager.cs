/*
 * Owns every store pack. It builds them from XML and profile collections, indexes them by id in a
 * dictionary, and keeps them in a list in insertion order for scans. The scans pick the first
 * valid pack, the valid pack nearest expiry, or all valid packs. It refreshes store prices for all
 * packs, and it blocks the single-pack queries while the tutorial is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StorePackManager
{
	#region Members
	private Dictionary<string, StorePack> mDict;
	private List<StorePack> mList;
	private string mPurchasingPack;
	
	#endregion
			
	#region Constructor/Destructor
	public StorePackManager ()
	{
		mDict = new Dictionary<string, StorePack>();
		mList = new List<StorePack>();
	}
	
	~StorePackManager ()
	{
	}
	#endregion // Constructor

	#region Public: General
		#region Getters and Setters
		public string purchasingPack
		{
			get { return mPurchasingPack; }
			set { mPurchasingPack = value; }
		}
		#endregion // Getters and Setters
	
		#region Member Methods
		/// <summary>
		/// Clears existing packs first, so calling init again replaces rather than merges them.
		/// </summary>
		public void init(StorePackXmlDataCollection xmlData, StorePackProfileDataCollection profileData)
		{
			clear();
			
			List<string> allXmlDataPackIds = xmlData.getPackIdList();
			foreach(string id in allXmlDataPackIds)
			{
				add(xmlData.get(id), profileData.get(id));
			}
		}

		public StorePack getPack(string id)
		{
			StorePack retVal;
			if(!mDict.TryGetValue(id, out retVal))
			{
			    return null;
			}
			return retVal;
		}
		
		/// <summary>
		/// Matches case-insensitively and keeps scanning, so the last match in the list wins.
		/// </summary>
		public StorePack getItemByPurchaseId(string id)
		{
			StorePack retVal = null;
			for(int i = 0; i<mList.Count; ++i)
			{
				StorePack item = mList[i];
				if (id.ToLower() == item.purchaseId.ToLower())
				{
					retVal = item;
				}
			}
			
			return retVal;
		}

		/// <summary>
		/// Unlike getItemByPurchaseId, this matches exact case and returns the first match.
		/// </summary>
		public StorePack getPackByIap(string iapId)
		{
			foreach(StorePack pack in mList)
			{
				if(pack.purchaseId == iapId)
				{
					return pack;
				}
			}
			
			return null;
		}

		public StorePack getValidItem(bool checkRepeatDelay)
		{
			return getValidItem(checkRepeatDelay, true);
		}

		public StorePack getValidItem(bool checkRepeatDelay, bool allowPreviouslySeen)
		{
			if(canShowValidItem())
			{
				for(int i=0;i<mList.Count;++i)
				{
					StorePack item = mList[i];
					
					// check the back channel conditions as well
					if(!item.hasBeenDisplayed || allowPreviouslySeen)
					{
						if(item.isValid(checkRepeatDelay))
						{
							return item;
						}
					}
				}
			}
			
			return null;
		}

		// returns the packs that will expire first
		public StorePack getValidItemNearestExpiration(bool checkRepeatDelay)
		{
			StorePack retVal = null;
			if(canShowValidItem())
			{
				for(int i=0;i<mList.Count;++i)
				{
					StorePack item = mList[i];
					
					if(item.ticksLeft > 0)
					{
						// isValid runs only for a pack that would beat the current best, and on
						// equal times the earlier pack is kept.
						if(retVal == null || item.ticksLeft < retVal.ticksLeft)
						{
							// check the back channel conditions as well
							if(item.isValid(checkRepeatDelay))
							{
								retVal = item;
							}
						}
					}
				}
			}
			
			return retVal;
		}

		// returns all packs that are not expired and valid
		public List<StorePack> getAllValidItems(bool checkRepeatDelay)
		{
			List<StorePack> returnPacks = new List<StorePack>();
			// Does not consult canShowValidItem, so it also returns packs during the tutorial.
			for(int i=0;i<mList.Count;++i)
			{
				StorePack item = mList[i];
				
				if(item.ticksLeft > 0)
				{
					if(item.isValid(checkRepeatDelay))
					{
						returnPacks.Add(item);
					}
				}
			}
			
			return returnPacks;
		}

		public bool canShowValidItem()
		{
			if(GrTutorialManager.instance.active)
				return false;

			return true;
		}

		public void applyOnlineInformations() 
		{
			foreach(StorePack pack in mList)
			{
				pack.pollPriceIapData();
			}
		}
		#endregion // Member Methods
		
		#endregion // PUBLIC

		#region Private: Helpers
			private void add(StorePackXmlData xmlData, StorePackProfileData profileData)
			{
				// A duplicate id is logged and dropped, so the first definition is kept.
				if (mDict.ContainsKey(xmlData.id))
				{
					GrDebug.error("Duplicate StorePack id: "+xmlData.id);
					return;
				}
				
				StorePack newItem = new StorePack(xmlData, profileData);
				mDict[xmlData.id] = newItem;
				mList.Add(newItem);
				addMessage(string.Format("Added Pack {0}.", newItem.id));
			}
			
			private void clear()
			{
				mDict.Clear();
				mList.Clear();
			}

			private void addMessage( string message )
			{
				GrConsole console = GrConsole.instance;
				console.addMessage( GrConsole.eType.Message, "Pack Manager: " + message );
			}
		#endregion
	}
