/*
 * Runs the in-game pause menu. Start spawns the hunt info panel and four navigation buttons from
 * prefabs. A tap on a button maps its controlId to an EAction and reports it through onMenuAction
 * together with the previous action. exitPause tears down any options, challenge or trophy screen,
 * disables the buttons, and raises onMenuClosed once the exit animation has run for its clip
 * length. Each create method instantiates a prefab from Resources and replaces any earlier
 * instance; each destroy method removes that instance and clears the reference.
 */
using System;
using UnityEngine;

public class PauseMenu_MainGUIO : MonoBehaviour
{
	public enum EAction
	{
		None,
		Continue,
		Options,
		Challenges,
		Exit,
		MoreGames
	}

	/// <summary>
	/// Receives the latest action and the one before it.
	/// </summary>
	public delegate void OnMenuClosed(EAction currentAction, EAction previousAction);

	public SpriteText titleText;

	public Hunt_Info huntInfo;

	public ChallengePanel challengePanel;

	public Trophy_info trophyPanel;

	public Transform huntAttach;

	public Transform trophyAttach;

	/// <summary>
	/// Start reads buttonLocKeys, buttonCall, buttonAttach and buttonList at indices 0 to 3, so
	/// each array needs at least four entries.
	/// </summary>
	public string[] buttonLocKeys;

	public string[] buttonCall;

	public Transform[] buttonAttach;

	public UIButton[] buttonList;

	private UIButton pressedBtn;

	public OnMenuClosed onMenuClosed;

	public OnMenuClosed onMenuAction;

	public UIButton prefabNavButton;

	public Hunt_Info prefabHuntInfo;

	private GameObject optionScreen;

	private GameObject HelpObject;

	public EAction currentAction;

	public EAction previousAction;

	public void setTitle(string newString)
	{
		this.titleText.text = newString;
		this.titleText.Text = newString;
	}

	public void enterPause()
	{
		base.animation.Play("PauseLoad_EnterPause");
	}

	/// <summary>
	/// onMenuClosed is raised only when the exit clip exists, through Invoke after the clip's
	/// length; the buttons are disabled first, so no taps are taken while the menu closes.
	/// </summary>
	public void exitPause()
	{
		this.destroyTrophyScreen();
		this.destroyChallengeScreen();
		this.destroyOptionScreen();
		for (int i = 0; i < this.buttonList.Length; i++)
		{
			if (this.buttonList[i] != null)
			{
				this.buttonList[i].controlIsEnabled = false;
			}
		}
		AnimationClip clip = base.animation.GetClip("PauseLoad_ExitPause");
		if (clip != null)
		{
			base.animation.Play(clip.name);
			base.Invoke("exitAnimationDone", clip.length);
		}
	}

	private void exitAnimationDone()
	{
		if (this.onMenuClosed != null)
		{
			this.onMenuClosed(this.currentAction, this.previousAction);
		}
	}

	public void closeMenu()
	{
		this.exitPause();
	}

	private void Start()
	{
		this.huntInfo = (UnityEngine.Object.Instantiate(this.prefabHuntInfo) as Hunt_Info);
		this.huntInfo.transform.parent = this.huntAttach;
		this.huntInfo.transform.localPosition = Vector3.zero;
		GrInGameMission currentMission = Main.instance.playerProfile.currentMission;
		if (currentMission != null && currentMission.mission != null)
		{
			HuntListItemMission huntListItemMission = new HuntListItemMission(this.huntInfo.gameObject, currentMission.mission);
			huntListItemMission.refresh();
		}
		// Only the first four slots are spawned. Each button's controlId comes from buttonCall,
		// and the challenge and more-games buttons get character size 40 before their localized
		// text is set.
		for (int i = 0; i < 4; i++)
		{
			this.buttonList[i] = (UnityEngine.Object.Instantiate(this.prefabNavButton) as UIButton);
			this.buttonList[i].transform.parent = this.buttonAttach[i];
			this.buttonList[i].transform.localPosition = Vector3.zero;
			this.buttonList[i].controlId = this.buttonCall[i];
			if (this.buttonList[i].controlId == "GUI_PAUSE_CHALLENGES" || this.buttonList[i].controlId == "GUI_PAUSE_MOREGAMES")
			{
				if (this.buttonList[i].spriteText != null)
				{
					this.buttonList[i].spriteText.SetCharacterSize(40f);
				}
			}
			GrEzGui.setLocalizedText(this.buttonList[i].spriteText, this.buttonLocKeys[i]);
		}
		// Every non-null entry in buttonList gets the tap handler.
		foreach (UIButton uIButton in this.buttonList)
		{
			if (uIButton != null)
			{
				uIButton.AddInputDelegate(new EZInputDelegate(this.inputEvent));
			}
		}
	}

