using UnityEngine;

/// <summary>
/// Credits popup. It loads Credits.txt and builds one text object per line inside a container. The
/// container scrolls up until the last line passes y 350 or the close button is pressed.
/// </summary>
public class GrCredits
{
	// Member variables.
	private GameObject mCreditsPrefab;			//Prefab of the Credits screen.
	private GameObject mCreditsContainer;		// Container which contains the text of the credits.

    private string[] mLines;		//Text of the credits in the container.
    private bool mIsScrolling;		//Boolean for checking the text is scrolling or not.
    private GameObject mLastText;   //Last line of the Credit script.
	
	//Buttons on the prefabs of the Credits.
	private UIButton mCloseButton;
	
	// Vale of the container position of the Credit texts.
	private Vector3 mContainerStartPosition = new Vector3(0f, -350f, -20f);
	
	// Booleans for handling the credit swipe.
	private bool mIsMouseDown;
	
	// member variable for holding the mosue position;
	private Vector3 mMouseStartPosition;
	
	//Constructor.
	public GrCredits()
	{
		// init replaces this reference with the prefab's TextContainer.
		mCreditsContainer = new GameObject();
	}

	//Method for initiating the Credit popup.
	public void init()
	{
		// Instantiate the Credits Prefabs at the start of the Credits.
		mCreditsPrefab = Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabCredits")) as GameObject;
		mCreditsContainer = GrUnity.findChildRecursively(mCreditsPrefab, "TextContainer");		
		mCloseButton = GrUnity.findChildRecursively(mCreditsPrefab, "close_button").GetComponent<UIButton>();
        // The close button and the automatic end share destroy, which also restarts the level
        // music.
        mCloseButton.setDelegate(destroy, string.Empty);
		// Get the text from the file.
		BundleManager bm = BundleManager.instance;
        // Loading is asynchronous; nothing scrolls until onCreditDataLoaded has built the lines.
        bm.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("Credits.txt"), onCreditDataLoaded);
    }
    
    // Callback when the Credit informations are loaded from the Config.
    private void onCreditDataLoaded(object assetData, string assetPath)
    {
		// Credits are shown only while Lodge_MainGUIO.onLoadFlag is 2. The flag is cleared to 0
		// here, and with any other value the loaded text is dropped.
		if(Lodge_MainGUIO.onLoadFlag == 2)
		{
			Lodge_MainGUIO.onLoadFlag = 0;
		}
		else
		{
			return;
		}
        TextAsset asset = assetData as TextAsset;
        // Check for success of reading texts from the Credits.txt file.
        if (getTextFromFile(asset))
        {
            displayCredits();
        }
    }

	// Method for updating the Credit popup.
	public void update(float deltaTime)
	{
		// Check the Credit UIPrefabs are null or Credits are not moving.
		if ((mCreditsPrefab == null) ||
            (mIsScrolling == false))
			return;	

		//- Detects the mouse down.	
		if (Input.GetMouseButtonDown(0))
        {
			// Save mouse position.
			mMouseStartPosition = Input.mousePosition;
			mIsMouseDown = true;
      	}
        else
        {
			if (mIsMouseDown && Input.GetMouseButtonUp(0))
			{
				mIsMouseDown = false;
			}
        }

		//- Update for the delta position when the mouse moved.
		// If the Credit prefab is moving while the mouse is down.
		if (mIsMouseDown &&
           (Input.mousePosition != mMouseStartPosition))
        {
			// Updates the Credit moving by the mouse moved.
			updateMove(Input.mousePosition - mMouseStartPosition);
			// The start point moves with the mouse so updateMove gets only this frame's movement.
			mMouseStartPosition = Input.mousePosition;
        }
		else
		{
            // If not, update every frame.
			// Checks the position of the last text whether it is over the limit of the Y coordiants.
            if(mLastText.transform.position.y < 350.0f)
            {
                // Auto-scroll moves 40 units per second, so 2 seconds raise the container 80
                // units.
                mCreditsContainer.transform.position += Vector3.up * 40.0f * deltaTime;
            }
            else
            {
                // Once the last line reaches y 350 the popup closes itself through the close
                // button's handler.
                destroy(mCloseButton, string.Empty);
            }
		} 		
	}

	// Destroy the Crediits UI prefas.
	public void destroy(UIButton button, string param)
	{
		// Initialize the flags first.
		mIsScrolling = false;
		
		// Destroy the UI Prefabs.
		Object.Destroy(mCreditsPrefab);
		mCreditsPrefab = null;
		Object.Destroy(mCreditsContainer);
		mCreditsContainer = null;

		// Gets rid of the lines.
		mLines = null;

        // Puts the level music back in place of MUSIC_CREDITS. A null or empty name plays nothing.
        GrLevelManager levelManager = GrSingleton<GrLevelManager>.instance;
        string levelMusic = levelManager.getLevelMusic(levelManager.getCurrentLevelData().getName());
        if (levelMusic != null && levelMusic != string.Empty)
        {
            GrSingleton<GrAudioManager>.getInstance().play2d(GrAudioManager.eAudioSourceType.Music, levelMusic);
        }
	}

	// Updates the Credits prefab swipe.
	void updateMove(Vector3 deltaPosition)
	{
		// Assume that the z scale is 1.
		deltaPosition.x = 0;
		deltaPosition.z = 0;
		deltaPosition *= 0.9f;	// It always move 90% of delta position.

		// Checks the delta position is flicked up.
		if (deltaPosition.y > 0)
		{
			// Dragging up stops once the last line reaches 350. Dragging down stops once the
			// container is back at its start y of -350.
			if(mLastText.transform.position.y < 350f)
			{
				// Update the Credit prefab translation.
				mCreditsContainer.transform.position += deltaPosition;
			}
		}									 
		else
		{
			// Limits the moving range.
			if (mCreditsContainer.transform.position.y > mContainerStartPosition.y)
			{
				// Update the Credit prefab translation.
				mCreditsContainer.transform.position += deltaPosition;
			}
		}
	}
		
	//Internal.
    private struct TextData
    {
        public TextType type;
        public string text;
    };

    private enum TextType : int
    {
        Title,
        Heading,
        Text,
        Gap,

        count = 3
    };

    //Displays the lines.
    private void displayCredits()
    {
        // Play Credits music.
        GrSingleton<GrAudioManager>.getInstance().play2d(GrAudioManager.eAudioSourceType.Music, "MUSIC_CREDITS");

        // Initialize the line position.
        mCreditsContainer.transform.position = mContainerStartPosition;

        // Lines sit 40 units apart, going down from the container origin. A "-" line adds a
        // 40-unit gap, and empty lines take no space. "*A", "-", "B" put A at 0 and B at -80.
        float linePosition = 0.0f;
        for (int index = 0; index < mLines.Length; index++)
        {
            string line = mLines[index];
            if (line == string.Empty)
				continue;

            if (line == "-")
            {
                linePosition -= 40.0f;
                continue;
            }
            
            // Check the title with '*'.            
            GameObject textObj;
            // A leading * marks a title, and the * is dropped from the shown text.
            if (line.Substring(0, 1) == "*")
            {
                textObj = Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabCreditsTitle")) as GameObject;
                SpriteText sprite = textObj.GetComponent<SpriteText>();
                sprite.Text = line.Substring(1, line.Length - 1);
            }
            else            // Normal text.
            {
                textObj = Object.Instantiate(Resources.Load("Core/GUI/Generic/UiPrefabCreditsText")) as GameObject;
                SpriteText sprite = textObj.GetComponent<SpriteText>();
                sprite.Text = line;
            }
            
            // Set parent and position of the line.
            textObj.transform.parent = mCreditsContainer.transform;            
            
            // Keep the last text.
            mLastText = textObj;
            
            // Set the position of the credit line.
            textObj.transform.localPosition = new Vector3(0.0f, linePosition, 0.0f);
            linePosition -= 40.0f;
        }

        // Scrolling starts only after all lines exist, since update reads mLastText.
        mIsScrolling = true;
    }

    //Gets the Credit text in the Credits.txt file.
    private bool getTextFromFile(TextAsset asset)
    {
        if (asset == null)
            return false;

        // Gets the text from asset, changes '\\n' to line feed.
        string str = asset.text.Replace("\\n", "\n");
        // Escaped \n and \r written as text in the file become real breaks before splitting.
        str = str.Replace("\\r", "\r");

        // Splits the text to "\r" or "\n".
        char[] lineFeeds ={ '\r', '\n' };
        // Splitting on either char makes each \r\n pair yield an empty entry, which displayCredits
        // skips.
        mLines = str.Split(lineFeeds);
        if (mLines == null)
            return false;

        return true;
    }
}
