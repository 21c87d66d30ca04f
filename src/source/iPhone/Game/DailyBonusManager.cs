/*
 * Grants a daily login reward and shows a popup listing today's reward and the next four. The
 * constructor starts an asynchronous load of DailyBonus.xml, and onXmlLoaded fills mBonusDataList,
 * which createDailyBonusPopup indexes, so the list must be filled before a popup is built.
 * checkForBonus compares the calendar day of initialTime with today to advance, restart or skip
 * the streak kept in the player profile. createDailyBonusPopup credits today's currency, saves the
 * profile, stamps mInitialTime and queues the popup. Either bonusCallback or
 * dismissDailyBonusPopup clears the popup, and both may then open the Facebook selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class DailyBonusManager
{
	private List<BonusData> mBonusDataList;
	private DateTime mInitialTime;
	private PopupConfirmation mDailyBonusPopup;
	
	private bool mActive = true;	
	/// <summary>
	/// Set once checkForBonus detects a new day; nothing in this class clears it.
	/// </summary>
	private bool mDayChanged;
	
	public DailyBonusManager()
	{
		mBonusDataList = new List<BonusData>();

		BundleManager bundleManager = BundleManager.instance;
		
		bundleManager.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("DailyBonus.xml"), onXmlLoaded);
	}
	
	~DailyBonusManager()
	{	
	}
	
	/// <summary>
	/// Does nothing during the tutorial, or outside the default mode and the Lodge. If nothing has
	/// set initialTime yet, it is seeded with now, so that check compares today with today.
	/// </summary>
	public void checkForBonus()
	{
		if(GrSingleton<GrTutorialManager>.instance.active)
		{
			return;
		}
		
		if(Globals.sGameMode !=0 && Globals.sGameMode != Globals.EGameMode.Lodge)
		{
			return;
		}
		
		DateTime currentTime = DateTime.Now;
		if(mInitialTime == default(DateTime))
		{
			mInitialTime = currentTime;
		}
		
		// A profile day of 0 means no bonus has been taken yet, so day 1 is shown at once without
		// checking the date.
		if(Main.instance.playerProfile.dailyBonusDay == 0)
		{
			// first time login
			createDailyBonusPopup(1);
		}
		else
		{
			int prevDay = initialTime.DayOfYear;
			int curDay = currentTime.DayOfYear;
			
			// Only a rollover into the very next year is corrected, by shifting prevDay below zero
			// by the old year's length. For example, previous day 365 of a non-leap year and
			// current day 1 give prevDay 0 and gap 1, which continues the streak.
			if(curDay < prevDay && currentTime.Year == initialTime.Year + 1 ) // day rolled back
			{
				int prevDaysInYear = 365;
				if(DateTime.IsLeapYear(initialTime.Year))
				{
					prevDaysInYear += 1;
				}
				prevDay -= prevDaysInYear;
			}
			
			// A gap of 0 means the same calendar day, and nothing happens. A gap of 1 continues to
			// the profile day + 1. Any other value, including a negative one from a clock set
			// back, restarts at day 1.
			int gap = curDay - prevDay;
			int day = 1;
			if(gap != 0)
			{
				addMessage(string.Format("prev day:{0} current day:{1}.", prevDay,curDay));
				if(gap == 1)
				{	
					// increment day given
					day = (int)Main.instance.playerProfile.dailyBonusDay + 1;
				}
				else
				{
					addMessage(string.Format("Restarting daily bonus as gap is {0} days.", gap));
					// restart cycle
					day = 1;
				}
				
				createDailyBonusPopup(day);
				mDayChanged = true;
			}
		}
	}
	
	/// <summary>
	/// Rounds the seconds until the midnight after initialTime's day and schedules the reminder 10
	/// seconds later. A result of 0, returned when no bonus has been taken or that midnight has
	/// passed, schedules nothing.
	/// </summary>
	public void scheduleNotification()
	{
		int time = (int)(calculateTimeForNextDailyBonus() + 0.5);
		addMessage(string.Format("Time for next Daily Bonus is {0} seconds.",time));
		
		if(time <= 0)
		{
			return;
		}
		
		time += 10;
		
		addMessage(string.Format("Daily Bonus Notification scheduled for {0} seconds.",time));
		
		GrPlatform.scheduleNotification(GrUtils.getLocalizedString("core:push_notification_tile"),
											GrUtils.getLocalizedString("core:daily_bonus_notification_body"),time);
	}
	
	/// <summary>
	/// Also reports true while the Facebook popup is busy, so callers treat either popup as
	/// blocking.
	/// </summary>
	public bool isDailyBonusPopup()
	{
		return mDailyBonusPopup != null || GrSingleton<GrFaceBook>.instance.isPopupBusy();
	}
	
	/// <summary>
	/// Closing the bonus popup here bypasses bonusCallback, so the Facebook selection check is
	/// repeated. With no bonus popup open, a busy Facebook popup is dismissed instead.
	/// </summary>
	public void dismissDailyBonusPopup()
	{
		if(mDailyBonusPopup != null)
		{
			mDailyBonusPopup.destroy();
			mDailyBonusPopup = null;
			
			// display facebook selection if open graph was not declared
			if(Main.instance.playerProfile.faceBookOptionProvided == 0)
			{
				GrSingleton<GrFaceBook>.instance.createFacebookSelection();
			}				
		}
		else
		{
			if(GrSingleton<GrFaceBook>.instance.isPopupBusy())
			{
				GrSingleton<GrFaceBook>.instance.dismissPopup();
			}
		}
	}
	
	#region getter setters
	public DateTime initialTime
	{
		get{return mInitialTime;}
		set{mInitialTime = value;} // used during initial setup
	}
	
	public bool Active
	{
		get{return mActive;}
		set{mActive = value;}
	}
	
	public bool DayChanged
	{
		get{return mDayChanged;}
	}
	#endregion getter setters	
	
	internal class BonusData
	{
		public uint softCurrency;
		public uint hardCurrency;
		public string prefab;
		
		public BonusData(uint sc, uint hc, string _prefab)
		{
			softCurrency = sc;
			hardCurrency = hc;
			prefab = _prefab;
		}
		
		/// <summary>
		/// Scales rewards by how many full passes through the reward list the streak has made: 1 +
		/// slotId × DailyBonusMultiplierInc, capped at DailyBonusMultiplierMax. With an increment
		/// of 0.1 and a cap of 1.5, slot 2 gives 1.2 and slot 7 gives 1.5.
		/// </summary>
		public float getMultiplier(int slotId)
		{
			float inc = Main.instance.settings.getFloat("DailyBonusMultiplierInc").value;
			float max = Main.instance.settings.getFloat("DailyBonusMultiplierMax").value;
			
			float multiplier = 1.0f + slotId * inc;
			max = multiplier >= max ? max : multiplier;
			
			return max;
		}
	}
	
	/// <summary>
	/// The next bonus time is midnight at the start of mInitialTime's day plus one day. The result
	/// is the seconds from now until then, or 0 once that time has passed.
	/// </summary>
	private double calculateTimeForNextDailyBonus()
	{
		double timeInSecs;
		
		if(Main.instance.playerProfile.dailyBonusDay == 0 || mInitialTime == default(DateTime)) 
		{
			// first time login
			return 0;
		}
        
		// previous date at 12:00 am
        DateTime nextBonusDate = new DateTime(mInitialTime.Year, mInitialTime.Month, mInitialTime.Day, 0, 0, 0);
		nextBonusDate = nextBonusDate.AddDays(1);
		
		addMessage(string.Format("Next daily bonus date: {0}.", nextBonusDate.ToString()));
		
		TimeSpan timespan = new TimeSpan(nextBonusDate.Ticks - DateTime.Now.Ticks);
		timeInSecs = timespan.TotalSeconds;
		if(timeInSecs < 0)
		{
			GrDebug.log(" Out of daily bonus time by " + timeInSecs);
			return 0;
		}

		GrDebug.log(" Daily bonus remaining seconds " + timeInSecs);
		return timeInSecs;
	}
	
	private void createDailyBonusPopup(int day)
	{
		// An open sale popup is closed so it does not sit alongside the bonus popup.
		if(GameObject.Find("PopupPackage(Clone)") != null)
		{
			GrDebug.log("DDD: Closing Sale Popup while Daily Bonus Popup is up.");
			Main.instance.purchaseManager.dismissPopup();
		}
		else
		{
			GrDebug.log("DDD: No Sale popup to dismiss.");
		}
		
		// The streak day is stored before the loop, which reads it back from the profile to
		// compute each slotId.
		Main.instance.playerProfile.setDailyBonusDay((uint)day);
		
		if(mDailyBonusPopup != null)
		{
			mDailyBonusPopup.destroy();
			mDailyBonusPopup = null;
		}
		
		mDailyBonusPopup = PopupConfirmation.create("Core/Prefabs/PopupDailyBonus");
		
		BonusData bonus = null;
		
		GameObject cursor = GrUnity.findChildRecursively(mDailyBonusPopup.gameObject,"RewardCursor");
		
		string countTxt = string.Empty;
		
		// Five consecutive days are laid out, from today in Reward1 to four days ahead in Reward5.
		int count = 5;
		for(int i = 0; i < count; ++i)
		{
			int d = day + i ;
			// Days wrap around the reward list: with 7 entries, day 8 uses index (8 − 1) % 7 = 0,
			// the first entry again. Clamp keeps the index inside the list.
			bonus = mBonusDataList[Mathf.Clamp((d - 1) % mBonusDataList.Count,0,mBonusDataList.Count - 1)];
			// slotId counts completed passes through the list. With 7 entries, profile day 8 and i
			// = 0 give (8 + 0 − 1) / 7 = 1, so the second pass uses a larger multiplier.
			int slotId = (int)(Main.instance.playerProfile.dailyBonusDay + i - 1)/ mBonusDataList.Count ;
			
			float multiplier = bonus.getMultiplier(slotId);
			
			GameObject reward = GrUnity.findChildRecursively(mDailyBonusPopup.gameObject,"Reward" + (i+1));
			
			GameObject rewardObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(bonus.prefab)) as GameObject;
			rewardObj.transform.parent = reward.transform;
			rewardObj.transform.localPosition = Vector3.zero;
			
			GameObject countLabel = GrUnity.findChild(rewardObj,"Count");
			GameObject dayLabel = GrUnity.findChild(rewardObj,"DayLable");
			GameObject dayNum = GrUnity.findChild(rewardObj,"DayNum");
			GrEzGui.setText(dayNum,"Day " + d);
			
			// Each reward shows its soft currency, or its hard currency when the soft amount is 0.
			// The amount is scaled by the multiplier and truncated to a whole number.
			uint currency = bonus.softCurrency;
			if(currency == 0)
			{
				currency = bonus.hardCurrency;
			}
			
			currency = (uint)(currency * multiplier);
				
			GrEzGui.setText(countLabel,currency.ToString());
				
			// Only today's slot (i = 0) moves the cursor, sets the body text and credits currency;
			// the later slots are a preview.
			if(i == 0)
			{
				GrEzGui.setText(dayLabel,GrUtils.getLocalizedString("core:generic_today"));
				// update cursor
				cursor.transform.position = rewardObj.transform.position;
				
				// countTxt carries a colour tag chosen by whether the reward has soft currency,
				// and is appended to the popup body text.
				if(bonus.softCurrency <= 0)
					countTxt="[#70C574FF]" + currency;
				else
					countTxt="[#FFFFFFFF]" + currency;
					
				
				GWalletHelper.AddSoftCurrency((int)(bonus.softCurrency * multiplier),"CREDIT_SC","Daily Bonus Day " + day);
				Main.instance.playerProfile.addSoftCurrency((uint)(bonus.softCurrency * multiplier));

				if((uint)(bonus.hardCurrency * multiplier) > 0)
				{
					Main.instance.playerProfile.addHardCurrency((uint)(bonus.hardCurrency * multiplier),
						"Daily Bonus Day " + day,"CREDIT_IN_GAME_AWARD");
				}
			}
			else if(i == 1)
			{
				GrEzGui.setText(dayLabel,GrUtils.getLocalizedString("core:generic_tomorrow"));
			}
			else
			{
				// From the third slot on, the label is the localized weekday of today plus i days.
				DateTime temp = DateTime.Now.AddDays(i);
				GrEzGui.setText(dayLabel,getDayString(temp.DayOfWeek));
			}
		}
		
		mDailyBonusPopup.setAllText(GrUtils.getLocalizedString("core:daily_bonus_header"),
									GrUtils.getLocalizedString("core:daily_bonus_body"  ) + countTxt ,
									string.Empty,
									GrUtils.getLocalizedString("core:generic_okay"));
		
		mDailyBonusPopup.setCallback(bonusCallback);
		
		// Stamping mInitialTime with now makes a later checkForBonus on the same day find gap 0
		// and skip.
		mInitialTime = DateTime.Now;
		
		Main.instance.playerProfile.save();
		
		// The popup is hidden and handed to the popup queue rather than shown at once.
		mDailyBonusPopup.gameObject.SetActiveRecursively(false);
		GrSingleton<GrPopUpQueue>.instance.addPopUpToQueue(mDailyBonusPopup);
	}
	
	private void onXmlLoaded(object assetData, string assetPath)
	{
		TextAsset text = assetData as TextAsset;
		GrXmlReader xml = new GrXmlReader(text,assetPath);
				
		XmlDocument xmlDoc = xml.getDoc();
		if(xmlDoc != null)
		{
			loadData(xmlDoc);
		}
	}	
	
	private void loadData(XmlDocument xmlDoc)
	{
		// Expects an xml root element with a bonus child. Each day element becomes one BonusData
		// in file order, with missing amounts defaulting to 0 and a missing prefab to an empty
		// path.
		XmlNode root = xmlDoc["xml"];
		XmlNode rewardsNode = root["bonus"];
		for(XmlNode node = rewardsNode.FirstChild ; node != null; node = node.NextSibling)
		{
			if(node.Name == "day")
			{
				BonusData data = new BonusData(GrXml.getUint(node,"softcurrency",0),GrXml.getUint(node,"hardcurrency",0),GrXml.getString(node,"reward_prefab",string.Empty));
				mBonusDataList.Add(data);
			}
		}
	}

	private void bonusCallback(PopupResponse response,string identifier, string missionId)
	{
		// remove the popup
		GrSingleton<GrPopUpQueue>.instance.destoryPopUp(mDailyBonusPopup);
		mDailyBonusPopup = null;
		
		// when certain requests are sent before player is given a selection for facebook open graph
		if(Main.instance.playerProfile.faceBookOptionProvided == 0)
		{
			GrSingleton<GrFaceBook>.instance.createFacebookSelection();
		}

	}
	
	private string getDayString(DayOfWeek day)
	{
		// The weekday name is lower-cased to build the key, so Monday gives core:time_monday.
		return GrUtils.getLocalizedString("core:time_" + day.ToString().ToLower());
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, string.Format("DailyBonus: {0}", message));
	}
}
