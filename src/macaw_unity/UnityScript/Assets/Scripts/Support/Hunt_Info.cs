/*
 * Controls one mission entry in a selectable list: reward, cost and requirement text, lock and
 * completed overlays, a night icon, and the selection highlight. A tap on the radio button calls
 * the OnSelected callback with the stored mission index. Update watches the radio button's value
 * and retints the frame and background and plays a sheen animation whenever it changes. The lock
 * and completed overlays are created from prefabs on demand, parented under this object, and
 * destroyed when cleared.
 */
using UnityEngine;

public class Hunt_Info : MonoBehaviour
{
    public delegate void OnSelected(UIRadioBtn button, int missionIndex);

    public enum eStatusColor
    {
        Block,

        Hard,

        Easy
    }

    public SpriteText descField;

    public SpriteText expField;

    public SpriteText coinField;

    public SpriteText goldField;

    public SpriteText costField;

    public SpriteText requiredField;

    public SpriteText rewardsLable;

    public SimpleSprite huntIcon;

    public SimpleSprite nightIcon;

    public string rewardText = "core:hunt_rewardcolon";

    public string freeText = "core:hunt_free";

    public UIRadioBtn hunt;

    public SpriteNineSlice frame;

    public SimpleSprite background;

    public Transform sheen;

    public Color[] selectTints;

    public Color[] requireColor;

    public GameObject lockedResourceRef;

    public GameObject completedResourceRef;

    /// <summary>
    /// Set through setButtonDelegate. Taps are ignored while it is null.
    /// </summary>
    private OnSelected mOnSelected;

    private int mMissionIndex;

    /// <summary>
    /// Holds a value from setValue given before Awake, so it can be applied once the button is
    /// wired.
    /// </summary>
    private bool initValue;

    private int rewardCoins;

    private int rewardExp;

    private GameObject mLockedObject;

    private GameObject mCompletedObject;

    private void Awake()
    {
        if (this.hunt != null)
        {
            this.hunt.SetInputDelegate(this.onHuntInput);
            // Applies any setValue made before Awake ran.
            this.hunt.Value = this.initValue;
        }
    }

    public void setValue(bool b)
    {
        if (this.hunt != null)
        {
            this.hunt.Value = b;
        }
        // Stored even when hunt is null, so the value survives until Awake.
        this.initValue = b;
    }

    public void setDesc(string newString)
    {
        // Writes both the raw text field and the Text property. Other setters in these files do
        // the same.
        this.descField.text = newString;
        this.descField.Text = newString;
    }

    public void setExp(int val)
    {
        this.rewardExp = val;
        // Zero or negative rewards show nothing. For example, 50 shows as the XP character
        // followed by 50.
        if (val > 0)
        {
            this.expField.Text = Globals.sXpCharacter + val;
        }
        else
        {
            this.expField.Text = string.Empty;
        }
        // Refreshes the shared "rewards" label, because it depends on both the coin and XP values.
        this.HasReward();
    }

    /// <summary>
    /// Shows the localized rewards heading when either coins or XP are above zero, and clears it
    /// otherwise.
    /// </summary>
    public void HasReward()
    {
        if (rewardCoins > 0 || rewardExp > 0)
            this.rewardsLable.Text = GrUtils.getLocalizedString("core:hunt_rewardcolon");
        else
            this.rewardsLable.Text = string.Empty;
    }

    public void setCoins(int val)
    {
        this.rewardCoins = val;
        if (val > 0)
        {
            this.coinField.Text = Globals.sCoinCharacter + val;
        }
        else
        {
            this.coinField.Text = string.Empty;
        }
        this.HasReward();
    }

    public void setActive(bool value)
    {
        if (this.hunt != null)
        {
            this.hunt.gameObject.SetActiveRecursively(value);
        }
    }

