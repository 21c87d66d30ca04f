/*
 * Drives a yes/no popup whose text fields and buttons are filled by the setters below, and turns a
 * button tap into a PopupResponse for the base popup. Each setter does nothing when given null or
 * when its target field is unassigned. SetYes and SetNo create a missing button through its
 * spawner before labelling it. Start wires the existing buttons to buttonDelegate, passing an
 * EResponse name as the parameter string. buttonDelegate maps that string back to a response and,
 * once no animation is playing, either sends the response at once or animates the popup out.
 */
using UnityEngine;
using EZGUI;
using Scoring;

public class Popup_GUI : PopupBase_GUI
{
    /// <summary>
    /// These names are the parameter strings given to each button in Start and parsed back in
    /// buttonDelegate, so renaming a member changes what a tap reports.
    /// </summary>
    public enum EResponse
    {
        No,
        Yes,
        Unknown
    }

    public AutoButtonSpawner YesSpawner;
    public AutoButtonSpawner NoSpawner;
    public UIButton Yes;
    public UIButton No;

    public SpriteText MainTitle;
    public SpriteText Title;
    public SpriteText Body;
    public SpriteText iconText;
    public SpriteText costText;
    public GameObject itemIcon;

    public bool isPersistent = false;

    /// <summary>
    /// Writes both the lowercase text member and the Text property, as the title, body and
    /// item-text setters do; SetCost writes only Text.
    /// </summary>
    public void setMainTitle(string newString)
    {
        if (newString!=null && MainTitle!=null)
        {
            MainTitle.text = newString;
            MainTitle.Text = newString;
        }
    }
    public void SetTitle(string newString)
    {
        if (newString != null && Title != null)
        {
            Title.text = newString;
            Title.Text = newString;
        }
    }

    public void SetBody(string newString)
    {
        if (newString != null && Body != null)
        {
            Body.text = newString;
            Body.Text = newString;
        }
    }

    public void SetCost(string newString)
    {
        if (newString != null && costText != null)
        {
            costText.Text = newString;
        }
    }

    /// <summary>
    /// With no Yes button yet, one is spawned from YesSpawner with a null definition name; an empty
    /// string then hides the button instead of labelling it.
    /// </summary>
    public void SetYes(string newString)
    {
        if (newString != null)
        {
            if ( Yes == null )
                spawnYes(null);
            setButtonText(Yes, newString);
        }
    }

    public void SetNo(string newString)
    {
        if (newString != null)
        {
            if ( No == null )
                spawnNo(null);
            setButtonText(No, newString);
        }
    }

    public void SetItemText(string newString)
    {
        if (newString != null && iconText != null)
        {
            iconText.text = newString;
            iconText.Text = newString;
        }
    }


    /// <summary>
    /// Replaces the Yes reference with whatever the spawner returns, and leaves it untouched when
    /// no spawner is assigned.
    /// </summary>
    public void spawnYes(string defName)
    {
        if (YesSpawner != null)
        {
            Yes = YesSpawner.spawn(defName);
        }
    }

    public void spawnNo(string defName)
    {
        if (NoSpawner != null)
        {
            No = NoSpawner.spawn(defName);
        }
    }

    private void Awake()
    {
        
    }
    /// <summary>
    /// Delegates are assigned only here, so only buttons that exist when Start runs are wired to
    /// buttonDelegate.
    /// </summary>
    private void Start()
    {
        if (Yes != null)
        {
            Yes.setDelegate(this.buttonDelegate, EResponse.Yes.ToString());
        }

        if (No != null)
        {
            No.setDelegate(this.buttonDelegate, EResponse.No.ToString());
        }

        // Any other button under a child spawner reports Unknown; Yes and No are skipped so their
        // own parameters are not overwritten.
        AutoButtonSpawner[] buttons = gameObject.GetComponentsInChildren<AutoButtonSpawner>();
        foreach (AutoButtonSpawner b in buttons)
        {
            if (b != null )
            {
                UIButton ubb = b.getButton();
                if ( ubb != null && ubb != Yes && ubb != No )
                {
                    ubb.setDelegate(this.buttonDelegate, EResponse.Unknown.ToString());
                }
            }
        }

    }

    /// <summary>
    /// The label is taken out of localization before the text is written; a null or empty string
    /// clears the label and deactivates the button, for example SetNo("") hides No.
    /// </summary>
    private void setButtonText(UIButton button,string str)
    {
        if ( button != null && button.spriteText != null)
        {
            button.spriteText.unregisterLocalized();
            if (!string.IsNullOrEmpty(str))
            {
                button.gameObject.active = true;
                button.Text = str;
            }
            else
            {
                button.Text = string.Empty;
                button.gameObject.active = false;
            }
            
        }
    }

    /// <summary>
    /// Records the response even while an animation is playing, but sends or closes only when no
    /// animation is running, so a tap during an animation changes mResponse without ending the
    /// popup.
    /// </summary>
    public void buttonDelegate(UIButton button, string param)
    {
        EResponse r = EResponse.Unknown;
        GrUtils.stringToEnum(param, out r);

        switch ( r )
        {
            case EResponse.Yes:
                mResponse = PopupResponse.Yes;
                break;
            case EResponse.No:
                mResponse = PopupResponse.No;
                break;
            default:
                mResponse = PopupResponse.Unknown;
                break;
        }

        if (!animation.isPlaying)
        {
            // A persistent popup reports without animating out, so it stays on screen after the
            // tap.
            if (isPersistent)
            {
                sendResponse();
            }
            else
            {
                animateOut();
            }
        }

        // The tapped button's name is stored on the shared on-screen button info after every tap,
        // including taps made during an animation.
        GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
    }
}
