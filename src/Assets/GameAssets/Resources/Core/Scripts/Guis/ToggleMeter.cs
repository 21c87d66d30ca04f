using UnityEngine;

// A hud button with a meter filled as its query says (xray battery, combo time, consumable left).
public class ToggleMeter : MonoBehaviour
{
    public delegate bool PercentageQuery(out float percentage);

    public PercentageQuery percentageQuery;
    public SpriteText text;
    public Renderer icon;
    public Transform meter;

    private Texture mDefaultIcon;
    private Texture mIcon;
    private float mPercentage;

    public void SetIcon(Texture texture)
    {
        if (icon != null && mDefaultIcon == null)
        {
            mDefaultIcon = icon.material.mainTexture;
        }
        mIcon = texture;
        refreshIcon();
    }

    public void refreshIcon()
    {
        if (icon != null && (mIcon != null || mDefaultIcon != null))
        {
            icon.material.mainTexture = mIcon != null ? mIcon : mDefaultIcon;
        }
    }

    private void Update()
    {
        if (percentageQuery == null)
        {
            return;
        }

        // the query answers true once it is done (an item used up, a value that stops changing):
        // the meter keeps that last value, lets the query go and shows its default icon again
        float percentage;
        bool done = percentageQuery(out percentage);
        mPercentage = Mathf.Clamp01(percentage);
        if (done)
        {
            percentageQuery = null;
            mIcon = null;
            refreshIcon();
        }

        if (meter != null)
        {
            meter.localScale = new Vector3(mPercentage, 1.0f, 1.0f);
        }
    }
}
