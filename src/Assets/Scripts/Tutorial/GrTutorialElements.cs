using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Class GrTutorialElements
/// 
/// This class maintains all the data for a tutorial
/// status message entry.  It keeps all this information in a single object.
/// 
/// </summary>
public class GrTutorialElements
{
	/// <summary>
	/// A type gets an entry only when its array was non-empty; a missing type reads as an empty
	/// list.
	/// </summary>
	private Dictionary<eType, List<string>> mButtonDict; // lists of buttons attached to this tutorial status message, by type.

	private string mMessage;
	private string mActionText; // Text displayed for the action button.
	
	private string mButtonName;

	private bool mShowCursor;
	private GrMeritsManager.MeritType mRuleType;
	private string mRuleName;
	private bool mParallelCursor;

	/// <summary>
	/// Message panel and cursors position placement is based on coordinates we get from the UI system
    /// </summary>
	private Vector2 mMessagePosition;

	private Vector2 mCursorOffset;

	private string mScrollTarget;

	private string mTargetItem;   // the item name associated with this button if widget is in an inventory for tutorial highlight.

	/// <summary>
	/// set action button to remain active during entire status message segment.
	/// </summary>
	private bool mRemainActive;

	private bool mShowChallenge;

	/// <summary>
	/// at the end of tutorial, when we finish, this flag indicates to save user progress as completed for this tutorial step.
    /// </summary>
	private bool mSaveTutorial;

    private eAction mAction;

    private string mActionParam;

    private float mButtonHoldTime;

    private int mEquipSlotIndex;
	
	/// <summary>
	/// This constructor leaves the button dictionary null, so the button list methods only work on
	/// elements built with the full constructor.
	/// </summary>
	public GrTutorialElements()
	{
		this.mMessage = string.Empty;
		this.mActionText = null;
		this.mButtonName = string.Empty;
		this.mShowCursor = false;
		this.mScrollTarget = string.Empty;
        this.mAction = eAction.None;
        this.mButtonHoldTime = 0f;
	}
	
	public GrTutorialElements(string msg, Vector2 msgPos, string buttonName,
		bool remainActive, string scrollTarget, string targetItem, 
		GrMeritsManager.MeritType meritType, string ruleName, bool showCursor, bool parallelCursor, Vector2 cursorOffset,
        bool showChallenge, bool saveTutorial,

        eAction elementAction,
        string elementActionParam,

        string[] visibleButtons, string[] invisibleButtons, string[] enabledButtons, string[] disabledButtons,

        float buttonHoldTime, int equipSlotIndex)
	{
        mMessage = msg;
		mActionText = actionText;
		mButtonName = buttonName;
		mShowCursor = showCursor;
		mParallelCursor = parallelCursor;
		mCursorOffset = cursorOffset;
		mMessagePosition = msgPos;
		this.mRuleName = ruleName;
		this.mRuleType = meritType;
		mScrollTarget = scrollTarget;
		this.mTargetItem = targetItem;
		this.mRemainActive = remainActive;
        this.mShowChallenge = showChallenge;
        this.mSaveTutorial = saveTutorial;
        this.mAction = elementAction;
        this.mActionParam = elementActionParam;
        this.mButtonHoldTime = buttonHoldTime;
        this.mEquipSlotIndex = equipSlotIndex;

		// Each type is added at most once here, because addButtonList uses Dictionary.Add, which
		// throws on a repeated key.
		mButtonDict = new Dictionary<eType, List<string>>();
		addButtonList(eType.Visible, visibleButtons);
		addButtonList(eType.Invisible, invisibleButtons);
		addButtonList(eType.Enabled, enabledButtons);
		addButtonList(eType.Disabled, disabledButtons);
	}

	/// <summary>
	/// Exact, case-sensitive match against the names as split from the XML.
	/// </summary>
	public bool isButtonInList(eType type, string button)
	{
		List<string> list = null;
		if (!mButtonDict.TryGetValue(type, out list)) {
			return false;
		}
		return list.Contains(button);
	}

	/// <summary>
	/// Calls del once per name, in XML order. It does nothing when the type has no list.
	/// </summary>
	public void applyDelegateToButtonList(eType type, ButtonDelegate del)
	{
		List<string> list = null;
		if (!mButtonDict.TryGetValue(type, out list)) {
			return;
		}
		foreach (string button in list) {
			del(button);
		}
	}
	
	/// <summary>
	/// Once destroy has run, the dictionary is null and the button list methods must not be called.
	/// </summary>
	public void destroy()
	{
		if (mButtonDict != null) {
			mButtonDict.Clear();
			mButtonDict = null;
		}
	}

    public eAction action
    {
        get { return mAction; }
    }

    public string actionParam
    {
        get { return mActionParam; }
    }

    public float buttonHoldTime
    {
        get { return mButtonHoldTime; }
    }

    public string Message
	{
		get { return mMessage; }
	}

	public string actionText
	{
		get { return mActionText; }
	}
	
	public string ButtonName
	{
		get { return mButtonName; }
	}
	
	public string ScrollTarget
	{
		get { return mScrollTarget; }
	}
	
	public bool ShowCursor
	{
		get { return mShowCursor; }
	}
	
	public GrMeritsManager.MeritType RuleType
	{
		get { return mRuleType; }
	}
	
	public string RuleName
	{
		get { return mRuleName; }
	}
	
	public bool ParallelCursor
	{
		get { return mParallelCursor; }
	}
	
	public Vector2 CursorOffset
	{
		get { return mCursorOffset; }
	}

	public Vector2 MessagePosition
	{
		get { return mMessagePosition; }
	}

	public bool RemainActive
	{
		get { return mRemainActive; }
	}
	
	public bool ShowChallenge
	{
        get { return mShowChallenge; }
	}

	public bool SaveTutorial
	{
		get { return mSaveTutorial; }
	}

    public string TargetItem
    {
        get { return mTargetItem; }
    }

    public int equipSlotIndex
    {
        get { return mEquipSlotIndex; }
    }

	/// <summary>
	/// A null or empty array adds no entry. Duplicate names within one array are kept.
	/// </summary>
	private void addButtonList(eType type, string[] buttons)
	{
		if (buttons != null && buttons.Length > 0) {
			List<string> list = new List<string>();
			mButtonDict.Add(type, list);
			foreach (string button in buttons) {
				list.Add(button);
			}
		}
	}

	public delegate void ButtonDelegate(string buttonName);

	/// <summary>
	/// Parsed from the action tag text by GrUtils.stringToEnum; text that does not parse becomes
	/// None.
	/// </summary>
	public enum eAction
	{
		None = 0,
		HideInventory = 1,
		HideAllButtons = 2,
		DisableAllButtons = 3,
		PushButtonGroup = 4,
		HideCurrentButtonGroup = 5,
		PopButtonGroup = 6,
		ShowPopup = 7,
		InfiniteXray = 8,
		SetBulletTimePrecision = 9,
		CompleteWave = 10,
		SaveAndContinue = 11,
		DestroyInventoryScreen = 12,
		EnableCameraButtons = 13
	}

	public enum eType
	{
		Invisible = 0,
		Visible = 1,
		Enabled = 2,
		Disabled = 3
	}
}
