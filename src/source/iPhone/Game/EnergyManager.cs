/*
 * Tracks the player's energy against a capacity that grows with player level, and refills it over
 * real time. Capacity comes from settings values and XpManager's current level. It is recomputed
 * on a level change, and whenever update sees the settings differ from the copies kept in the
 * mPrev fields. Each update adds energy for the whole refill intervals elapsed since mCurrentTime.
 * setEnergy is where mEnergy is assigned, and it clears platform notifications once energy reaches
 * capacity.
 */
using System;

public class EnergyManager
{
	private XpManager mXpManager;
	
	private GrSettingsInt mBaseCapacity;
	private GrSettingsInt mBaseAddInc;
	private GrSettingsFloat mBaseMultInc;
	
	private GrSettingsInt mEnergyPerInterval;
	private GrSettingsInt mEnergyTimeInterval;
	
	private int mEnergy;
	private int mCapacity;
	
	/// <summary>
	/// Start of the current refill interval. It is reset to now whenever energy is full, so refill
	/// time does not build up while full.
	/// </summary>
	private DateTime mCurrentTime;
	
	// to check against online changes
	private int mPrevBaseCapacity;
	private int mPrevBaseAddInc;
	private float mPrevBaseMultInc;
	
	// energy sometimes comes in fractions
	private float mRemainder;
	
	public EnergyManager(XpManager xpMan)
	{
		mXpManager = xpMan;
		
		GrSettings settings = Main.instance.settings;
		mBaseCapacity = settings.getInt("EnergyBaseCapacity");
		mBaseAddInc = settings.getInt("EnergyAddInc");
		mBaseMultInc = settings.getFloat("EnergyMultInc");
		
		mEnergyPerInterval = settings.getInt("EnergyPerInterval");
		mEnergyTimeInterval = settings.getInt("EnergyTimeInterval");
		
		mPrevBaseCapacity = mBaseCapacity.value;
		mPrevBaseAddInc = mBaseAddInc.value;
		mPrevBaseMultInc = mBaseMultInc.value;
		
		mXpManager.levelChangedEvent += onPlayerLevelChanged;
		
		mCurrentTime = System.DateTime.Now;
		
		mRemainder = 0;
		calculateCapacity();
	}
	
	~EnergyManager()
	{
		mXpManager.levelChangedEvent -= onPlayerLevelChanged;
	}
	
	/// <summary>
	/// Capacity is recomputed first so that it reflects settings loaded after construction. The
	/// value is then stored as given, even if it exceeds capacity.
	/// </summary>
	public void init(uint value)
	{
		// ensure data from server is loaded before we set
		// our energy
		calculateCapacity();
		setEnergy(value);
	}
	
	public void setNoEnergy()
	{
		setEnergy(0);
	}
	
	public void setFullEnergy()
	{
		setEnergy(mCapacity);
	}
	
	public void update(float deltaTime)
	{
		if(mPrevBaseCapacity != mBaseCapacity.value || 
		   mPrevBaseAddInc != mBaseAddInc.value ||
		   mPrevBaseMultInc != mBaseMultInc.value)
		{
			mPrevBaseCapacity = mBaseCapacity.value;
			mPrevBaseAddInc = mBaseAddInc.value;
			mPrevBaseMultInc = mBaseMultInc.value;
			
			calculateCapacity();
		}
		
		int gap = mCapacity - mEnergy;
		
		if(gap > 0)
		{
			float energyTime = mEnergyTimeInterval.value;
			
			// Energy is added only once a whole interval has passed, and mCurrentTime is then
			// reset to now, so time beyond the last whole interval is dropped. With a 300 s
			// interval, 650 s elapsed adds two intervals' worth and drops the remaining 50 s.
			if(System.DateTime.Now.Subtract(mCurrentTime).TotalSeconds >= energyTime)
			{
				addEnergyFromElapsedTime(System.DateTime.Now.Subtract(mCurrentTime).TotalSeconds);
				mCurrentTime = System.DateTime.Now;
			}
		}
		else
		{
			mCurrentTime = System.DateTime.Now;
		}
	}
	
	public void addEnergyFromElapsedTime(double seconds)
	{
		double timeInterval = mEnergyTimeInterval.value;
		
		float energyValue = mEnergyPerInterval.value;
		// The per-interval amount goes through the player's energy attribute before being rounded
		// to a whole number.
		energyValue = Main.instance.playerProfile.attributes.apply(energyValue, PlayerAttributes.EType.energy);
		
		int intervalTimes = (int)(seconds/timeInterval);
		
		// get whole number to add little by little
		int energyRefill = (intervalTimes * UnityEngine.Mathf.RoundToInt(energyValue));
		
		int delta = mCapacity - mEnergy;
		
		if(delta <= 0)
		{
			return;
		}
		
		// The refill is capped at the room left, so it never pushes energy past capacity.
		if(energyRefill > delta)
		{
			energyRefill = delta;
		}
		
		addEnergy(energyRefill);
		
		addMessage(string.Format("Added {0} extra energy. Current is now {1} of {2}.", energyRefill, mEnergy, mCapacity));
	}
	