	/// <summary>
	/// Only taps count. An unknown controlId returns before setAction, so neither action field
	/// changes and onMenuAction is not raised.
	/// </summary>
	private void inputEvent(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			this.pressedBtn = (ptr.targetObj as UIButton);
			switch (this.pressedBtn.controlId)
			{
			case "GUI_PAUSE_MOREGAMES":
				this.setAction(EAction.MoreGames);
				break;
			case "GUI_PAUSE_EXIT":
				this.setAction(EAction.Exit);
				break;
			case "GUI_PAUSE_RESUME":
				this.setAction(EAction.Continue);
				break;
			case "GUI_PAUSE_OPTIONS":
				this.setAction(EAction.Options);
				break;
			case "GUI_PAUSE_CHALLENGES":
				this.setAction(EAction.Challenges);
				break;
			default:
				return;
			}
			if (this.onMenuAction != null)
			{
				this.onMenuAction(this.currentAction, this.previousAction);
			}
		}
	}

	/// <summary>
	/// Shifts the current action into previousAction; for example, Options followed by Continue
	/// leaves current Continue and previous Options.
	/// </summary>
	private void setAction(EAction action)
	{
		this.previousAction = this.currentAction;
		this.currentAction = action;
	}

	/// <summary>
	/// Replaces any existing options popup, sets its z to 17 less than this menu's, and passes
	/// HelpObject on to its Option_Menu.
	/// </summary>
	public Option_Menu createOptionScreen()
	{
		if (this.optionScreen != null)
		{
			UnityEngine.Object.Destroy(this.optionScreen);
		}
		this.optionScreen = (UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/PopupOptions")) as GameObject);
		Vector3 position = this.optionScreen.transform.position;
		position.z = base.transform.position.z - 17f;
		this.optionScreen.transform.position = position;
		Option_Menu componentInChildren = this.optionScreen.GetComponentInChildren<Option_Menu>();
		componentInChildren.HelpObject = this.HelpObject;
		return componentInChildren;
	}

	/// <summary>
	/// Saves the profile before destroying, so option changes persist when the popup is closed from
	/// here.
	/// </summary>
	public void destroyOptionScreen()
	{
		if (this.optionScreen != null)
		{
			Main.instance.playerProfile.save();
			UnityEngine.Object.Destroy(this.optionScreen);
			this.optionScreen = null;
		}
	}

	public bool isOptionScreen()
	{
		return this.optionScreen != null;
	}

	/// <summary>
	/// Requires an options popup to exist; isOptionScreen tells whether one does.
	/// </summary>
	public bool isBackKeyHandled()
	{
		return this.optionScreen.GetComponentInChildren<Option_Menu>().isBackKeyHandled();
	}

	/// <summary>
	/// Uses the same z offset as the options popup. The instance is tracked only through its
	/// ChallengePanel, whose GameObject is what destroyChallengeScreen removes.
	/// </summary>
	public ChallengePanel createChallengeScreen()
	{
		this.destroyChallengeScreen();
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Core/GUI/Store/Prefabs/ListItem_Challenge")) as GameObject;
		Vector3 position = gameObject.transform.position;
		position.z = base.transform.position.z - 17f;
		gameObject.transform.position = position;
		this.challengePanel = gameObject.GetComponentInChildren<ChallengePanel>();
		return this.challengePanel;
	}

	public void destroyChallengeScreen()
	{
		if (this.challengePanel != null)
		{
			UnityEngine.Object.Destroy(this.challengePanel.gameObject);
			this.challengePanel = null;
		}
	}

	/// <summary>
	/// Parented under trophyAttach with position, rotation and scale reset, unlike the other two
	/// screens, which are placed in world space.
	/// </summary>
	public Trophy_info createTrophyScreen()
	{
		this.destroyTrophyScreen();
		GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("Core/Prefabs/TrophyListItem")) as GameObject;
		gameObject.transform.parent = this.trophyAttach;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;
		this.trophyPanel = gameObject.GetComponentInChildren<Trophy_info>();
		return this.trophyPanel;
	}

	public void destroyTrophyScreen()
	{
		if (this.trophyPanel != null)
		{
			UnityEngine.Object.Destroy(this.trophyPanel.gameObject);
			this.trophyPanel = null;
		}
	}
}
