/*
 * Drives a loading screen's widgets. It sets the title text and the progress-bar value, turns a
 * back button on or off, and switches between a detailed and a simple layout. Visibility and mode
 * are cached, so setVisible touches the object tree only when one of them changes.
 * enableBackButton holds the last back-button state set here, and isBackButtonEnable reads it
 * back.
 */
using UnityEngine;

public class LoadingScreen_MainGUIO : MonoBehaviour
{
    public SpriteText titleText;

    public Hunt_Info huntInfo;

    public UIProgressBar loadingBar;

    public UIButton fullscreenButton;

    public UIButton backButton;

    public GameObject detailedObject;

    public GameObject simpleObject;

    public SpriteText flavorText;

    public SpriteText tipText;

    public bool enableBackButton;

    private bool mVisible = true;

    private LoadingScreen.DisplayMode mMode = LoadingScreen.DisplayMode.DetailedHunt;

    public void setTitle(string newString)
    {
        if (this.titleText != null)
        {
            this.titleText.text = newString;
            this.titleText.Text = newString;
        }
    }

    public void setLoadingValue(float Value)
    {
        if (this.loadingBar != null)
        {
            this.loadingBar.Value = Value;
        }
    }

    /// <summary>
    /// If backButton is null, the method returns before enableBackButton is updated, so
    /// isBackButtonEnable keeps reporting its earlier value.
    /// </summary>
    public void setStatusOfBackButton(bool enable)
    {
        if (backButton == null)
        {
            return;
        }

        if (enable == true)
        {
            enableBackButton = enable;
            backButton.SetControlState(UIButton.CONTROL_STATE.NORMAL);

            // The button's own renderers and those of all its children are switched with the
            // control state, so a disabled button is hidden as well as inactive.
            Renderer[] objArray = backButton.gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < objArray.Length; i++)
            {
                objArray[i].enabled = true;
            }
        }
        else
        {
            enableBackButton = enable;
            backButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);

            Renderer[] objArray = backButton.gameObject.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < objArray.Length; i++)
            {
                objArray[i].enabled = false;
            }
        }
    }

    public bool isBackButtonEnable()
    {
        return enableBackButton;
    }

    public void initBackButtonEnable()
    {
        enableBackButton = false;
    }

    /// <summary>
    /// A call with the same mode and visibility as the cached ones does nothing. mVisible starts
    /// true and mMode starts as DetailedHunt, so a first call of setVisible(DetailedHunt, true)
    /// leaves simpleObject active.
    /// </summary>
    public void setVisible(LoadingScreen.DisplayMode mode, bool b)
    {
        if (this.mVisible != b || this.mMode != mode)
        {
            this.mMode = mode;
            this.mVisible = b;
            if (!this.mVisible)
            {
                base.gameObject.SetActiveRecursively(false);
            }
            else
            {
                // The whole tree is reactivated first, then the unused layout is turned off. Any
                // mode other than DetailedHunt hides detailedObject.
                base.gameObject.SetActiveRecursively(true);
                if (this.mMode == LoadingScreen.DisplayMode.DetailedHunt)
                {
                    if (this.simpleObject != null)
                    {
                        this.simpleObject.SetActiveRecursively(false);
                    }
                }
                else if (this.detailedObject != null)
                {
                    this.detailedObject.SetActiveRecursively(false);
                }
            }
        }
    }

    public bool getVisible()
    {
        return this.mVisible;
    }
}
