using UnityEngine;

// A health bar that slides toward its value and previews the damage of the next shot.
public class UIDeltaBar : MonoBehaviour
{
    public enum EType
    {
        NORMAL,
        ANIMAL,
    }

    public EType type = EType.NORMAL;
    public float speed = 0.5f;          // fraction of the bar per second
    public float damageValue = 1.0f;    // value the next shot would leave
    public bool isRayCasting;           // set each frame the crosshair is on the owner

    private float mValue = 1.0f;
    private float mTarget = 1.0f;

    public float Value
    {
        set { mTarget = Mathf.Clamp01(value); }
    }

    public bool isFilling
    {
        get { return mTarget > mValue; }
    }

    public void ForceValue(float value)
    {
        mValue = mTarget = Mathf.Clamp01(value);
    }

    public bool IsAnimating()
    {
        return mValue != mTarget;
    }

    private void Update()
    {
        float step = speed * Time.deltaTime;
        if (Mathf.Abs(mTarget - mValue) <= step)
        {
            mValue = mTarget;
        }
        else
        {
            mValue += Mathf.Sign(mTarget - mValue) * step;
        }

        if (!isRayCasting)
        {
            damageValue = mValue;
        }
        isRayCasting = false;
    }
}
