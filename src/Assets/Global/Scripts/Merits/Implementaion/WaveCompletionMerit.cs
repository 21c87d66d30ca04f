/*
 * Tracks a merit that completes after a target number of waves on a named mission, or on any
 * mission when the target name is "any". The wave manager increments CurrentWaveCount.
 * getMeritCompletionDetail then checks the target, marks the merit finished, queues a localized
 * notification and saves through the merits manager. saveMerit writes progress as an XML fragment
 * that loadFromPlayerProfile reads back.
 */
using System.Xml;

public class GrWaveCompletionMerit : GrMerits
{
	private int								mTargetWaveCount;
	private int								mCurrentWaveCount;
	private string							mTargetLevelName;
	private string							mOnFinishDesc;
	private string							mUnlockedLevelName;
	
	public			GrWaveCompletionMerit() : base()
	{
			
	}
	
	public			GrWaveCompletionMerit(bool finalMerit): base(finalMerit)
	{
		mMeritType = GrMeritsManager.MeritType.WaveCompletion;
	}
	
	public override void loadFromPlayerProfile(System.Xml.XmlNode node)
	{
		base.loadFromPlayerProfile(node);	
		int waveCount;
		// A non-numeric count parses as 0, and a loaded count is kept only for a finished merit,
		// so unfinished progress restarts at 0 after loading.
		int.TryParse(node["target_Waves_completed"].InnerXml, out waveCount );
		CurrentWaveCount = waveCount;
		if(!MeritFinished)
		{	
			CurrentWaveCount = 0;
		}
	}
	
  	public bool getValidTarget()
	{
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		if( mission == null ) { return false; }

		string missionName = mission.mission.rule.getRuleName();
				
		// Names compare case-insensitively, and "Any" in any casing matches every mission.
		if( TargetLevelName.ToLower() == "any" || TargetLevelName.ToLower() == missionName.ToLower() )
		{
			return true;
		}
		return false;
	}
	
	public bool getTargetAchieved()
	{
		GrInGameMission mission = Main.instance.playerProfile.currentMission;
		if( mission == null ) { return false; }

		string missionName = mission.mission.rule.getRuleName();
		
		// For example, with a target of 3 waves a count of 3 on the named mission returns true,
		// while a count of 2, or another mission, returns false.
		if(CurrentWaveCount >= TargetWaveCount)
		{
			if( TargetLevelName.ToLower() == "any" || TargetLevelName.ToLower() == missionName.ToLower() )
			{
				return true;
			}
		}
		return false;
	}
	public override string saveMerit()
	{
		string merit = string.Empty;								
		merit += "\n\t<merit>";
		merit += "\n\t\t<type>";
		merit +=MeritType.ToString();
		merit += "</type>";
		merit += "\n\t\t<name>";
		merit += MeritName; 
		merit += "</name>";
		merit += "\n\t\t<target_Waves_completed>";
		// The count goes into the same element that loadFromPlayerProfile reads, and the finished
		// flag is written as True or False.
		merit += CurrentWaveCount; 
		merit += "</target_Waves_completed>";
		merit += "\n\t\t<achieved>";	
		merit += MeritFinished; 
		merit += "</achieved>";		
		merit += "\n\t</merit>";
		return merit;								
	}
	
	public override void getMeritCompletionDetail(int count)
	{
		mStatusOutput = string.Empty;
		
		// Fires once: MeritFinished is set first, so later calls skip the notification and the
		// save; count is not used.
		if(getTargetAchieved() && MeritFinished == false)
		{
			MeritFinished = true;
			string notification = string.Empty;
		
			notification += GrUtils.getLocalizedString(OnFinishDesc);
		
			GrSingleton<GrNotificationSystem>.instance.addNotification(notification,
		    GrUtils.getLocalizedString("ach:Unlocked_Header"), string.Empty);
			GrSingleton<GrMeritsManager>.instance.save();
		}
	}
	
	public override void postPercentageOfAchievement(bool forceUpdate)
	{
		if(forceUpdate || MeritFinished)
		{
			// Progress is all or nothing, 100 when finished and 0 otherwise, and it is reported
			// only when the merit is finished or forceUpdate is set.
			PercentageOfCompletion = MeritFinished ? 100 : 0;
			GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
		}
	}
	
	public int								TargetWaveCount{ get{return mTargetWaveCount;}set{ mTargetWaveCount = value;}}
	public int								CurrentWaveCount{ get{return mCurrentWaveCount;}set{ mCurrentWaveCount = value;}}
	public string							TargetLevelName{ get{return mTargetLevelName;}set{ mTargetLevelName = value;}}
	public string							OnFinishDesc{ get{return mOnFinishDesc;}set{mOnFinishDesc = value;}}
	public string							unlockedLevelName{ get{return mUnlockedLevelName;}set{mUnlockedLevelName = value;}}
	
	/// <summary>
	/// Clears the progress and the completed and modified flags; targets and names stay as loaded.
	/// </summary>
	public void resetWaveCompletionMerit()
	{
		mCurrentWaveCount		= 0;
		mMeritCompleted			= false;
		mMeritModified			= false;
	}
	
	public override string	getInfoProgress()
	{
		return buildProgressString(mCurrentWaveCount, mTargetWaveCount);
	}
}
