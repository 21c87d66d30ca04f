/*
 * Shows a "searching" message with the animal icon for messageDelaySearching seconds, then
 * switches to a found or not-found message. reset starts the search display and restarts the
 * timer, and Start calls it once. Update counts time until the delay is reached and then calls
 * searchComplete. animalName and animalIconPath must be set before reset runs, because both are
 * read there.
 */
using UnityEngine;
using EZGUI;


/// <summary>
/// Just controls popping from search->found and displaying the animals name.
/// </summary>
public class RareHuntSearchUI : MonoBehaviour
{
    public SpriteText centeredText;
    public SpriteText iconText;
    public SimpleSprite icon;
    
    public float messageDelaySearching = 5.0f;
    
    public delegate void OnSearchAnimComplete();
    
    [HideInInspector]
    public bool animalFound = false;
    
    public OnSearchAnimComplete onSearchAnimComplete = null;
    
    [HideInInspector]
    public string animalName = string.Empty;
    
    [HideInInspector]
    public string animalIconPath = string.Empty;
    
    /// <summary>
    /// Elapsed search time; once it reaches messageDelaySearching, Update stops counting.
    /// </summary>
    private float mTime = 0.0f;
    
    /// <summary>
    /// Formats the localized searching string with animalName and shows the icon again, in case a
    /// previous not-found result hid it.
    /// </summary>
    public void reset()
    {
        centeredText.Text = string.Empty;
        iconText.Text = string.Format(GrUtils.getLocalizedString("core:rarehunt_searching"), animalName);
        icon.gameObject.SetActiveRecursively(true);
        GuiStoreUtils.setTextureOnGameObject(animalIconPath, icon.gameObject);
        mTime = 0.0f;
    }
    
    /// <summary>
    /// Setting mTime to the delay stops the Update countdown, so calling this directly ends the
    /// search early without a second call later; the callback fires only on the found path.
    /// </summary>
    public void searchComplete()
    {
        mTime = messageDelaySearching;
        
        if (animalFound) 
        {
            centeredText.Text = string.Empty;
            iconText.Text = string.Format(GrUtils.getLocalizedString("core:rarehunt_found"), animalName);
            
            if (onSearchAnimComplete != null) 
            {
                onSearchAnimComplete();
            }
        }
        else
        {
            // Not found hides the icon and moves the message to the centered field.
            icon.gameObject.SetActiveRecursively(false);
            iconText.Text = string.Empty;
            centeredText.Text = string.Format(GrUtils.getLocalizedString("core:rarehunt_notfound"), animalName);
        }
    }

    // Use this for initialization
    void Start()
    {
        reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (mTime < messageDelaySearching)
        {
            // Fires on the frame that crosses the delay: with a delay of 5, mTime 4.98 and
            // deltaTime 0.03 reach 5.01, searchComplete runs and sets mTime to 5, and the
            // following add leaves 5.03, so later frames do nothing.
            if (mTime + Time.deltaTime >= messageDelaySearching) 
            {
                searchComplete();
            }
            mTime += Time.deltaTime;
        }
    }
}
