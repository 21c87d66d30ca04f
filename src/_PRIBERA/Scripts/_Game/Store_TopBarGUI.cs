/*
 * Shows the player's soft and hard currency, energy and level progress, easing each shown number
 * toward its target. Each value keeps a public target and a private displayed copy ending in A.
 * Update moves the displayed copy one step per frame and redraws only fields that changed. The set
 * methods write both copies so a field jumps, while updateData writes only targets from the player
 * profile so numbers count toward them; Start binds controls to the Camera2d camera and then loads
 * starting values through initialSetup.
 */
using UnityEngine;

public class Store_TopBarGUI : MonoBehaviour 
{
	/// <summary>
	/// Holds only 1 or 0 through the setter; active reads true when it is positive.
	/// </summary>
	private int mActiveCount = 1;
	
	public int playerCoins;
	private int playerCoinsA;
	public SpriteText coinField;
	
	public int playerBucks;
	private int playerBucksA;
	public SpriteText buckField;
	
	public int playerEnergyCur;
	private int playerEnergyA;
	public int playerEnergyMax;
	public SpriteText energyField;
	public UIProgressBar energyBar;
	
	public int playerLevel;
	public int playerXP;
	private int playerXPA;
	public int xpToLevel;
	public SpriteText lvlField;
	public SpriteText expField;
	public UIProgressBar expBar;
	
	public int tickUp = 10;
	
	public UIButton buttonHardCurrency;
	public UIButton buttonSoftCurrency;
	public UIButton buttonEnergy;
	
	public bool active
	{
		get
		{
			return mActiveCount > 0;
		}
		// Stores 1 or 0 and calls SetActiveRecursively only when the result differs from before,
		// so repeated sets do nothing.
		set
		{
			bool wasActive = active;
			if (value == true)
			{
				mActiveCount = 1;
			}
			else
			{
				mActiveCount = 0;
			}
			if(Mathf.Abs(mActiveCount) >= 3)
			{
				GrDebug.warning("WOAH this active count is outta control! " + mActiveCount);
			}
			
			if (wasActive != active)
			{
				this.gameObject.SetActiveRecursively(active);
			}
		}
	}
	
	public void enableButtons(bool hard, bool soft, bool energy)
	{
		if (buttonHardCurrency != null)
		{
			buttonHardCurrency.controlIsEnabled = hard;
		}
		if (buttonSoftCurrency != null)
		{
			buttonSoftCurrency.controlIsEnabled = soft;
		}
		if (buttonEnergy != null)
		{
			buttonEnergy.controlIsEnabled = energy;
		}
	}
	
	void Start()
	{
		#region Find me a camera to render too!
		Camera cam = null;
		foreach (Camera curCam in Camera.allCameras)
		{
			if (curCam.name == "Camera2d")
			{
				cam = curCam;
				break;
			}
		}
		if (cam != null)
		{
			Component[] components = this.GetComponentsInChildren<Component>();
			foreach (Component curComponent in components)
			{
				IUseCamera cameraUi = curComponent as IUseCamera;
				if (cameraUi != null)
				{
					cameraUi.RenderCamera = cam;
				}
				
				EZScreenPlacement ezPosition = curComponent as EZScreenPlacement;
				if (ezPosition != null)
				{
					ezPosition.PositionOnScreen();
				}
			}
		}
		#endregion
		
		initialSetup();
	}
	
	/// <summary>
	/// Does nothing unless the profile and both its XP and energy managers exist; values are cast
	/// to int.
	/// </summary>
	public void initialSetup()
	{
		PlayerProfile profileData = Main.instance.playerProfile;
		if (profileData != null)
		{
			XpManager xpData = profileData.xpManager;
			EnergyManager energyData = profileData.energyManager;
			if ((xpData != null) && (energyData != null))
			{
				setBucks((int) profileData.hardCurrency);
				setCoins((int) profileData.softCurrency);
				setXP((int) xpData.currentLevelXp, (int) xpData.levelXpTotal, (int) xpData.currentLevel);
				setEnergy((int) energyData.energy, (int) energyData.capacity);
			}
		}
	}
	
