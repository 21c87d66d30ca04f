/*
 * Fixed pair of a pickup item name and its weight, which GrPickUpTable reads when making a
 * weighted random choice.
 */
using UnityEngine;

public class GrPickUpEntity
{
    private string mPickUpName;
    private float mWeight;
    public GrPickUpEntity(string name, float weight)
    {
        mPickUpName = name;
        mWeight = weight;
    }
    public float weight
    {
        get
        {
            return mWeight;
        }
    }
    public string name
    {
        get
        {
            return mPickUpName;
        }
    }
}
