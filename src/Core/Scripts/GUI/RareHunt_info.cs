/*
 * Fills in one rare-hunt entry of a selectable list: description, experience and coin rewards,
 * energy cost, requirement text and a countdown. A tap on the radio button calls the registered
 * OnSelected callback with the mission index stored by setButtonDelegate. Update restyles the
 * frame, background and sheen whenever the button's selected state changes, and refreshes the
 * timer text on every frame from the rare-hunt mission at missionIndex. setExp and setCoins both
 * call HasReward, so the rewards label shows only while either reward is positive.
 */
using UnityEngine;
using EZGUI;
using Scoring;

public class RareHunt_Info : MonoBehaviour
{
    public SpriteText descField;
    public SpriteText expField;
    public SpriteText coinField;
    public SpriteText costField;
    public SpriteText requiredField;
    public SpriteText rewardsLable;
    public SimpleSprite huntIcon;

    public UIRadioBtn hunt;

    public SpriteNineSlice frame;
    public SimpleSprite background;
    public Transform sheen;
    public Color[] selectTints;

    public Color[] requireColor;

    public enum eStatusColor
    {
        Block,
        Hard,
        Easy
    };

    /// <summary>
    /// Selection value kept by setValue and applied to the radio button in Awake.
    /// </summary>
    private bool initValue;

    /// <summary>
    /// The index used by Update to look up the mission for the timer; the tap callback instead
    /// reports mMissionIndex from setButtonDelegate, so the two are set separately.
    /// </summary>
    public int missionIndex;
    public SpriteText timerText;

    public delegate void OnSelected(UIRadioBtn button, int missionIndex);
    private OnSelected mOnSelected;
    private int mMissionIndex;
	
	private int rewardCoins;
	private int rewardExp;
    public string rewardText = "core:hunt_rewardcolon";
    public string freeText = "core:hunt_free";
    private GameObject mLockedObject;
    private GameObject mCompletedObject;
    /// <summary>
    /// Last selection state applied to the frame; it starts false, so an entry that is already
    /// selected gets the selected tint on its first Update.
    /// </summary>
    private bool selectStatus;


    void Awake()
    {
        if (hunt != null)
        {
            // Routes raw pointer input to onHuntInput, which reacts only to taps.
            hunt.SetInputDelegate(this.onHuntInput);
            hunt.Value = initValue;
        }

    }

    /// <summary>
    /// Updates the button now if there is one and also stores the value, which Awake applies.
    /// </summary>
    public void setValue(bool b)
    {
        if (hunt != null)
        {
            hunt.Value = b;
        }
        initValue = b;
    }

    public void setDesc(string newString)
    {
        descField.text = newString;
        descField.Text = newString;
    }

    /// <summary>
    /// A positive value shows the XP character followed by the number, for example 250 gives the XP
    /// character then "250"; zero or less clears the field.
    /// </summary>
    public void setExp(int val)
    {
        rewardExp = val;
        if (val > 0)
        {
            expField.Text = Globals.sXpCharacter + val.ToString();
        }
        else
        {
            expField.Text = string.Empty;
        }
		HasReward();
    }

	/// <summary>
	/// Shows the localized rewards label when coins or experience is above zero and clears it
	/// otherwise; it reads both stored values, so either setter refreshes it correctly.
	/// </summary>
	public void HasReward()
	{
		if (rewardCoins > 0 || rewardExp > 0)
		{
			rewardsLable.Text = GrUtils.getLocalizedString("core:hunt_rewardcolon");
		}
		else
		{
			rewardsLable.Text = string.Empty;
		}
	}
	
    public void setCoins(int val)
    {
        rewardCoins = val;
		if (val > 0)
        {
            coinField.Text = Globals.sCoinCharacter + val.ToString();
        }
        else
        {
            coinField.Text = string.Empty;
        }
		HasReward();
    }


    public void setActive (bool value)
    {
        if (hunt != null)
        {
            hunt.gameObject.SetActiveRecursively(value);
        }
    }

    public void setBucks(int val)
    {
        //no bucks on this type of hunt
    }

    /// <summary>
    /// Zero or a negative cost shows the energy character followed by the localized free string.
    /// </summary>
    public void setEnergyCost(int val)
    {
        if (val > 0)
        {
            costField.Text = Globals.sEnergyCharacter + val.ToString();
        }
        else
        {
            costField.Text = Globals.sEnergyCharacter + GrUtils.getLocalizedString("core:hunt_free");
        }
    }

    public void setTime(int val)
    {
        //rare hunts don't have a hunt timeout because the animal remains in the corral until it dies
    }

    /// <summary>
    /// color indexes requireColor directly, so it must lie within that array's length.
    /// </summary>
    public void setRequired(string newString, int color)
    {
        requiredField.text = newString;
        requiredField.Text = newString;
        requiredField.SetColor(requireColor[color]);
    }

    public void setButtonDelegate(OnSelected callback, int missionIndex)
    {
        mOnSelected = callback;
        mMissionIndex = missionIndex;
    }

    public void setTimerText(string text)
    {
        timerText.Text = text;
    }

    private void setRenderEnabled(MonoBehaviour obj, bool b)
    {
        if (obj != null && obj.renderer != null)
        {
            obj.renderer.enabled = b;
        }
    }


    /// <summary>
    /// Only TAP events are forwarded, and only after setButtonDelegate has supplied a callback.
    /// </summary>
    void onHuntInput(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            if (mOnSelected != null)
            {
                mOnSelected(hunt, mMissionIndex);
            }
        }
    }

    void Update()
    {
        // Without a frame, neither the selection styling nor the timer refresh runs.
        if (frame == null)
        {
            return;
        }

        // Restyles only on a change of state, so ConstructMesh and the sheen animation run once
        // per selection change and not on every frame; selectTints needs at least two entries, 0
        // for unselected and 1 for selected.
        if(hunt != null && hunt.Value != selectStatus)
        {
            if(hunt.Value)
            {
                frame.color = selectTints[1];
                frame.ConstructMesh();
                background.SetColor(selectTints[1]);
                sheen.animation.Play("MissionSheen");
            }
            else
            {                       
                frame.color = selectTints[0];
                frame.ConstructMesh();
                background.SetColor(selectTints[0]);
                sheen.animation.Play("MissionSheen_off");
            }
            selectStatus = hunt.Value;
        }
        // The timer text is rewritten on every frame from the mission's remaining time, and is
        // left unchanged when no mission exists at that index.
        GrMission mission = Main.instance.playerProfile.missionManager.getRareHuntList().getMissionByIndex( missionIndex );
        if( mission != null )
        {
            setTimerText( mission.getRemainingTime(true) );
        }
    }
}
