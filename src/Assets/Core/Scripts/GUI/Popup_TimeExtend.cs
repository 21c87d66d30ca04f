/*
 * Builds the parts of a time-extension popup on demand. Each create method instantiates its
 * prefab, attaches the copy under its own anchor transform at zero local offset and unit scale,
 * and returns the component the caller fills in. Each call makes a new copy.
 */
using UnityEngine;
using Scoring;
using EZGUI;

public class Popup_TimeExtend : Popup_GUI
{
    public Transform plaqueAttach;
    public GameObject plaquePrefab;
    public Transform badgeAttach;
    public GameObject badgePrefab;
    public Transform pointsAttach;
    public GameObject pointsPrefab;

    public SpriteText discountText;
    public SpriteText haveText;
    public AutoButtonSpawner yesSpawner2;

    public AnimalPlaqueControl createPlaque()
    {
        GameObject lootObj = Instantiate(plaquePrefab) as GameObject;
        Transform lootTransform = lootObj.transform;
        // Setting parent keeps the object's world position, so the local position and scale are
        // reset right after to place the copy exactly on the anchor.
        lootTransform.parent = plaqueAttach;
        lootTransform.localPosition = Vector3.zero;
        lootTransform.localScale = Vector3.one;
        
        return lootObj.GetComponent<AnimalPlaqueControl>();

    }

    public RankBadgeControl createBadge()
    {
        GameObject lootObj = Instantiate(badgePrefab) as GameObject;
        Transform lootTransform = lootObj.transform;
        lootTransform.parent = badgeAttach;
        lootTransform.localPosition = Vector3.zero;
        lootTransform.localScale = Vector3.one;

        return lootObj.GetComponent<RankBadgeControl>();
    }

    public SpriteText createPointsText()
    {
        GameObject lootObj = Instantiate(pointsPrefab) as GameObject;
        Transform lootTransform = lootObj.transform;
        lootTransform.parent = pointsAttach;
        lootTransform.localPosition = Vector3.zero;
        lootTransform.localScale = Vector3.one;
        
        // Unlike the plaque and badge, the points text is looked up in the children as well as on
        // the root of the copy.
        return lootObj.GetComponentInChildren<SpriteText>();
    }
}
