using UnityEngine;

/// <summary>
/// Level 1 needs XpBaseNextLevel; each next level needs the previous amount × XpMultInc, truncated,
/// plus XpAddInc. With 100, 1.5 and 10: 100, 160, 250.
/// </summary>
public class XpManager
{
    GrSettingsInt	mBaseNextLevel = null;
    GrSettingsInt	mBaseAddInc = null;
    GrSettingsFloat	mBaseMultInc = null;

    public XpManager()
    {
        // Create initial values.
        GrSettings settings = Main.instance.settings;
        mBaseNextLevel = settings.getInt("XpBaseNextLevel");
        mBaseAddInc = settings.getInt("XpAddInc");
        mBaseMultInc = settings.getFloat("XpMultInc");

        // Setup structures.
    	mCurrentLevel = 0;
    	// Level stays 0 until XP or a level is first set, then is at least 1.
    	mTotalXp = 0;
    }

    ~XpManager()
    {
    }

	// Callback list.
	public delegate void OnLevelChanged(uint level);
	public event OnLevelChanged levelChangedEvent;

    // Setter functions.
	public void			setTotalXp(uint totalXp)
	{
		// Restore the amount of XP.
		mTotalXp = totalXp;
		// Restores without firing levelChangedEvent.
		calculate(false);
	}
	
	public void			addXp(uint value)
    {
    	// Set the XP.
    	mTotalXp += value;
    	calculate(true);

    	addMessage("Added "+value+" XP. Total XP:"+mTotalXp+" Level:"+currentLevel+" "+currentLevelXp+"/"+levelXpTotal+".");
    }

    public void			levelUp()
    {
    	// Set the level up.
    	setLevel(currentLevel+1);
    }
	
    public void			levelDown()
    {
    	// Store current level.
    	var level = currentLevel;

    	// Cannot go below 1.
    	if (level == 0)
    		return;

    	// setLevel(0) still ends at level 1, so this cannot drop below 1.
    	setLevel(level-1);
    }

	public int			calculateLevelXpTotal(uint level)
	{
		int baseNextLevel = mBaseNextLevel.value;

		// Runs level - 1 times; levels 0 and 1 both return the base.
		for (int lp=1;lp < level;lp++)
		{
			baseNextLevel = ((int)(((float)baseNextLevel)*mBaseMultInc.value)) + mBaseAddInc.value;
		}

		return baseNextLevel;
	}
	
    public void			setLevel(uint level)
    {
    	// Store current level.
    	uint	startLevel = mCurrentLevel;

    	// Setup the initial variables.
    	mTotalXp = 0;
    	// Total XP becomes the sum of lower levels' requirements, none into the new level;
    	// setLevel(3) on the curve above gives 260.
    	mCurrentLevel = 1;
    	mCurrentLevelXp = 0;
		int baseNextLevel = mBaseNextLevel.value;
		mLevelXpTotal = (uint)baseNextLevel;
    	
    	while (mCurrentLevel < level)
    	{
    		mTotalXp += (uint)baseNextLevel;
	       	baseNextLevel = ((int)(((float)baseNextLevel)*mBaseMultInc.value)) + mBaseAddInc.value;
	       	
	       	// Check the next one is still valid.
	       	// If it isn't then we are at the top with this system so stop.
	       	if (baseNextLevel <= 0)
	       		break;
	       		
	       	mCurrentLevel += 1;
	       	mLevelXpTotal = (uint)baseNextLevel;
    	}

    	// Only run the event if our level has changed.
    	if (startLevel != mCurrentLevel)
    		runLevelChangedEvent();
    }

	// Getter functions.
	public uint			currentLevel
	{
		get { return mCurrentLevel; }
	}

	public uint			currentLevelXp
	{
		get { return mCurrentLevelXp; }
	}

	public uint			totalXp
	{
		get { return mTotalXp; }
	}

	public uint			levelXpTotal
	{
		get { return mLevelXpTotal; }
	}

	// Private functions.
	void				calculate(bool runEvent)
	{
    	// Store current level.
    	uint	startLevel = mCurrentLevel;

    	uint	xpTotal = 0;
		int		baseNextLevel = mBaseNextLevel.value;
		mLevelXpTotal = (uint)baseNextLevel;
    	mCurrentLevel = 1;

    	// Always at least level 1.
    	while (true)
    	{
       		// Total 300 gives level 3 with 40 of 250, since 100 + 160 fits and 510 does not.
       		mCurrentLevelXp = mTotalXp-xpTotal;
			
			// Add to the total.
			xpTotal += (uint)baseNextLevel;

			// Check we're not overflowing.
			if (xpTotal > mTotalXp)
				break;

			// Calculate the next level up.
	       	baseNextLevel = ((int)(((float)baseNextLevel)*mBaseMultInc.value)) + mBaseAddInc.value;
	       	
	       	// Check the next one is still valid.
	       	// If it isn't then we are at the top with this system so stop.
	       	if (baseNextLevel <= 0)
	       		break;
	       		
	       	mCurrentLevel += 1;
	       	mLevelXpTotal = (uint)baseNextLevel;
    	}
    	
    	// Only run the event if our level has changed.
    	if (startLevel != mCurrentLevel && runEvent)
    		runLevelChangedEvent();
	}
	
	void				runLevelChangedEvent()
	{
		if (levelChangedEvent != null)
			levelChangedEvent(mCurrentLevel);
	}
	
	void				addMessage(string message)
	{
		GrConsole instance = GrConsole.instance;
		instance.addMessage(GrConsole.eType.Message, string.Format("XpMan: {0}", message));
	}

	// Data
    uint	mTotalXp = 0;
    uint	mCurrentLevel = 0;
    uint	mCurrentLevelXp = 0;
    uint	mLevelXpTotal = 0;
}
