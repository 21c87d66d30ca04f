/*
 * Scrolls the main texture vertically in the negative direction at 0.1 units per second, frozen
 * while the current MainGame is paused or finished.
 */
using UnityEngine;

public class UVScroller_water_Apn05N_MID : MonoBehaviour {

    float mOffset;
    float scrollSpeed = -0.1f;

	// Update is called once per frame
	void Update () {

		// game pause or end then stop scroll.
		Main myMain = Main.instance;
		if (myMain != null) {
			MainGame mg = myMain.currentGameMode as MainGame;
			if (mg != null) {

				MainGame.eState state = mg.getState();
				if( state == MainGame.eState.Paused || state == MainGame.eState.Finished )
				{
					return;
				}
			}
		}

        // At -0.1 per second the offset drops by 1 every 10 seconds.
        mOffset += Time.deltaTime * scrollSpeed;
        if (mOffset > 2.0f)
        {
            mOffset -= 2.0f;
        }

        Material m = renderer.material;
        m.SetTextureOffset("_MainTex", new Vector2(0, mOffset));
	}
}
