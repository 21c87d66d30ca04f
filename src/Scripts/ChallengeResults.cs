/*
 * Builds the post-hunt challenge results screen. initPreHunt stores the group's trophy status and
 * the active merits before the hunt, and open later measures the post-hunt state against them.
 * open instantiates the panel prefab and shows the trophy at its starting status. It then asks the
 * challenge manager to check completion and fills each sheen slot with the old merit and the merit
 * that replaces it. Each merit finished during the hunt raises a running status by one and queues
 * a transition holding a trophy built at that new status. shouldOpen decides whether the screen is
 * worth showing, and destroy removes the shared static root and hides the top bar.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeResults : ResultsScreenBase
{
	private Result_ChallengeInfo mChallengePanel;
	/// <summary>
	/// Baseline set in initPreHunt; shouldOpen compares against it, and open counts finished merits
	/// up from it.
	/// </summary>
	private uint mStartingTrophyStatus = 0;
	/// <summary>
	/// Snapshot of the manager's active merits taken before the hunt; open reads it in parallel
	/// with the panel's sheen slots.
	/// </summary>
	private List<GrMerits> mActiveMerits = null;
	
	/// <summary>
	/// Static, so every instance shares one root; destroy sets it back to null.
	/// </summary>
	private static GameObject mObject = null;
    public override GameObject getObject()
    {
        return mObject;
    }

    public override void destroy()
    {
		GrSingleton<GrGui>.instance.topBar.active = false;
		if (mObject != null)
        {
            Object.Destroy(mObject);
			mObject = null;
        }
    }
	
	/// <summary>
	/// Returns true when the trophy status differs from the pre-hunt baseline, or when any
	/// challenge in the current group is both the current merit and finished. The loop does not
	/// stop early, but one such challenge is enough.
	/// </summary>
	public override bool shouldOpen()
	{
		string trophyName = getChallengeGroup().TrophyName;
		uint status = Main.instance.playerProfile.trophyData.getTrophyStatus(trophyName);
		bool finishedCompletable = true;
		
		GrChallengeGroup currentGroup = GrSingleton<GrChallengeGroupManager>.instance.getCurrentChallengeGroup();
		for(int i = 0; i < currentGroup.Challenges.Count; ++i)
		{
			if(currentGroup.Challenges[i].CurrentMerit &&
				currentGroup.Challenges[i].MeritFinished)
			{
				finishedCompletable = false;
			}
		}
		
		return (mStartingTrophyStatus != status ||
				!finishedCompletable);
	}

	/// <summary>
	/// Prefers the manager's completed group while ChallengeGroupModified is set, so the results
	/// refer to the group just finished. It falls back to the current group when the flag is clear
	/// or the completed group is null. open clears the flag at its end.
	/// </summary>
	public GrChallengeGroup getChallengeGroup()
	{
		GrChallengeGroup group = null;
		if(GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified)
		{
			group = GrSingleton<GrChallengeGroupManager>.instance.CompletedChallengeGroup;
		}
		if(group == null)
		{
			group = GrSingleton<GrChallengeGroupManager>.instance.getCurrentChallengeGroup();
		}
		return group;
	}

	/// <summary>
	/// Must run before open, which reads mActiveMerits.Count and starts its status count from
	/// mStartingTrophyStatus.
	/// </summary>
	public override void initPreHunt()
	{
		string trophyName = getChallengeGroup().TrophyName;
		mStartingTrophyStatus = Main.instance.playerProfile.trophyData.getTrophyStatus(trophyName);
		mActiveMerits = getNewActiveMerits();
	}
	
	public override bool open()
	{	
		// Returns false if the prefab fails to load, before any panel or top-bar state is touched.
		mObject = Object.Instantiate(Resources.Load("Core/Prefabs/ResultChalengeRoot")) as GameObject;
		if (mObject == null)
		{
			return false;
		}
		GuiStoreUtils.fixRenderCamera(mObject, null);

		mChallengePanel = mObject.GetComponent<Result_ChallengeInfo>();

		string trophyName = getChallengeGroup().TrophyName;
		
		buttonSetup(mChallengePanel);

		Result_ChallengeInfo.ChallengeCompleteTransition transition = 
			new Result_ChallengeInfo.ChallengeCompleteTransition();
		// The first trophy shows the pre-hunt status at once; a trophy for each finished merit is
		// queued below as a transition.
		createTrophy(trophyName, mChallengePanel.getTrophyHandle(), mStartingTrophyStatus, transition);
		mChallengePanel.setTrophyImmediate(transition);

		uint currentStatus = mStartingTrophyStatus;
		TrophyData data = Main.instance.playerProfile.trophyData;
		// Completion is checked after the starting trophy is drawn and before the next merits are
		// read, so getNextActiveMerits sees the post-check state of each merit.
		GrSingleton<GrChallengeGroupManager>.instance.checkCompletionOfChallenge();

		List<GrMerits> nextActiveMerits = getNextActiveMerits(mActiveMerits);

		if(mChallengePanel != null)
		{
			// Shows no more merits than there are sheen slots; for example, 3 slots and 4 merits
			// shows the first 3.
			int amount = Mathf.Min(mChallengePanel.panel.sheen.Length, mActiveMerits.Count);
			for(int i = 0; i < amount; ++i)
			{
				GrMerits oldChall = mActiveMerits[i];
				GrMerits newChall = null;
				// The next list has one entry per old merit, but an entry may be null; a null or
				// missing entry gives empty next-challenge text.
				if(i < nextActiveMerits.Count)
				{
					newChall = nextActiveMerits[i];
				}
				
				Event_ChallengeComplete eventComplete = mChallengePanel.panel.sheen[i];
				eventComplete.SetChallenge(oldChall.getInfo(), oldChall.getInfoProgress());
				if(newChall != null)
				{
					eventComplete.SetNextChallenge(newChall.getInfo(), newChall.getInfoProgress());
				}
				else
				{
					eventComplete.SetNextChallenge(string.Empty, string.Empty);
				}

				// Each finished merit adds one to the status. Two merits finished from status 1
				// queue trophies at status 2, then 3.
				if(oldChall.MeritFinished)
				{
					currentStatus++;
					
					Result_ChallengeInfo.ChallengeCompleteTransition transitionInfo = 
						new Result_ChallengeInfo.ChallengeCompleteTransition();
					
					GameObject trophy = createTrophy(trophyName, mChallengePanel.getTrophyHandle(), 
													  currentStatus, transitionInfo);
					if(trophy != null)
					{
						// Kept inactive here; the queued transition carries it along with the
						// sheen slot.
						trophy.SetActiveRecursively(false);
					}
					
					eventComplete.setChallengeComplete(true);
					transitionInfo.challenge = eventComplete;
					transitionInfo.trophy = trophy;
					
					mChallengePanel.queueChallengeComplete(transitionInfo);
				}
			}
		}
		GrSingleton<GrGui>.instance.topBar.active = true;
		GrSingleton<GrGui>.instance.topBar.enableButtons(false, false, false);

		// Cleared so that later getChallengeGroup calls fall back to the current group.
		GrSingleton<GrChallengeGroupManager>.instance.ChallengeGroupModified = false;
		
		return base.open();
	}
	
	/// <summary>
	/// Returns null and leaves transition untouched when the parent handle or the trophy data is
	/// missing. Otherwise the new trophy is moved onto the parent's layer, and the transition
	/// receives the trophy and its texts.
	/// </summary>
	GameObject createTrophy(string trophyBaseName, Transform parent, uint status, 
							Result_ChallengeInfo.ChallengeCompleteTransition transition)
	{
		TrophyData trophyData = Main.instance.playerProfile.trophyData;
		if(parent != null && trophyData != null)
		{
			GameObject trophy = trophyData.instantiateTrophy(trophyBaseName, parent, status);				
			GrUnity.setLayersRecursively(trophy.transform, parent.gameObject.layer);
			transition.trophy = trophy;
			
			setupTrophyText(trophyBaseName, status, transition);

			return trophy;
		}
		
		return null;
	}

	/// <summary>
	/// The title is the trophy's display title, or the group name when that is empty. Below
	/// TargetCount, the progress line is the localized completion label followed by a count such as
	/// "2/5". At or above it, the line shows the complete title, and textDate lists each Gold and
	/// XP reward with its currency character; other reward types are skipped.
	/// </summary>
	void setupTrophyText(string trophyBaseName, uint status, 
						 Result_ChallengeInfo.ChallengeCompleteTransition transition)
	{
		TrophyData trophyData = Main.instance.playerProfile.trophyData;
		GrChallengeGroup group = getChallengeGroup();
		if(group == null || trophyData == null)
			return;

		GrChallengeGroupData regionData = group.Data;
		Trophy trophy = trophyData.findTrophy(trophyBaseName);
		string regionName = trophy.displayTitle;
		if(string.IsNullOrEmpty(regionName))
		{
			regionName = regionData.GroupName;
		}
		transition.textDate = string.Empty;
		transition.textProgress = string.Empty;
		transition.textTitle = regionName;

		if(status < group.TargetCount)
		{
			string progressText = status.ToString() + "/" + group.TargetCount.ToString();
			transition.textDate = string.Empty;
			transition.textProgress = 	GrUtils.getLocalizedString("core:trophy_completion_info") + " " + 
			progressText;
		}
		else
		{
			List<GrChallengeGroupData.Reward> rewards = group.Data.Rewards;
			if(rewards != null)
			{
				transition.textProgress = 	GrUtils.getLocalizedString("core:trophy_complete_title");
				transition.textDate = string.Empty;

				int amount = rewards.Count;
				for(int i = 0; i < amount; i++)
				{
					GrChallengeGroupData.Reward reward = rewards[i];
					
					switch(reward.mType)
					{
					case GrChallengeGroupData.Reward.Type.Gold:
						transition.textDate += Globals.sCoinCharacter + "+" + (reward.mQuantity.ToString()) + "  ";
						break;
					case GrChallengeGroupData.Reward.Type.XP:
						transition.textDate += Globals.sXpCharacter + "+" + (reward.mQuantity.ToString()) + "  ";
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Registers the next button's position and size with the on-screen button registry and sends
	/// its press to onDismissedDefault.
	/// </summary>
	private void buttonSetup(Result_ChallengeInfo challengePanel)
	{
		if (challengePanel != null &&
			challengePanel.nextButton != null)
		{
			UIButton nextButton = challengePanel.nextButton;
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(nextButton.name, nextButton.gameObject.transform.position, nextButton.width, nextButton.height, nextButton.gameObject);
			nextButton.setDelegate(onDismissedDefault, string.Empty);
		}
	}
	
	private List<GrMerits> getNewActiveMerits()
	{
		List<GrMerits> currentGroups = GrSingleton<GrChallengeGroupManager>.instance.getActiveMerits();
		return currentGroups;
	}

	/// <summary>
	/// Keeps each still-current merit in its original slot and puts null where a merit is no longer
	/// current, counting these gaps. It then walks the current group's challenges and fills gaps
	/// left to right with current merits that are not already in the list, stopping once no gaps
	/// remain. Example: [A, B, C] with B finished and D now current gives [A, D, C]. Gaps with no
	/// replacement stay null.
	/// </summary>
	private List<GrMerits> getNextActiveMerits(List<GrMerits> matchList)
	{
		List<GrMerits> merits = new List<GrMerits>();
		int itemCount = 0;
		if(matchList != null)
		{
			foreach(GrMerits challenge in matchList)
			{
				if(challenge.CurrentMerit)
				{
					merits.Add(challenge);
				}
				else
				{
					itemCount++;
					merits.Add(null);
				}
			}
		}

		GrChallengeGroup group =
			GrSingleton<GrChallengeGroupManager>.instance.getCurrentChallengeGroup();
		foreach(GrMerits currentChallenge in group.Challenges)
		{
			if(itemCount <= 0)
				break;

			if(currentChallenge.CurrentMerit &&
				!merits.Contains(currentChallenge))
			{
				int amount = merits.Count;
				for(int i = 0; i < amount; ++i)
				{
					GrMerits item = merits[i];
					if(item == null)
					{
						itemCount--;
						merits[i] = currentChallenge;
						break;
					}
				}
			}
		}

		return merits;
	}
}
