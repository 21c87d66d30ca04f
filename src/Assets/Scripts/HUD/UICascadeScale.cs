/*
 * StartCascadeIn records each child's scale (only once while the child count stays the same) and
 * sets the scales to zero; Update then grows each child back to its recorded scale, with child i
 * starting i × delay seconds later, and stops once all are full size.
 */
using UnityEngine;

// Scales the children in one after the other.
public class UICascadeScale : MonoBehaviour
{
    public float duration = 0.2f;   // seconds per child
    public float delay = 0.05f;     // seconds between two children

    private Vector3[] mScales;
    private float mTime = -1.0f;

    public void StartCascadeIn()
    {
        int count = transform.childCount;
        if (mScales == null || mScales.Length != count)
        {
            mScales = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                mScales[i] = transform.GetChild(i).localScale;
            }
        }
        for (int i = 0; i < count; i++)
        {
            transform.GetChild(i).localScale = Vector3.zero;
        }
        mTime = 0.0f;
    }

    private void Update()
    {
        if (mTime < 0.0f)
        {
            return;
        }
        mTime += Time.deltaTime;

        bool done = true;
        for (int i = 0; i < mScales.Length && i < transform.childCount; i++)
        {
            // With the defaults, child 2 starts at 0.1 s and reaches full scale at 0.3 s; at 0.2 s
            // it is at half scale.
            float t = Mathf.Clamp01((mTime - i * delay) / duration);
            transform.GetChild(i).localScale = mScales[i] * t;
            done &= t >= 1.0f;
        }
        if (done)
        {
            mTime = -1.0f;
        }
    }
}
