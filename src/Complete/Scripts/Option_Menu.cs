/*
 * Runs the options popup. Start reads the music, sound-effect, social and notification toggle
 * states from the audio manager and player profile, wires every control, and starts an
 * asynchronous load of the about text. Toggle handlers flip a stored value between its two states.
 * All plain buttons go through onButtonPress, keyed by a string parameter. The about page and help
 * screen are sub-screens: opening one shows closeHelpButton, and that button's active state is
 * what Escape handling and isBackKeyHandled read to tell a sub-screen is open.
 */
using System;
using UnityEngine;

public class Option_Menu : PopupBase_GUI
{
	/// <summary>
	/// Set from outside through HelpObject; initHelp searches it for a list item container.
	/// </summary>
	private GameObject mHelpObject;

	private HelpList_Menu mHelpMenu;

	public SpriteText titleText;

	public UIStateToggleBtn musicToggle;

	public UIStateToggleBtn sfxToggle;

	public UIStateToggleBtn facebookToggle;

	public UIStateToggleBtn twitterToggle;

	public UIStateToggleBtn notification;

	public UIButton helpButton;

	public UIButton aboutButton;

	public UIButton privacyButton;

	public UIButton okButton;

	public UIButton closeHelpButton;

	public UIScrollList aboutScroll;

	public GameObject[] dividers;

	private Renderer[] renderer;

	/// <summary>
	/// Created in setInitialState, so Update, the help button and closeCurrentScreen depend on
	/// Start having run.
	/// </summary>
	private GrHelpScreenManager helpScreen;

	/// <summary>
	/// Parent object of aboutScroll, captured in loadAboutText; showAbout and onAboutLoaded switch
	/// it on and off as a whole.
	/// </summary>
	private GameObject mAboutContainer;

	private UIButton pressedBtn;

	public GameObject HelpObject
	{
		get
		{
			return this.mHelpObject;
		}
		set
		{
			this.mHelpObject = value;
		}
	}

	/// <summary>
	/// Advances the help screen every frame, then checks for Escape.
	/// </summary>
	private void Update()
	{
		if (this.helpScreen != null)
		{
			this.helpScreen.updateHelpScreen();
		}
		this.updateInput();
	}

	private void updateInput()
	{
		// Escape first dismisses a showing prestitial by clearing its flag and hiding two custom
		// ad slots. Only when no prestitial is flagged, the tutorial is finished and
		// closeHelpButton is active does it close the current sub-screen. GetKeyUp is true for a
		// single frame, so one key release triggers at most one branch.
		if (Input.GetKeyUp(KeyCode.Escape) && Main.instance.mPrestitialShown)
		{
			Main.instance.mPrestitialShown = false;
			AAds.Custom.Hide("0");
			AAds.Custom.Hide("8");
		}
		else if (Input.GetKeyUp(KeyCode.Escape) && GrSingleton<GrTutorialManager>.instance.TutorialFinished && this.closeHelpButton.gameObject.active)
		{
			this.closeCurrentScreen();
		}
	}

	/// <summary>
	/// True while closeHelpButton is active, which is the state while the about page or help screen
	/// is open; callers use it to let this popup take the back key.
	/// </summary>
	public bool isBackKeyHandled()
	{
		return this.closeHelpButton.gameObject.active;
	}

	/// <summary>
	/// With the about scroll active, it restores the main controls, hides the about container and
	/// shows the dividers. Otherwise, if the help screen is visible, it asks the help screen to
	/// tear down.
	/// </summary>
	private void closeCurrentScreen()
	{
		if (this.aboutScroll != null && this.aboutScroll.gameObject.active)
		{
			// This also reactivates closeHelpButton, which the final step turns off again.
			this.setButtonsTextVisibility(true);
			if (this.mAboutContainer != null)
			{
				this.mAboutContainer.SetActiveRecursively(false);
			}
			if (this.dividers != null)
			{
				for (int i = 0; i < this.dividers.Length; i++)
				{
					this.dividers[i].SetActiveRecursively(true);
				}
			}
		}
		else if (this.helpScreen != null && this.helpScreen.isVisible)
		{
			// A false result means the help screen stayed open, so the title and close button are
			// left as they are.
			if (!this.helpScreen.destroyHelpScreen())
			{
				return;
			}
		}
		if (this.titleText != null)
		{
			GrEzGui.setLocalizedText(this.titleText, "core:options_tab");
		}
		// Hiding the close button marks that no sub-screen is open, which stops Escape handling
		// here and makes isBackKeyHandled false.
		this.setActiveRecursively(this.closeHelpButton, false);
	}

