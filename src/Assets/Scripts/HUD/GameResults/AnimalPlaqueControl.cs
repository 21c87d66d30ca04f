/*
 * setup fills the plaque's texts, icon and complete mark; with a positive delay it also hides the
 * plaque at zero scale until Update counts the delay down and restores the saved scale.
 */
using UnityEngine;

// One animal's plaque: name, icon and kills out of the target; appears after a delay.
public class AnimalPlaqueControl : MonoBehaviour
{
    public SpriteText nameText;
    public SpriteText countText;
    public Renderer icon;
    public GameObject completeMark;

    private Vector3 mScale;
    /// <summary>
    /// A negative value means no reveal is pending, so Update does nothing.
    /// </summary>
    private float mDelay = -1.0f;

    public void setup(float delay, string title, string iconPath, int kills, int targets)
    {
        if (nameText != null)
        {
            nameText.Text = title;
        }
        if (countText != null)
        {
            // Shown as kills/targets, for example 3/5; the complete mark turns on once kills reach
            // the target.
            countText.Text = string.Format("{0}/{1}", kills, targets);
        }
        if (icon != null && !string.IsNullOrEmpty(iconPath))
        {
            Texture texture = Resources.Load(iconPath) as Texture;
            if (texture != null)
            {
                icon.material.mainTexture = texture;
            }
        }
        if (completeMark != null)
        {
            completeMark.SetActiveRecursively(kills >= targets);
        }

        // A delay of zero or less leaves the plaque visible at once.
        if (delay > 0.0f)
        {
            mScale = transform.localScale;
            mDelay = delay;
            transform.localScale = Vector3.zero;
        }
    }

    private void Update()
    {
        if (mDelay < 0.0f)
        {
            return;
        }
        mDelay -= Time.deltaTime;
        if (mDelay <= 0.0f)
        {
            mDelay = -1.0f;
            transform.localScale = mScale;
        }
    }
}
