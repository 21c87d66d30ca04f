/*
 * Animates an end-of-round results screen. Start schedules timed steps: XP, cash and accuracy each
 * flash their field, then count up in repeated Invoke ticks, and stars appear one by one. Fields
 * such as level, xpPlayer, cashReward and shots must be set before Start runs. The tick methods
 * reduce their pending amount by a fraction each step and add the remainder once it is small.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResultInfo2 : MonoBehaviour {	

	public float delayXP;
	public float delayCash;
	public float delayAcc;
	public float delayFlash;
	public float delayStars;
	
	public AudioClip fanfareAudioClip = null;
	
	public int level = 0;
	public float xpBonus = 0;
	public float xpPlayer = 0;
	public float cashReward = 0;
	public float cashDisplay = 0;
	public int shotsFired = 0;
	public int shotsHit = 0;
	public float accuracy = 0;
	public float accuracyDisplay = 0;
	
	public SpriteText titleField;
	public SpriteText levelField;
	public SpriteText xpField;
	public UIProgressBar levelBar;
	public SpriteText xpBonusField;
	public SpriteText cashField;
	public SpriteText accuracyField;
	
	public Transform trophyRoot;
	public List<GameObject> trophyHandles;
	public List<SpriteText> trophyCounts;
	
	public Transform[] starAttach;
		
	public UIButton nextButton;
	public UIButton gameCenterButton;
	
	public GameObject gunshot;
	public GameObject levelSheen;
	public GameObject trophyHandle;
	
	public GameObject goldStar;
	public GameObject silverStar;
	public GameObject bronzeStar;
	private GameObject star;
	private int starID = 0;

	private bool levelledUp = false;

    public string xpBonusText = "core:results_bonus";
    public string levelText = "core:results_level";
    public string cashText = "core:results_reward";
    public string accuracyText = "core:results_accuracy";
    public string levelUp = "core:results_levelup";
    public Color badColor = new Color(0.8f, 0f, 0f, 1.0f);
    public float tickFraction = 10.0f;
    public float tickDelay = 0.03f;
    /// <summary>
    /// XP needed for the current level; LevelUp replaces it with xpToLevelAgain.
    /// </summary>
    public int xpToLevel = 10;
    
    public int xpToLevelAgain = 20;
    public float accuracyMargin = 10f;
    public int rankSuccess = 3;

    public int getAnimalHandleCount()
    {
        if (trophyHandles != null)
        {
            return trophyHandles.Count;
        }
        return 0;
    }
    /// <summary>
    /// Only the upper bound is checked against the handle count.
    /// </summary>
    public GameObject getAnimalHeadHandle(int index)
    {
        if (index < getAnimalHandleCount())
        {
            return trophyHandles[index];
        }
        return null;
    }
    /// <summary>
    /// Indexes trophyCounts with the trophyHandles count; CreateHandles adds to both lists
    /// together, which keeps them aligned.
    /// </summary>
    public SpriteText getAnimalHeadText(int index)
    {
        if (index < getAnimalHandleCount())
        {
            return trophyCounts[index];
        }
        return null;
    }
	// Use this for initialization
	void Start () {
		Invoke("ShowXP",0.03f);
		Invoke("GiveXP",delayXP);
		Invoke("GiveCash",delayCash);
		Invoke("GiveAccuracy",delayAcc);
		Invoke("ShowStars",delayStars);
		// Each effect and star prefab is spawned once, 10000 units along x.
		Instantiate(levelSheen,Vector3.right*10000,Quaternion.identity);
		Instantiate(gunshot,Vector3.right*10000,Quaternion.identity);
		Instantiate(goldStar,Vector3.right*10000,Quaternion.identity);
		Instantiate(silverStar,Vector3.right*10000,Quaternion.identity);
		Instantiate(bronzeStar,Vector3.right*10000,Quaternion.identity);
	}
	
	public void FlashFill(SpriteText field, string newString)
	{
		// Spawns the gunshot effect at the field's local position, used here as a world position,
		// then sets the text.
		Instantiate(gunshot,field.transform.localPosition,Quaternion.identity);
		field.Text = newString;
	}
	
	public void GiveXP()
	{
		if(xpBonus > 0)
		{
			FlashFill(xpBonusField, BonusNumberString());
			// Counting up starts only for a positive bonus; otherwise the field shows the bonus in
			// badColor's string form and stays still.
			Invoke("GainXP", delayFlash);
		}else{
			FlashFill(xpBonusField, badColor.ToString()+BonusNumberString());
		}		
	}
	
	void GainXP()
	{
		// Moves a tenth of the bonus each tick, rounded up, e.g. a bonus of 25 moves 3 and leaves
		// 22; once the remainder minus its tenth is 1 or less, as with a bonus of 1, it moves all
		// at once.
		if(xpBonus-xpBonus/tickFraction>1)
		{
			int tmp = Mathf.CeilToInt(xpBonus/tickFraction);
			xpPlayer += tmp;
			xpBonus -= tmp;
		}else{
			xpPlayer += xpBonus;
			xpBonus = 0;		
		}
		
		// LevelUp runs at most once per tick; any leftover above the new threshold is checked on
		// the next tick.
		if(xpPlayer >= xpToLevel)
		{
			LevelUp();
		}
		
		if(xpBonus > 0)
		{
			xpBonusField.Text = BonusNumberString();
		}else if(levelledUp){
            xpBonusField.Text = GrUtils.getLocalizedString(levelUp);
		}else{
			// no bonus, just remove
			xpBonusField.Text = string.Empty;
		}
		
		ShowXP();
		
		if(xpBonus > 0)
		{
			Invoke("GainXP",tickDelay);
		}		
	}
	
	void ShowXP()
	{
        levelField.Text = GrUtils.getLocalizedString(levelText) + " " + level;
        xpField.Text = Mathf.RoundToInt(xpPlayer) + "/" + xpToLevel;
		levelBar.Value = xpPlayer/xpToLevel;		
	}

	string BonusNumberString()
	{
		string tmpString = string.Empty;
		if (xpBonus > 0)
		{
			tmpString = Globals.sXpCharacter + Mathf.RoundToInt(xpBonus).ToString();
		}else{
            tmpString = GrUtils.getLocalizedString("core:results_none");
		}
		return string.Format(GrUtils.getLocalizedString(xpBonusText), tmpString);
	}

    void LevelUp()
    {
        level++;
        xpPlayer -= xpToLevel;
        // After a level-up, BonusNumberString formats with the level-up text instead of the bonus
        // text.
        xpBonusText = levelUp;
        xpToLevel = xpToLevelAgain;
        levelledUp = true;

        Instantiate(levelSheen);
    }
	
	public void GiveCash()
	{
		if (cashReward > 0) {
			FlashFill(cashField, CashString());
			Invoke("GainCash", delayFlash);
		} else {
			FlashFill(cashField, badColor.ToString() + CashString());
		}
	}
	
	void GainCash()
	{
		// Moves a tenth of the remaining cash each tick, e.g. 100 becomes 10 shown and 90 left;
		// when 3 or less remains it is added to the display and the ticking stops.
		cashDisplay += cashReward/tickFraction;
		cashReward -= cashReward/tickFraction;

		if (cashReward > 3) {
			cashField.Text = CashString();
			Invoke("GainCash",tickDelay);
		} else {
			cashDisplay += cashReward;
			cashField.Text = CashString();
		}
	}
	
	string CashString()
	{
		string tmpString = string.Empty;
		if(cashReward > 0)
		{
			// The rounded display value is shown while cashReward is above zero, and it stays
			// above zero after the last tick.
			tmpString = Globals.sCoinCharacter + Mathf.RoundToInt(cashDisplay);
		}else{
            tmpString = GrUtils.getLocalizedString("core:results_none");
		}
        return string.Format(GrUtils.getLocalizedString(cashText), tmpString);
	}	

	public void GiveAccuracy() {
		if (shotsFired > 0) {
			// accuracy is a 0 to 1 ratio, while accuracyMargin is in percent, hence the factor of
			// 100 below.
			accuracy = Mathf.Clamp01((float)(shotsHit)/(float)(shotsFired));
		}

		// At or below the margin, the value is shown at once with no count-up.
		if (accuracy * 100f > accuracyMargin)
		{
			Invoke("GainAccuracy", delayFlash);
		} else {
			accuracyDisplay = accuracy;
		}
		FlashFill(accuracyField, AccuracyString());
	}

	void GainAccuracy() {
		accuracyDisplay += accuracy/tickFraction;
		accuracy -= accuracy/tickFraction;

		// Same tenth-per-tick count-up as cash, ending once 0.03 or less remains.
		if (accuracy > .03f) {
			accuracyField.Text = AccuracyString();
			Invoke("GainAccuracy",tickDelay);
		} else {
			accuracyDisplay += accuracy;
			accuracyField.Text = AccuracyString();
		}
	}

	string AccuracyString() {
		return AccuracyColor() + string.Format(GrUtils.getLocalizedString(accuracyText), Mathf.RoundToInt(accuracyDisplay*100), shotsHit, shotsFired);
	}

	string AccuracyColor() {
		if (((float)(shotsHit)/(float)(shotsFired)) * 100f <= accuracyMargin) {
			return badColor.ToString();
		} else {
			return string.Empty;
		}
	}
	
	void ShowStars()
	{ 
		// Low-generation platforms show no stars.
		if (GrPlatform.instance.isLowGeneration() == true) { 
			return;
		} 
		
		switch(rankSuccess)
		{			
			case 1:
				star = bronzeStar;
				break;
			case 2:
				star = silverStar;
				break;
			case 3:
				star = goldStar;
				break;
		}
		if(rankSuccess > 0)
		{
			// Schedules one StepStar per attach point, 0.1 seconds apart; each call fills the next
			// slot through the starID counter.
			for(int i = 0; i < starAttach.Length; i++)
			{
				Invoke("StepStar",(i+1)*0.1f);
			}
		}
	}
	
	void StepStar()
	{
		GameObject tmp = Instantiate(star,starAttach[starID].position,Quaternion.identity) as GameObject;
		tmp.transform.parent = starAttach[starID];
		tmp.layer = starAttach[starID].gameObject.layer;
		// The fanfare plays only with the first star, at the UI manager's volume.
		if(starID == 0 && fanfareAudioClip != null)
		{
			AudioSource.PlayClipAtPoint(fanfareAudioClip,transform.position,UIManager.instance.volume);
		}
		starID++;
	}

	public void CreateHandles( int count) {
		
		float spacing = 0;
		if(count > 1) {
			// Spreads handles over 340 units centred on trophyRoot, e.g. 3 handles sit at -170, 0
			// and 170; a single handle stays at the root.
			spacing = 340f/(count-1);
		}
        {
            GameObject gameObj;
            for (int i = 0; i < count; i++)
            {
                gameObj = Instantiate(trophyHandle, trophyRoot.position, Quaternion.identity) as GameObject;
                if (count > 1)
                {
                    gameObj.transform.position += Vector3.right * (-170 + i * spacing);
                }
                gameObj.transform.parent = trophyRoot;
                trophyHandles.Add(gameObj);
                // Each handle must have a child named "Field_Count" with a SpriteText.
                trophyCounts.Add((gameObj.transform.FindChild("Field_Count")).GetComponent<SpriteText>());
            }
        }
		
	}
}