	/// <summary>
	/// Hides all main controls, closeHelpButton included, swaps the title, shows the about
	/// container and hides the dividers. It then reactivates closeHelpButton as the way back. Needs
	/// mAboutContainer from loadAboutText, so aboutScroll must be assigned.
	/// </summary>
	private void showAbout()
	{
		this.setButtonsTextVisibility(false);
		if (this.titleText != null)
		{
			this.titleText.gameObject.active = true;
			GrEzGui.setLocalizedText(this.titleText, "core:options_about_title");
		}
		this.mAboutContainer.SetActiveRecursively(true);
		if (this.dividers != null)
		{
			for (int i = 0; i < this.dividers.Length; i++)
			{
				this.dividers[i].SetActiveRecursively(false);
			}
		}
		this.setActiveRecursively(this.closeHelpButton, true);
	}

	/// <summary>
	/// Reads privacy_url from settings and opens it with Application.OpenURL. A missing entry or an
	/// empty value is only logged, so the button has no visible effect.
	/// </summary>
	private void showPrivacy()
	{
		GrSettings settings = Main.instance.settings;
		GrSettingsString @string = settings.getString("privacy_url");
		if (@string != null)
		{
			string value = settings.getString("privacy_url").value;
			if (!string.IsNullOrEmpty(value))
			{
				Application.OpenURL(value);
				GrDebug.log(string.Format("Opened url '{0}'.", value));
			}
			else
			{
				GrDebug.log("Privacy url is empty.");
			}
		}
		else
		{
			GrDebug.log("privacy_url missing from settings.xml.");
		}
	}

	/// <summary>
	/// When aboutScroll is unassigned nothing is loaded and mAboutContainer stays null. The text
	/// arrives later in onAboutLoaded.
	/// </summary>
	private void loadAboutText()
	{
		if (this.aboutScroll != null)
		{
			this.mAboutContainer = this.aboutScroll.transform.parent.gameObject;
			BundleManager instance = BundleManager.instance;
			instance.loadAssetAsync(BundleManager.eBundle.ConfigCore, HuntUtils.getConfigPath("About.txt"), new BundleManager.LoadCallback(this.onAboutLoaded));
		}
	}

	private void setTwitterButtonvisibility(bool visibility)
	{
		this.twitterToggle.gameObject.SetActiveRecursively(visibility);
	}

