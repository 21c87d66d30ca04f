/*
 * Builds a challenge group's definition from XML. The constructor stores the header values passed
 * in, then walks the children of the node's "challengeGroup" element. Each entry's "type" text
 * picks a merit reader singleton, and its "name" text is looked up in that reader. Entries whose
 * merit is not found are logged and skipped, so TotalChallenges can be smaller than the number of
 * XML entries. getChallengeData later resolves a stored merit again by type and name. Reward is a
 * nested pair of a reward kind and a quantity.
 */
using System.Collections.Generic;
using System.Xml;

public class GrChallengeGroupData
{
	private List<GrMerits> mChallenges;
	private string mName;
	private string mTrophyName;

	/// <summary>
	/// Only ever set to false here, and no member of this class changes it afterwards.
	/// </summary>
	private bool mChallengeGroupCompleted;

	private List<Reward> mRewards;
	private int mTargetCount;
	
	public GrChallengeGroupData()
	{
		mChallenges = new List<GrMerits>();
		mChallengeGroupCompleted = false;
	}
	
	public GrChallengeGroupData(XmlNode node, string name, string trophyName, List<Reward> rewards, int targetCount)
	{
		mChallenges = new List<GrMerits>();
		mChallengeGroupCompleted = false;
		mName = name;
		mTrophyName = trophyName;
		mRewards = rewards;
		mTargetCount = targetCount;
		initializeChallengeGroup(node);
	}
	
	/// <summary>
	/// Expects node to have a "challengeGroup" child element whose children each contain "type" and
	/// "name" elements. A node with no children yields an empty group.
	/// </summary>
	public void initializeChallengeGroup(XmlNode node)
	{
		if (node.HasChildNodes)
		{
			for (XmlNode nd = node["challengeGroup"].FirstChild; nd != null; nd = nd.NextSibling)
			{
				GrMeritsManager.MeritType tempType;
				// The type text decides which reader is asked. A type that matches none of the six
				// branches below adds nothing and logs nothing.
				GrUtils.stringToEnum(nd["type"].InnerXml, out tempType);
				string mname = nd["name"].InnerXml;
				// The six checks are separate ifs, but tempType holds a single value, so at most
				// one branch runs for each entry.
				if (tempType == GrMeritsManager.MeritType.KillCount)
				{
					GrMerits merit = GrSingleton<GrKillCountMeritXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						// The name is joined to the message with no separator. For example,
						// "Ninja" gives "NinjaMissing in KillCountMeits.xml".
						GrDebug.error(mname+"Missing in KillCountMeits.xml");
					}
				}
				
				if (tempType == GrMeritsManager.MeritType.MissionCompletion)
				{
					GrMerits merit = GrSingleton<GrMissionCompletionXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						GrDebug.error(mname+"Missing in MissionCompletionMerit.xml");
					}
				}

				if (tempType == GrMeritsManager.MeritType.PlayerLevel)
				{
					GrMerits merit = GrSingleton<GrPlayerLevelMeritXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						GrDebug.error(mname+"Missing in PlayerLevelMerit.xml");
					}
				}
				
				if (tempType == GrMeritsManager.MeritType.WeaponPurchase)
				{
					GrMerits merit = GrSingleton<GrPurchaseCategoryXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						GrDebug.error(mname+"Missing in PurchaseCategoryMerit.xml");
					}
				}
				
				if (tempType == GrMeritsManager.MeritType.PickUp)
				{
					GrMerits merit = GrSingleton<GrPickUpMeritsXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						GrDebug.error(mname+"Missing in PickUpMerit.xml");
					}
				}
				
				if (tempType == GrMeritsManager.MeritType.Consumable)
				{
					GrMerits merit = GrSingleton<GrConsumableMeritXMLReader>.instance.getMerit(mname);
					if (merit != null) {
						mChallenges.Add(merit);
					} else {
						GrDebug.error(mname+"Missing in ConsumableMerit.xml");
					}
					
				}
			}
		}		
	}

	public int TargetCount
	{
		get { return mTargetCount; }
	}

	public string GroupName
	{
		get { return mName; }
	}

	public string TrophyName
	{
		get { return mTrophyName; }
	}

	public bool ChallengeGroupCompleted
	{
		get { return mChallengeGroupCompleted; }
	}

	public int TotalChallenges
	{
		get { return mChallenges.Count; }
	}

	public List<Reward> Rewards
	{
		get { return mRewards; }
	}

	/// <summary>
	/// id indexes the stored list. The stored merit's MeritType chooses the reader, and its
	/// MeritName is looked up again, so the result is whatever that reader returns now. If the type
	/// matches no branch, null is returned.
	/// </summary>
	public GrMerits getChallengeData(int id)
	{
		GrMerits merit=null;
		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.KillCount)
		{
			merit = GrSingleton<GrKillCountMeritXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}
		
		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.MissionCompletion)
		{
			merit = GrSingleton<GrMissionCompletionXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}
		
		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.PickUp)
		{
			merit = GrSingleton<GrPickUpMeritsXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}

		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.PlayerLevel)
		{
			merit = GrSingleton<GrPlayerLevelMeritXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}
		
		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.WeaponPurchase)
		{
			merit = GrSingleton<GrPurchaseCategoryXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}

		if (mChallenges[id].MeritType == GrMeritsManager.MeritType.Consumable)
		{
			merit = GrSingleton<GrConsumableMeritXMLReader>.instance.getMerit(mChallenges[id].MeritName);
		}
		return merit;
	}

	public class Reward
	{
		public Type mType;
		/// <summary>
		/// The default of 1 never survives construction, because the only constructor assigns the
		/// quantity passed in.
		/// </summary>
		public int mQuantity = 1;
		
		public Reward(Type type, int quantity)
		{
			mType = type;
			mQuantity = quantity;
		}
		
		public enum Type
		{
			Trophy,
			Cash,
			Gold,
			XP,
			/// <summary>
			/// Count comes after the four real kinds, so its value is 4, which is the number of
			/// kinds before it.
			/// </summary>
			Count
		}
	}
}
