using UnityEngine;

/// <summary>
/// One timed consumable effect. Creating it applies its mission factor, and finishing it restores
/// that factor.
/// </summary>
public class GrConsumedItem
{
    // Internal enum for the consumable state.
    public enum eState
    {
        Running,        // In the process if sending effect.
        Finished        // Already expired.
    }
	
	//Member variable.
    private GrConsumableData mData;     // Data that contains the information of the consumable item.
    /// <summary>
    /// update divides deltaTime by Time.timeScale, so a scaled frame time counts as real time. For
    /// example, 0.01 at timeScale 0.5 adds 0.02.
    /// </summary>
    private float mTime;                // Time of the consumption.
    private eState mState;              // State of the consumption.


    // Constructor.
    public GrConsumedItem() { }

    // Constructor with parameter.
    public GrConsumedItem(GrConsumableData data)
    {
        // Initialize to default value.
        mData = data;
        mTime = 0.0f;
        mState = eState.Running;

        // Consume this item.
        setConsumedEffect();
    }

    // Method for updating the state of the consumption.
    public void update(float deltaTime)
    {
        // Add timer for elapsed time.
        mTime += deltaTime / Time.timeScale;

        // Check elapsed time is reached the duration time of the consumption.
        if (mTime >= mData.time)
        {
            // Consumption is finished. Destroy it.
            setFinished();
        }
    }

    // Method for gets the state of this instance.
    public eState getState()
    {
        return mState;
    }

    // Sets the finish to this itemn.
    public void setFinished()
    {
        // Can run more than once, on expiry and again on removal by the manager. Each run resets
        // the factor and logs again.
        mState = eState.Finished;
        resetConsumedEffect();
    }

    // Gets the type of this item.
    public GrConsumableData.eType type
    {
        get
        {
            return mData.type;
        }
    }

    public string id
    {
        get
        {
            return mData.name;
        }
    }

    public string DisplayName
    {
        get
        {
            return mData.displayName;
        }
    }

    public void setCurrentItem(InventoryItem item)
    {
    }    
    // Calculates the percentage of this item is remaining.
    public bool percentageQuery(out float percentage)
    {
        // Calculates the percentage.
        if (mData.time > 0.0f)
        {
            // Fraction left, from 1 down to 0. Duration 10 with 4 elapsed gives 0.6, and it goes
            // negative once elapsed passes the duration. A zero duration reports 0 and counts as
            // expired.
            percentage = (mData.time - mTime) / mData.time;
        }
        else  // Avoid divided by 0.
        {
            percentage = 0.0f;
        }

        // Checks the time is expired.
        return mTime >= mData.time;
    }

    //////////////////////////////////////////////////////////////////////////
    //Method Internal/Private
    // Sets the consumed effect to the current mission.
    private void setConsumedEffect()
    {
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;

        // Each case writes the item's value into one mission factor, and resetConsumedEffect must
        // restore that same factor to 1. ScentBlocker changes nothing.
        switch (mData.type)
        {
            // Faster reload for number of clip
            case GrConsumableData.eType.SpeedLoader:
                currentMission.reloadSpeedFactor = mData.value;
                break;

            // Slower time 
            case GrConsumableData.eType.SportsDrink:
                currentMission.timeScaleFactor = mData.value;
                break;

            // Less shaking while scoepd
            case GrConsumableData.eType.SteadyAim:
                currentMission.aimSteadyFactor = mData.value;
                break;

            // Animals are less attracted to the player
            case GrConsumableData.eType.ScentBlocker:
                break;
            // Animals are more susceptible to shots
            case GrConsumableData.eType.DamageBoost:
                currentMission.damageBoost = mData.value;
                break;
        }
    }

    // Resets the consumed effect.
    private void resetConsumedEffect()
    {
        // mainGame is used only by the SportsDrink case.
        MainGame mainGame = Main.instance.currentGameMode as MainGame;
        GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, mData.type.ToString() + " Consumed Effect is Over ");    
        GrInGameMission currentMission = Main.instance.playerProfile.currentMission;

        switch (mData.type)
        {
            // Faster reload for number of clip
            case GrConsumableData.eType.SpeedLoader:
                currentMission.reloadSpeedFactor = 1;
                break;

            // Slower time 
            case GrConsumableData.eType.SportsDrink:
                currentMission.timeScaleFactor = 1;
                // Unlike the other factors, the restored time factor is also passed to the game
                // timer, with 0.5f.
                mainGame.gameTimer.setTimeScaleFactor(currentMission.timeScaleFactor, 0.5f);
                break;
                    
            // Less shaking while scoepd
            case GrConsumableData.eType.SteadyAim:
                currentMission.aimSteadyFactor = 1;
                break;

            // Animals are less attracted to the player
            case GrConsumableData.eType.ScentBlocker:
                break;

            // Animals are more susceptible to shots
            case GrConsumableData.eType.DamageBoost:
                currentMission.damageBoost = 1;                
                break;
        }

        //After consumable time is over, all of the consumable buttons
        //in UI are shown available
        resetButtonState();
    }

    //Method for making all the consumable buttons available as active,
    //after the consumable has completed running    
    private void resetButtonState()
    {
    }
}
