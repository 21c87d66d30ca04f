/*
 * Puts a 3D trophy model, loaded from the player's trophy data, under trophyHandle inside the
 * popup.
 */
using UnityEngine;
using EZGUI;

public class Popup_TrophyComplete : Popup_GUI
{
    public SpriteText[] rewardText;
    public Transform trophyHandle;

    public void setTrophy(string trophyBaseName)
    {
        TrophyData data = Main.instance.playerProfile.trophyData;

        if (trophyHandle != null)
        {
            GameObject trophyObject = data.instantiateTrophy(trophyBaseName, trophyHandle);
            if (trophyObject != null)
            {
                // The model is moved to the handle's layer, recursively, so it renders with the
                // same camera as the popup.
                GrUnity.setLayersRecursively(trophyObject.transform, trophyHandle.gameObject.layer);
            }
        }
    }

}
