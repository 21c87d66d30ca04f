/*
 * Extends the store info panel with gun stat fields and, in Awake, creates an upgrade button from
 * a prefab under ButtonAttach.
 */
using UnityEngine;
using EZGUI;

public class Store_BackInfoPanelGun : Store_BackInfoPanel 
{
    public SpriteText				statNamesField;
    public SpriteText				statValuesField;
    
    //the final stat
    public SpriteText				finishTitle;
    public SpriteText				finishValue;
    
    public Transform ButtonAttach;
    public UIButton UpgradeButtonPrefab;
    public UIButton UpgradeButton;

    void Awake()
    {
        if (UpgradeButtonPrefab != null)
        {
            UpgradeButton = Instantiate(UpgradeButtonPrefab) as UIButton;
            // After parenting, the local position is zeroed so the button sits on ButtonAttach;
            // the fixed name lets the button be found by name.
            UpgradeButton.transform.parent = ButtonAttach;
            UpgradeButton.transform.localPosition = Vector3.zero;
            UpgradeButton.name = "BackPanelGunUpgradeButton";
        }
    }

}
