using UnityEngine;

// Projects the shadows of the animals in its caster container along the light.
public class CharacterShadow : MonoBehaviour
{
    public Transform lightSource;
    public GameObject shadowCaster;
    public int textureSize = 512;
    public float textureScaleValue = 1.0f;
    public float distance = 50.0f;      // from the caster back toward the light

    private int mResolution;

    public void init()
    {
        mResolution = Mathf.Max(1, Mathf.RoundToInt(textureSize * textureScaleValue));
        follow();
    }

    private void LateUpdate()
    {
        if (mResolution > 0)
        {
            follow();
        }
    }

    private void follow()
    {
        if (lightSource == null || shadowCaster == null)
        {
            return;
        }
        transform.rotation = lightSource.rotation;
        transform.position = shadowCaster.transform.position - lightSource.forward * distance;
    }
}