	void Update()
	{
		if (playerCoinsA != playerCoins)
		{
			playerCoinsA += CountUpTweened(playerCoins, playerCoinsA);
			updateCoinsUI();
		}
		
		if (playerBucksA != playerBucks)
		{
			playerBucksA += CountUpTweened(playerBucks, playerBucksA);
			updateBucksUI();
		}
		
		if (playerEnergyA != playerEnergyCur)
		{
			playerEnergyA += CountUpTweened(playerEnergyCur, playerEnergyA);
			updateEnergyUI();
		}
		
		if (playerXPA != playerXP)
		{
			// A target below the shown XP, as when current-level XP restarts after a level-up,
			// snaps the shown value to 0 so it counts up from there.
			if (playerXPA > playerXP)
			{
				playerXPA = 0;
			}
			else
			{
				playerXPA += CountUpTweened(playerXP, playerXPA);
			}
			updateXPUI();
		}
	}
	
	/// <summary>
	/// Steps a tickUp-th of the gap, rounded away from zero so it never stalls: toward 100 from 0
	/// with tickUp 10 it moves 10, then 9, and a gap of 5 still moves 1. For tickUp of 1 or more a
	/// step never passes the target.
	/// </summary>
	private int CountUpTweened(int a, int b)
	{
		float raw = ((float) a - (float) b) / tickUp;
		float signed = Mathf.Sign(raw);
		return (int) (signed * Mathf.CeilToInt(Mathf.Abs(raw)));
	}
	
	private void updateCoinsUI()
	{
		// The format groups digits and prints zero as "0", e.g. 1234567 becomes "1,234,567".
		coinField.Text = playerCoinsA.ToString("###,###,##0");
	}
	
	private void updateBucksUI()
	{
		buckField.Text = playerBucksA.ToString("###,###,##0");
	}
	
	private void updateEnergyUI()
	{
		energyField.Text = playerEnergyA.ToString("##0");
		energyBar.Value = ((float) playerEnergyA) / playerEnergyMax;
	}
	
	private void updateXPUI()
	{
		// From level 10 xpLable returns null, which string concatenation treats as empty, so the "
		// XP" suffix is dropped.
		expField.Text = string.Format("{0}/{1}", playerXPA, xpToLevel) + xpLable();
		lvlField.Text = string.Format(" {0}", playerLevel);
		expBar.Value = ((float) playerXPA) / xpToLevel;
	}
	
	private string xpLable()
	{
		string lable;
		if (playerLevel < 10)
		{
			lable = " XP";
		}
		else
		{
			lable = null;
		}
		return lable;
	}
	
	/// <summary>
	/// Writes targets only; the fields are redrawn by Update as the displayed copies move, not
	/// here.
	/// </summary>
	public void updateData()
	{
		PlayerProfile profileData = Main.instance.playerProfile;
		if (profileData != null)
		{
			XpManager xpData = profileData.xpManager;
			EnergyManager energyData = profileData.energyManager;
			if ((xpData != null) && (energyData != null))
			{
				playerBucks = (int) profileData.hardCurrency;
				playerCoins = (int) profileData.softCurrency;
				playerXP = (int) xpData.currentLevelXp;
				xpToLevel = (int) xpData.levelXpTotal;
				playerLevel = (int) xpData.currentLevel;
				playerEnergyCur = (int) energyData.energy;
				playerEnergyMax = (int) energyData.capacity;
			}
		}
	}
	
	/// <summary>
	/// Redraws every field from the displayed copies without changing them.
	/// </summary>
	public void refresh()
	{
		updateCoinsUI();
		updateBucksUI();
		updateEnergyUI();
		updateXPUI();
	}
	
	public void setCoins(int val)
	{
		playerCoins = val;
		playerCoinsA = val;
		updateCoinsUI();
	}
	
	public void setBucks(int val)
	{
		playerBucks = val;
		playerBucksA = val;
		updateBucksUI();
	}
	
	public void setEnergy(int val, int maxval)
	{
		playerEnergyCur = val;
		playerEnergyA = val;
		playerEnergyMax = maxval;
		updateEnergyUI();
	}
	
	public void setXP(int val, int maxval, int level)
	{
		playerLevel = level;
		playerXP = val;
		playerXPA = val;
		xpToLevel = maxval;
		updateXPUI();
	}
}
