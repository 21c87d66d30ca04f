using UnityEngine;

// The hud's magazine: one icon per bullet, spent bullets hidden.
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
                bullets[i].enabled = i < mBulletCount;
            }
        }
    }
}
