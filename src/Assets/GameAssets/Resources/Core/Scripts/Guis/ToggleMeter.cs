using UnityEngine;

// A hud button with a meter that empties as the query says (xray battery, combo time, consumable).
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

        float percentage;
        if (percentageQuery(out percentage))
        {
            mPercentage = Mathf.Clamp01(percentage);
        }
        else
        {
            // finished: back to the default icon until a new query is set
            percentageQuery = null;
            mPercentage = 0.0f;
            mIcon = null;
            refreshIcon();
        }

        if (meter != null)
        {
            meter.localScale = new Vector3(mPercentage, 1.0f, 1.0f);
        }
    }
}
