/*
 * Extends the yes/no popup with a set of package item icons whose colour animation can be switched
 * on or off per slot. enableColorAnimation sets a per-slot flag and starts or stops that icon's
 * animation. While a slot's flag is set, Update reapplies the icon sprite's current Color through
 * SetColor on every frame. Awake sizes the flag array to match packItemIcons, so slot indexes line
 * up with the icon array.
 */
using System;
using UnityEngine;
using EZGUI;
using Scoring;

public class Popup_Package : Popup_GUI
{

    public GameObject[] packItemIcons;
    public SpriteText[] packItemText;
    public GameObject[] packItemCount;
    public SpriteText[] packItemCountText;
    public GameObject[] packItemRibbon;
    public SpriteText[] packItemRibbonText;
    public SpriteText timeRemaining;
    public SpriteText percentOffText;
    public float itemRotationTime = 1.5f;
    public Vector2 iconMaxDimensions = new Vector2(450.0f, 128.0f);
    public float popupWidth = 1100.0f;
    /// <summary>
    /// One flag per icon slot; the four-slot default is replaced in Awake by an array of
    /// packItemIcons.Length.
    /// </summary>
    bool[] mAnimateIconColor = new bool[4];

    /// <summary>
    /// Ignores indexes past the flag array. Turning a slot on rewinds and replays its animation
    /// from the start, and turning it off stops the animation and resets the sprite to white.
    /// </summary>
    public void enableColorAnimation(uint index, bool b)
    {
        if (index < mAnimateIconColor.Length)
        {
            mAnimateIconColor[index] = b;

            UnityEngine.Animation packAnim = getIconAnimation(index);
            if (packAnim != null)
            {
                if (b)
                {
                    packAnim.Rewind();
                    packAnim.Play();
                }
                else
                {
                    packAnim.Stop();
                    SimpleSprite rewardIcon = getIcon(index);
                    if (rewardIcon != null)
                    {
                        rewardIcon.Color = Color.white;
                    }
                }
            }
        }
    }

    void Awake()
    {
        mAnimateIconColor = new bool[packItemIcons.Length];
        for (int i = 0; i < mAnimateIconColor.Length; ++i ) {
            mAnimateIconColor[i] = false;
        }
    }

    /// <summary>
    /// Loops over the shorter of the two arrays so that a mismatch in length cannot index past
    /// either one.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < Math.Min(packItemIcons.Length, mAnimateIconColor.Length); ++i)
        {
            if (mAnimateIconColor[i])
            {
                SimpleSprite rewardIcon = getIcon((uint)i);
                if (rewardIcon != null)
                {
                    rewardIcon.SetColor(rewardIcon.Color);
                }
            }
        }
    }



    /// <summary>
    /// Returns null for an index past the array or an empty slot; getIconAnimation below uses the
    /// same checks.
    /// </summary>
    SimpleSprite getIcon(uint index)
    {
        if (index < packItemIcons.Length && packItemIcons[index] != null)
        {
            return packItemIcons[index].GetComponent<SimpleSprite>();
        }
        return null;
    }

    UnityEngine.Animation getIconAnimation(uint index)
    {
        if (index < packItemIcons.Length && packItemIcons[index] != null)
        {
            return packItemIcons[index].animation;
        }
        return null;
    }
}
