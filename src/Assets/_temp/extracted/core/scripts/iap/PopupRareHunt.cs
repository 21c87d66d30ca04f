/*
 * Fills a confirmation popup for a rare hunt mission. setupRareHunt sets the target's icon, a
 * title and body with the animal names filled in, and up to two reward rows; update keeps the
 * countdown current, and isValid reports whether the hunt is still running.
 */
using UnityEngine;
using System;

public class PopupRareHunt : PopupConfirmation
{
    private Popup_RareHunt mGUI;
	private GrMission mRareHunt;

    protected PopupRareHunt(GameObject obj) : base(obj)
    {
        if( obj != null )
        {
			mGUI = obj.GetComponentInChildren<Popup_RareHunt>();
        }
    }
     
	public static PopupRareHunt create()
	{
        return create(null);
    }

    public static PopupRareHunt create(string optionalPrefab)
    {
        if (string.IsNullOrEmpty(optionalPrefab))
        {
            return create("Core/Prefabs/PopupRareHunt");
        }

        GameObject obj = instantiate(optionalPrefab);

        if (obj != null)
        {
            return new PopupRareHunt(obj);
        }

        return null;
    }

	public static void destroyAndNull(ref PopupRareHunt popup)
	{
		if(popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}

    public override void destroy()
    {
        base.destroy();
    }

    public void setRemainingTime(string text)
    {
		if( mGUI != null && mGUI.timeRemaining != null )
		{
        	mGUI.timeRemaining.Text = text;
		}
    }
    
    public bool isValid()
    {
		// False until setupRareHunt has stored a mission, then true only while that mission has
		// not expired.
		if (mRareHunt != null)
		{
			return !mRareHunt.expired;
		}
		return false;
    }

    public void update()
    {
		if (mRareHunt != null) 
		{
			setRemainingTime(mRareHunt.getRemainingTime(false));
		}
    }

	public void setupRareHunt(GrMission rareHunt)
	{
		if (rareHunt == null)
		{
			return;
		}

		mRareHunt = rareHunt;

		GrAnimalData animalData = mRareHunt.getTargetAnimalDataForRareHunt();

		// Without animal data, the icon stays as the prefab set it.
		if (animalData != null)
		{
			setItemIcon(animalData.targetIconPath);
		}

		// Set the title
		string str1 = contextualStringReplace(GrUtils.getLocalizedString("store:rarehunt_popup_spotted"));

		setTitle(str1);

		// the main body
		string str2 = contextualStringReplace(GrUtils.getLocalizedString("store:rarehunt_popup_body"));

		mGUI.SetBody(str2);

		// Rewards fill the slots in order: the custom reward description first if there is one,
		// then gold if it is above zero. Example: no custom text and 50 gold puts gold in slot 0
		// and clears slot 1.
		int rewardIndex = 0;
		string str3 = mRareHunt.getMissionReward().getCustomRewardDescription();

		if (!string.IsNullOrEmpty(str3))
		{
			mGUI.setRewardItem(rewardIndex, "Core/GUI/Store/StoreItems/goldenguns", str3);
			rewardIndex++;
		}
		
		if (mRareHunt != null)
		{
			uint hardReward = mRareHunt.getMissionReward().GoldReward;
			if (hardReward > 0)
			{
				string str5 = string.Format(GrUtils.getLocalizedString("store:rarehunt_popup_hard_currency_reward"), Globals.sCashCharacter, hardReward);
				mGUI.setRewardItem(rewardIndex, "Core/GUI/Store/StoreItems/bank_megastack", str5);
				rewardIndex++;
			}
		}

		// Whichever of the two slots went unused above is cleared so no stale reward remains.
		for (int i = rewardIndex; i < 2; i++)
		{
			mGUI.clearRewardItem(i);
		}
	}

	protected string contextualStringReplace(string str)
	{
		// Requires mRareHunt to be set, which setupRareHunt does before calling this.
		GrAnimalData animalData = mRareHunt.getTargetAnimalDataForRareHunt();
		if (animalData != null)
		{
			// "[target_animal]" cannot match inside "[target_animal_plural]" because of the
			// closing bracket, so the two replacements do not interfere.
			str = str.Replace("[target_animal]", animalData.displayName);
			str = str.Replace("[target_animal_plural]", animalData.displayNamePlural);

		}
		return str;
	}
}
