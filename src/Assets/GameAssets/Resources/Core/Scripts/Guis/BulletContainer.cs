using UnityEngine;

// The hud's magazine: one icon per bullet; spent ones (and those past the gun's capacity) made clear,
// which leaves showing and hiding the whole hud to the hud.
public class BulletContainer : MonoBehaviour
{
    public Renderer[] bullets;

    private int mMaxAmmo;
    private int mBulletCount;

    public void setMaxAmmo(int count)
    {
        mMaxAmmo = count;
        mBulletCount = Mathf.Min(mBulletCount, mMaxAmmo);
        refresh();
    }

    public void setBulletCount(int count)
    {
        mBulletCount = Mathf.Clamp(count, 0, mMaxAmmo);
        refresh();
    }

    public void fire()
    {
        setBulletCount(mBulletCount - 1);
    }

    private void refresh()
    {
        if (bullets == null)
        {
            return;
        }
        for (int i = 0; i < bullets.Length; i++)
        {
            if (bullets[i] != null)
            {
                Color color = bullets[i].material.color;
                color.a = (i < mBulletCount) ? 1.0f : 0.0f;
                bullets[i].material.color = color;
            }
        }
    }
}
