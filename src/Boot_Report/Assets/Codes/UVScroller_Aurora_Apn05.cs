/*
 * Fades the material's ratio value back and forth between 0 and 1, taking _BlendTime seconds per
 * pass, and slowly scrolls both texture offset pairs, without checking game state.
 */
using UnityEngine;

public class UVScroller_Aurora_Apn05 : MonoBehaviour {

    private float mRatio = 0.0f;
    private float mStopTimer = 0.0f;
    private float mOffset = 0.0f;
    private float mFadingFlag = 1.0f;

    private float mScrollSpeed = 0.005f;

    void Update()
    {
        float dt = Time.deltaTime;

        //	blendTimeの取得
        float blendTime = renderer.material.GetFloat("_BlendTime");
        mRatio += mFadingFlag * Time.deltaTime * (1.0f / blendTime);
        // While ratio is past either end the timer runs and the clamp below holds it at that end;
        // after 0.1 seconds the fade direction flips.
        if (mRatio > 1.0f || mRatio < 0.0f)
        {
            //	フェード処理の増減切り換え
            mStopTimer += dt;
            if (mStopTimer > 0.1f)
            {
                mStopTimer = 0.0f;
                mFadingFlag *= -1.0f;
            }
        }
        mRatio = Mathf.Clamp(mRatio, 0.0f, 1.0f);
        renderer.material.SetFloat("ratio", mRatio);

        mOffset += dt * mScrollSpeed;
        if (mOffset > 2.0f)
        {
            mOffset -= 2.0f;
        }

        renderer.material.SetVector("textureOffsets", new Vector4(0, -mOffset, 0, -mOffset));
	}
}