    public void setComplete(bool value, bool playable)
    {
        // Creates the completed overlay only once. Repeated calls with true reuse the existing
        // instance and leave its darken layer as first set.
        if (value && this.mCompletedObject == null && this.completedResourceRef != null)
        {
            this.mCompletedObject = Object.Instantiate(this.completedResourceRef) as GameObject;
            
            // if this is a playable zone, turn off the Darken layer...
            GameObject darkLayer = GrUnity.findChildRecursively(this.mCompletedObject, "DarkenLayer");
            if (darkLayer != null)
            {
                Renderer r = darkLayer.GetComponent<Renderer>();
                if (r != null)
                {
                    // A playable zone gets no darkening, and an unplayable one is darkened.
                    if (playable)
                    {
                        r.enabled = false;
                    }
                    else
                    {
                        r.enabled = true;
                    }
                }
            }

            if (this.mCompletedObject != null)
            {
                // Parents the overlay to this entry and centers it at the entry's local origin.
                this.mCompletedObject.transform.parent = base.gameObject.transform;
                this.mCompletedObject.transform.localPosition = Vector3.zero;
            }
        }
        // Passing false removes the overlay, so a later true builds a fresh one.
        if (!value && this.mCompletedObject != null)
        {
            Object.Destroy(this.mCompletedObject);
            this.mCompletedObject = null;
        }
    }

    public void setBucks(int val)
    {
        // The gold field is optional. Unlike the other fields, it is null-checked.
        if (this.goldField != null)
        {
            if (val > 0)
            {
                this.goldField.Text = Globals.sCashCharacter + val;
            }
            else
            {
                this.goldField.Text = string.Empty;
            }
        }
    }

    public void setEnergyCost(int val)
    {
        if (val > 0)
        {
            this.costField.Text = Globals.sEnergyCharacter + val;
        }
        else
        {
            // Zero or negative cost shows the energy character with the localized "free" text.
            this.costField.Text = Globals.sEnergyCharacter + GrUtils.getLocalizedString("core:hunt_free");
        }
    }

    public void setTime(int val)
    {
    }

    public void setRequired(string newString, int color)
    {
        this.requiredField.text = newString;
        this.requiredField.Text = newString;
        // color indexes requireColor directly, so it must be within that array's bounds.
        this.requiredField.SetColor(this.requireColor[color]);
    }

    public void setButtonDelegate(OnSelected callback, int missionIndex)
    {
        this.mOnSelected = callback;
        this.mMissionIndex = missionIndex;
    }

    public void setLocked(bool b)
    {
        // Like setComplete, this creates the lock overlay at most once and destroys it on false.
        if (b && this.mLockedObject == null && this.lockedResourceRef != null)
        {
            this.mLockedObject = Object.Instantiate(this.lockedResourceRef) as GameObject;
            if (this.mLockedObject != null)
            {
                this.mLockedObject.transform.parent = base.gameObject.transform;
                this.mLockedObject.transform.localPosition = Vector3.zero;
            }
        }
        if (!b && this.mLockedObject != null)
        {
            Object.Destroy(this.mLockedObject);
            this.mLockedObject = null;
        }
    }

    public void setLockText(string text)
    {
        // Has an effect only while the lock overlay exists, so call setLocked(true) first.
        if (this.mLockedObject != null)
        {
            GameObject gameObject = GrUnity.findChildRecursively(this.mLockedObject, "UnlockText");
            if (gameObject != null)
            {
                SpriteText componentInChildren = gameObject.GetComponentInChildren<SpriteText>();
                if (componentInChildren != null)
                {
                    componentInChildren.Text = text;
                }
            }
        }
    }

    public void setNightIcon(bool b)
    {
        if (nightIcon != null)
        {
            this.nightIcon.renderer.active = b;
        }
    }

    private void setRenderEnabled(MonoBehaviour obj, bool b)
    {
        if (obj != null && obj.renderer != null)
        {
            obj.renderer.enabled = b;
        }
    }

    private void onHuntInput(ref POINTER_INFO ptr)
    {
        // Only taps select the mission. Other pointer events are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP && this.mOnSelected != null)
        {
            this.mOnSelected(hunt, mMissionIndex);
        }
    }

    /// <summary>
    /// The selection state last drawn. It starts false, so an entry that begins selected gets
    /// highlighted on its first Update.
    /// </summary>
    private bool selectStatus;

    private void Update()
    {
        if (this.frame == null)
            return;

        // Redraws only when the radio value has changed since the last frame. This requires
        // selectTints to have at least two entries and background and sheen to be set.
        if (this.hunt != null && this.hunt.Value != selectStatus)
        {
            if (hunt.Value)
            {
                frame.color = selectTints[1];
                // The nine-slice colour is applied only when its mesh is rebuilt, so the mesh is
                // rebuilt after every tint change.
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
    }
}
