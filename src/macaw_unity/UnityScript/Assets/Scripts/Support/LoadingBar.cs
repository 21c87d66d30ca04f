/*
 * Drives a loading display from loadStatus, a 0..1 value set from outside. Each frame it shows the
 * first loading string while below 1 and doneString at 1 or above, localized once the "core"
 * localization file has loaded. It also copies loadStatus to the radial meter.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour
{
    public float loadStatus;

    public string[] LoadingStrings;

    public string doneString;

    public AnimationCurve stringTiming;

    public float stringAnimTime;

    public SpriteText textString;

    public ProgressMeterRadial loadingBar;

    private void Start()
    {
        // With ClampForever, evaluating the curve past its last key returns the last key's value.
        this.stringTiming.postWrapMode = WrapMode.ClampForever;
    }

    private void Update()
    {
        string empty = string.Empty;
        if (this.loadStatus < 1f)
        {
            // Only the first entry is used, so LoadingStrings must have at least one element.
            empty = this.LoadingStrings[0];
        }
        else
        {
            empty = this.doneString;
        }
        if (!string.IsNullOrEmpty(empty))
        {
            if (GrSingleton<GrLocalizationManager>.instance.isFileLoaded("core"))
            {
                GrEzGui.setLocalizedText(this.textString, empty);
            }
            else
            {
                // A single space is used until localization is ready, rather than an unlocalized
                // key.
                this.textString.Text = " ";
            }
        }
        // Writes the meter only when the value has changed.
        if (this.loadingBar != null && this.loadingBar.Value != this.loadStatus)
        {
            this.loadingBar.Value = this.loadStatus;
        }
    }
}