	/// <summary>
	/// Continues only when Lodge_MainGUIO.onLoadFlag is 1 and resets it to 0, consuming the flag.
	/// Any other value drops the loaded text and leaves the container untouched.
	/// </summary>
	private void onAboutLoaded(object assetData, string assetPath)
	{
		if (Lodge_MainGUIO.onLoadFlag == 1)
		{
			Lodge_MainGUIO.onLoadFlag = 0;
		}
		else
		{
			return;
		}
		TextAsset textAsset = assetData as TextAsset;
		if (textAsset != null && this.aboutScroll != null && this.aboutScroll.sceneItems.Length > 0)
		{
			this.mAboutContainer.SetActiveRecursively(true);
			GameObject gameObject = this.aboutScroll.sceneItems[0];
			SpriteText component = gameObject.GetComponent<SpriteText>();
			string text = textAsset.text;
			// Keeps the first two dot-separated parts of the engine version, so "4.6.2f1" becomes
			// "4.6". With only one part, such as "5", the result is "5.", because a dot follows
			// every index except the last of the two.
			string[] array = Application.unityVersion.Split(new char[]
			{
				'.'
			});
			string text2 = string.Empty;
			int num = 2;
			for (int i = 0; i < num; i++)
			{
				if (i >= array.Length)
				{
					break;
				}
				text2 += array[i];
				if (i != num - 1)
				{
					text2 += '.';
				}
			}
			string value = null;
			text = text.Replace("[unity_version]", text2);
			string kVersion = GrBuild.kVersion;
			string kDate = GrBuild.kDate;
			string kTime = GrBuild.kTime;
			string kType = GrBuild.kType;
			string kUser = GrBuild.kUser;
			string kHost = GrBuild.kHost;
			string buildTag = AJavaTools.Properties.GetBuildTag();
			text = text.Replace("[build_version]", kVersion);
			text = text.Replace("[build_tag]", buildTag);
			// The bundle line shows the download URL only when assets load from bundles; otherwise
			// it shows Disabled.
			string text3 = "Disabled";
			if (BundleManager.instance.loadAssetsFromBundles)
			{
				text3 = AWSServerConfig.DownloadUrl;
			}
			string deviceName = SystemInfo.deviceName;
			string deviceModel = SystemInfo.deviceModel;
			// Resolution is the display's current mode and Screen is the game's own width and
			// height, so the two can differ.
			string text4 = string.Format("{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height);
			string text5 = string.Format("{0}x{1}", Screen.width, Screen.height);
			string text6 = GrSingleton<GrPlatform>.instance.generation.ToString();
			string text7 = QualitySettings.currentLevel.ToString();
			string text8 = "None";
			// This debug block replaces [build_debug_info]; the order of the argument array
			// decides which value lands on which labelled line.
			value = string.Format("\nDebug Info:-\nType: {0}\nUser: {1}\nMachine: {2}\nFlurry: {3}\nBundles: {4}\nDevice Name:{5}\nDevice Model:{6}\nResolution:{7}\nScreen:{8}\niOS Generation:{9}\nPlatform Generation:{10}\nQuality: {11}\n", new object[]
			{
				GrBuild.kType,
				GrBuild.kUser,
				GrBuild.kHost,
				Main.instance.flurry.serverKey,
				text3,
				deviceName,
				deviceModel,
				text4,
				text5,
				text8,
				text6,
				text7
			});
			text = text.Replace("[build_debug_info]", value);
			// Writes into the first scene item of the scroll list, which must carry a SpriteText
			// component.
			component.Text = text;
		}
		// The container is switched off again whether or not text was applied, so the about page
		// starts hidden until showAbout.
		this.mAboutContainer.SetActiveRecursively(false);
	}

	/// <summary>
	/// Shows or hides the main controls as one set, closeHelpButton included; twitterToggle is not
	/// part of the set.
	/// </summary>
	private void setButtonsTextVisibility(bool b)
	{
		this.setActiveRecursively(this.musicToggle, b);
		this.setActiveRecursively(this.sfxToggle, b);
		this.setActiveRecursively(this.facebookToggle, b);
		this.setActiveRecursively(this.notification, b);
		this.setActiveRecursively(this.okButton, b);
		this.setActiveRecursively(this.helpButton, b);
		this.setActiveRecursively(this.aboutButton, b);
		this.setActiveRecursively(this.privacyButton, b);
		this.setActiveRecursively(this.closeHelpButton, b);
	}

	/// <summary>
	/// Skips unassigned fields, so missing inspector references do not throw.
	/// </summary>
	private void setActiveRecursively(MonoBehaviour obj, bool b)
	{
		if (obj != null)
		{
			obj.gameObject.SetActiveRecursively(b);
		}
	}

	/// <summary>
	/// Returns the first UIListItemContainer under mHelpObject, or null when there is none.
	/// </summary>
	private IUIListObject initHelp(UIScrollList scrollList, string arg)
	{
		UIListItemContainer componentInChildren = this.mHelpObject.GetComponentInChildren<UIListItemContainer>();
		if (componentInChildren != null)
		{
			return componentInChildren;
		}
		return null;
	}

	/// <summary>
	/// Switches music between full and silent: exactly 0 becomes 1, and any other value, partial
	/// volumes included, becomes 0.
	/// </summary>
	private void onMusicValueChanged(IUIObject obj)
	{
		if (GrSingleton<GrAudioManager>.instance != null)
		{
			if (GrSingleton<GrAudioManager>.instance.MusicVolume == 0f)
			{
				GrSingleton<GrAudioManager>.instance.MusicVolume = 1f;
			}
			else
			{
				GrSingleton<GrAudioManager>.instance.MusicVolume = 0f;
			}
		}
	}

	/// <summary>
	/// Same switch for sound effects. The UI manager's volume is set to the same value so interface
	/// sounds follow the setting.
	/// </summary>
	private void onSfxValueChanged(IUIObject obj)
	{
		if (GrSingleton<GrAudioManager>.instance != null)
		{
			if (GrSingleton<GrAudioManager>.instance.SFXVolume == 0f)
			{
				UIManager.instance.volume = 1f;
				GrSingleton<GrAudioManager>.instance.SFXVolume = 1f;
			}
			else
			{
				UIManager.instance.volume = 0f;
				GrSingleton<GrAudioManager>.instance.SFXVolume = 0f;
			}
		}
	}

	/// <summary>
	/// Toggles scheduled notifications from the profile's current flag. Turning them off also
	/// clears notifications already scheduled on the platform, while turning them on schedules
	/// nothing here.
	/// </summary>
	private void onNotificationValueChanged(IUIObject obj)
	{
		if (Main.instance.playerProfile.getScheduleNotifications)
		{
			ANotificationManager.SetEnabled(false);
			Main.instance.playerProfile.setScheduledNotifications(0u);
			GrPlatform.clearAllNotifications();
		}
		else
		{
			ANotificationManager.SetEnabled(true);
			Main.instance.playerProfile.setScheduledNotifications(1u);
		}
	}

	/// <summary>
	/// Switches the profile's faceBookActive flag between 0 and 1. Turning it on with no signed-in
	/// user starts a login with an empty permission list.
	/// </summary>
	private void onFacebookValueChanged(IUIObject obj)
	{
		if (Main.instance.playerProfile.faceBookActive == 0u)
		{
			Main.instance.playerProfile.setFaceBookActive(1u);
			if (!GrSingleton<GrFaceBook>.instance.getUserSignedIn())
			{
				Zenmetor.Plugins.ASocial.Facebook.Login(new string[0]);
			}
		}
		else
		{
			Main.instance.playerProfile.setFaceBookActive(0u);
			if (!GrSingleton<GrFaceBook>.instance.getUserSignedIn())
			{
				Zenmetor.Plugins.ASocial.Facebook.Logout();
			}
		}
	}

	/// <summary>
	/// Switches the profile's twitterActive flag between 0 and 1.
	/// </summary>
	private void onTwitterValueChanged(IUIObject obj)
	{
		if (Main.instance.playerProfile.twitterActive == 0u)
		{
			Main.instance.playerProfile.setTwitterActive(1u);
		}
		else
		{
			Main.instance.playerProfile.setTwitterActive(0u);
		}
	}

	/// <summary>
	/// Dispatches on the string bound in setupButtonDelegates. The ok case saves the profile and
	/// asks whichever owner matches the game mode to destroy the popup.
	/// </summary>
	private void onButtonPress(UIButton button, string param)
	{
		switch (param)
		{
		case "ok":
		{
			Main.instance.playerProfile.save();
			if (Globals.sGameMode == Globals.EGameMode.Lodge)
			{
				// This is a direct cast, so in Lodge mode the current game mode must be a
				// FrontEndLodge or the cast throws.
				FrontEndLodge frontEndLodge = (FrontEndLodge)Main.instance.currentGameMode;
				if (frontEndLodge != null)
				{
					frontEndLodge.destroyOptionScreen();
				}
			}
			if (Globals.sGameMode == Globals.EGameMode.Adventure || Globals.sGameMode == Globals.EGameMode.Stampede)
			{
				// Adventure and Stampede use an as-cast instead, so a different mode type simply
				// skips the close.
				MainGame mainGame = Main.instance.currentGameMode as MainGame;
				if (mainGame != null)
				{
					InGameHud gameHUD = mainGame.gameHUD;
					gameHUD.destoryOptionScreen();
				}
			}
			break;
		}
		case "about":
			this.showAbout();
			break;
		case "privacy":
			this.showPrivacy();
			break;
		case "help":
			// Showing closeHelpButton first marks help as an open sub-screen for Escape and for
			// the closehelp button.
			this.setActiveRecursively(this.closeHelpButton, true);
			this.helpScreen.initializeHelpScreens();
			break;
		case "closehelp":
			this.closeCurrentScreen();
			break;
		}
	}

	private void setButtonPressDelegate(UIButton button, string param)
	{
		if (button != null)
		{
			button.setDelegate(new UIButton.Delegate(this.onButtonPress), param);
		}
	}

	/// <summary>
	/// Toggles get value-changed handlers. Buttons share onButtonPress, each with a string key that
	/// must match a case in onButtonPress.
	/// </summary>
	private void setupButtonDelegates()
	{
		if (this.musicToggle != null)
		{
			this.musicToggle.SetValueChangedDelegate(new EZValueChangedDelegate(this.onMusicValueChanged));
		}
		if (this.sfxToggle != null)
		{
			this.sfxToggle.SetValueChangedDelegate(new EZValueChangedDelegate(this.onSfxValueChanged));
		}
		if (this.facebookToggle != null)
		{
			this.facebookToggle.SetValueChangedDelegate(new EZValueChangedDelegate(this.onFacebookValueChanged));
		}
		if (this.notification != null)
		{
			this.notification.SetValueChangedDelegate(new EZValueChangedDelegate(this.onNotificationValueChanged));
		}
		this.setButtonPressDelegate(this.okButton, "ok");
		this.setButtonPressDelegate(this.helpButton, "help");
		this.setButtonPressDelegate(this.aboutButton, "about");
		this.setButtonPressDelegate(this.privacyButton, "privacy");
		this.setButtonPressDelegate(this.closeHelpButton, "closehelp");
	}

	/// <summary>
	/// A toggle reads as on only when its volume is exactly 1, which matches the 0 and 1 values the
	/// handlers write. Unlike the handlers, this reads the audio manager without a null check.
	/// </summary>
	private void setInitialState()
	{
		if (this.musicToggle != null)
		{
			this.musicToggle.SetToggleState((!(GrSingleton<GrAudioManager>.instance.MusicVolume == 1f)) ? 0 : 1);
		}
		if (this.sfxToggle != null)
		{
			this.sfxToggle.SetToggleState((!(GrSingleton<GrAudioManager>.instance.SFXVolume == 1f)) ? 0 : 1);
		}
		if (this.facebookToggle != null)
		{
			this.facebookToggle.SetToggleState((Main.instance.playerProfile.faceBookActive != 1u) ? 0 : 1);
		}
		if (this.notification != null)
		{
			this.notification.SetToggleState((!Main.instance.playerProfile.getScheduleNotifications) ? 0 : 1);
		}
		if (this.closeHelpButton != null)
		{
			this.setActiveRecursively(this.closeHelpButton, false);
		}
		this.helpScreen = new GrHelpScreenManager();
	}

	/// <summary>
	/// Order matters here. setInitialState creates helpScreen and sets the toggle states before
	/// handlers are attached. loadAboutText must capture mAboutContainer before showAbout can work.
	/// The about scroll starts inactive, so closeCurrentScreen treats about as closed until
	/// showAbout runs.
	/// </summary>
	private void Start()
	{
		this.setInitialState();
		this.setupButtonDelegates();
		this.loadAboutText();
		if (this.aboutScroll != null)
		{
			this.aboutScroll.gameObject.active = false;
		}
		this.setActiveRecursively(this.closeHelpButton, false);
	}
}
