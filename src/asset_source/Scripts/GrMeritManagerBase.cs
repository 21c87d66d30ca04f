/*
 * Keeps, for one merit type, the player's merits keyed by merit name, and forwards save,
 * completion-detail and achievement-posting calls to each of them. GrMeritsManager creates one
 * instance per type, empties it with clearPreviousInfo before a reload, fills it through
 * addToList, and reads it back through saveMeritManager and getStatusOfMerit.
 */
using UnityEngine;
using System.Collections.Generic;

public class GrMeritManagerBase
{
	protected GrMeritsManager.MeritType mMeritManagerType;
	
	protected Dictionary<string, GrMerits> mCompletedMeritsList;
	
	protected string mStatusOutput = string.Empty;
	
	public GrMeritManagerBase(GrMeritsManager.MeritType type)
	{
		mMeritManagerType = type;
		
		mCompletedMeritsList = new Dictionary< string, GrMerits >();
	}
	
	/// <summary>
	/// Does nothing here; GrMeritsManager.updatePlayerMerit calls it just before
	/// getCompletionDetail.
	/// </summary>
	public virtual void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, 
		InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
	{

	}

	/**
	 * Build the save string for all merits held by this manager.
	 *
	 * @return The concatenated save data of every merit.
	 */
	public string saveMeritManager()
	{
		string output = string.Empty;
		
		foreach (KeyValuePair< string, GrMerits > pair in mCompletedMeritsList)
		{
			output += pair.Value.saveMerit();
		}
		
		return output;
	}
	
	public void getCompletionDetail(int count)
	{
		// Clears this manager's status text, but each merit's detail call appends to that merit's
		// own status text, not to this field.
		mStatusOutput = string.Empty;
		
		foreach (KeyValuePair< string, GrMerits > pair in mCompletedMeritsList)
		{
			pair.Value.getMeritCompletionDetail(count);
		}
	}
	
	public void postPercentageOfAchievement(bool forceUpdate)
	{
		foreach (KeyValuePair< string, GrMerits > pair in mCompletedMeritsList)
		{
			pair.Value.postPercentageOfAchievement(forceUpdate);
		}
	}
	
	public void clearPreviousInfo()
	{
		if (mCompletedMeritsList != null)
		{
			mCompletedMeritsList.Clear();
		}
	}
	
	public void addToList(GrMerits temp, string MeritName)
	{
		// First entry wins: a merit whose name is already stored is dropped.
		if (!mCompletedMeritsList.ContainsKey(MeritName))
		{
			mCompletedMeritsList.Add(MeritName, temp); 
		}
	}
	
	public int totalCompletedMerits()
	{
		return mCompletedMeritsList.Count;
	}
	
	public bool getStatusOfMerit(string meritName)
	{
		if (mCompletedMeritsList.ContainsKey(meritName))
		{
			return mCompletedMeritsList[meritName].MeritFinished;
		}

		return false;
	}
}
