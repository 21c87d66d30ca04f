/*
 * Flashes a renderer's alpha on a cosine wave while flashing is on and restores full opacity when
 * it is turned off; setFlashing switches the state, and Update does the animating each frame.
 */
using UnityEngine;

// A camera pan arrow that flashes while the camera nears the end of its spline.
public class CameraButton : MonoBehaviour
{
    public float flashesPerSecond = 2.0f;

    private bool mFlashing;
    private float mTime;

    public void setFlashing(bool flashing)
    {
        if (mFlashing == flashing)
        {
            return;
        }
        mFlashing = flashing;
        mTime = 0.0f;
        if (!mFlashing)
        {
            setAlpha(1.0f);
        }
    }

    private void Update()
    {
        if (!mFlashing)
        {
            return;
        }
        mTime += Time.deltaTime;
        // With 2 flashes per second the alpha runs 1 → 0 → 1 every 0.5 s; at mTime 0.25 the cosine
        // is -1, so the alpha is 0.
        setAlpha(0.5f + 0.5f * Mathf.Cos(mTime * flashesPerSecond * 2.0f * Mathf.PI));
    }

    private void setAlpha(float alpha)
    {
        if (renderer != null)
        {
            Color color = renderer.material.color;
            color.a = alpha;
            renderer.material.color = color;
        }
    }
}
