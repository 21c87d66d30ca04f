/*
 * A results screen shown after the player levels up: it opens a level change popup, grants any
 * hard currency reward at open time, and reports dismissal to the sequence once the popup's
 * callback fires.
 */
using UnityEngine;

public class ResultsLevelUp : ResultsScreenBase
{
    private PopupConfirmation mPopup;

    public ResultsLevelUp()
    {
    }

    public override GameObject getObject()
    {
        if (mPopup != null)
        {
            return mPopup.gameObject;
        }
        return null;
    }

    public override void destroy()
    {
        PopupConfirmation.destroyAndNull(ref mPopup);
    }
    
    public override bool shouldOpen()
    {
        return GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged;        
    }

    public override bool open()
    {
        // Clearing the flag first makes shouldOpen return false afterwards, so the screen shows
        // once per level change.
        GrSingleton<GrChallengeGroupManager>.instance.PlayerLevelChanged = false;

        mPopup = PopupConfirmation.create("Core/Prefabs/PopUpLevelChange");

        string title = GrUtils.getLocalizedString("core:level_up_title");
        string body = GrUtils.getLocalizedString("core:level_up_body") + " " + Main.instance.playerProfile.xpManager.currentLevel + ".";
        mPopup.setAllText(title, body, GrUtils.getLocalizedString("core:generic_okay"), null);

        // Currency is granted when the popup opens, not when it is dismissed; the cost text below
        // shows the reward amount even when it is zero.
        if (GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward() > 0)
        {
            Main.instance.playerProfile.addHardCurrency((uint)GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward(), "Level " + Main.instance.playerProfile.xpManager.currentLevel + " Reward", "CREDIT_IN_GAME_AWARD");
        }

        mPopup.setCostText(GrSingleton<GrLevelUpReward>.instance.getHardCurrencyReward().ToString());

        mPopup.setItemIconText(GrUtils.getLocalizedString("core:level_up_energy_max"));
        
        mPopup.setCallback(onPopupDismissed, "destroyLevelUp", null);

        return base.open();
    }

    private void onPopupDismissed(PopupResponse response, string identifier, string extraInfo)
    {
        // The popup is destroyed and nulled first, so the destroy call the sequence makes after
        // dismissal finds nothing left.
        PopupConfirmation.destroyAndNull(ref mPopup);
        base.onDismissed();
    }
}