	public void addEnergy(uint value)
	{
		addEnergy((int)value);
	}
	
	public bool consumeEnergy(uint value)
	{
		return consumeEnergy((int)value);
	}
	
	public void addEnergy(int value)
	{
		GrDebug.assert(value >= 0);
		setEnergy(mEnergy + value);
	}
	
	public bool consumeEnergy(int value)
	{
		GrDebug.assert(value >= 0);
		
		// Fails and leaves energy unchanged when the cost exceeds the current energy.
		if(value > mEnergy)
		{
			return false;
		}
		
		setEnergy(mEnergy - value);
		
		return true;
	}
	
	/// <summary>
	/// Level 1 and below return the base capacity. Each level above multiplies by EnergyMultInc,
	/// truncates, then adds EnergyAddInc. With base 10, factor 1.1 and add 2, level 2 gives 13 and
	/// level 3 gives (int)(14.3) + 2 = 16.
	/// </summary>
	public int calculateCapacity(uint level)
	{
		int energy = mBaseCapacity.value;
				
		for(uint l = 1; l < level; ++l)
		{			
			energy = (int)(energy * mBaseMultInc.value) + mBaseAddInc.value;			
		}
		
		return energy;
	}
	
	public float calculateTimeUntilFullEnergy()
	{
		if(mEnergy >= mCapacity)
		{
			return 0;
		}
		
		float timeInterval = mEnergyTimeInterval.value;
		
		float energyValue = mEnergyPerInterval.value;
		energyValue = Main.instance.playerProfile.attributes.apply(energyValue, PlayerAttributes.EType.energy);
		
		// Integer division rounds the number of refills down: 25 missing energy at 10 per interval
		// gives 2 refills, which is 600 s with a 300 s interval.
		int refillTimes = (mCapacity - mEnergy)/UnityEngine.Mathf.RoundToInt(energyValue);
		
		float refillTime = (refillTimes * timeInterval);
				
		return refillTime;
	}
	
	public void scheduleNotification()
	{
		int time = (int)(calculateTimeUntilFullEnergy() + 0.5f);
		addMessage(string.Format("Time until full energy is {0} seconds.", time));
		
		// A time of 0 means energy is already full, so no notification is scheduled.
		if(time == 0)
		{
			return;
		}
		
		// add extra 10 seconds
		time += 10;
		addMessage(string.Format("Notification scheduled for {0} seconds.",time));
		
		GrPlatform.scheduleNotification(GrUtils.getLocalizedString("core:push_notification_tile"),
										GrUtils.getLocalizedString("core:energy_notification_body"),time);
	}
	
	public void debugPrint()
	{
		addMessage(string.Format("Energy:{0} Capacity:{1} Value per interval:{2} Time to capacity:{3:0.0}s. ", 
			mEnergy, mCapacity, Main.instance.playerProfile.attributes.apply(mEnergyPerInterval.value, PlayerAttributes.EType.energy), calculateTimeUntilFullEnergy()));
	}
	
	private void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.instance;
		console.addMessage(GrConsole.eType.Message, string.Format("Energy: {0}", message));
	}
	
	private void calculateCapacity()
	{
		uint level = mXpManager.currentLevel;
		mCapacity = calculateCapacity(level);
		
		addMessage(string.Format("Capacity is {0} for level {1}.", mCapacity, level));
	}
	
	private void setEnergy(uint value)
	{
		setEnergy((int)value);
	}
	
	private void setEnergy(int value)
	{
		GrDebug.assert(value >= 0);
		
		mEnergy = value;
		if(mEnergy < 0)
		{
			mEnergy = 0;
		}
		
		// Reaching capacity clears every scheduled platform notification, including those from
		// scheduleNotification.
		if(mEnergy >= mCapacity)
		{
			GrPlatform.clearAllNotifications();
		}
	}
	
	/// <summary>
	/// A level change recalculates capacity and refills energy up to it. Energy already at or above
	/// the new capacity is left as is.
	/// </summary>
	private void onPlayerLevelChanged(uint level)
	{
		calculateCapacity();
		
		if(mEnergy < mCapacity)
		{
			setEnergy(mCapacity);
		}
	}
	
	public uint capacity
	{
		get{return (uint)mCapacity;}
	}
	
	public uint energy
	{
		get{return (uint)mEnergy;}
	}
}
