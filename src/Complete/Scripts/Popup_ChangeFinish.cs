/*
 * Builds the change-finish popup. Awake spawns a DONE button. Callers then fill the scope slot and
 * each finish slot, and each slot spawns a button from GuiButtonSpawner bound to its item id and
 * registered with GrOnScreenButtonInfo. Every button goes to buttonCallback, which stores the
 * pressed id in mResponse, sets response 1 for an item or 0 for DONE, and animates the popup out
 * so the base class delivers the result.
 */
using System;
using UnityEngine;

public class Popup_ChangeFinish : PopupBase_GUI
{
	[Serializable]
	public class UpgradeRefs
	{
		/// <summary>
		/// Passed back as the button parameter when this slot's button is pressed.
		/// </summary>
		public string itemFullId;

		public Transform buttonAttach;

		public SpriteText descText;

		public SimpleSprite icon;
	}

	public SpriteText gunNameText;

	public UpgradeRefs mScope;

	public UpgradeRefs[] mFinishes;

	public Transform mDoneButtonAttach;

	private int numFinishes;

	private string mItemFullId;

	public void setGunName(string str)
	{
		if (this.gunNameText != null)
		{
			this.gunNameText.Text = str;
		}
	}

	public void setFinish(int index, string fullId, string descStr, string iconPath, string buttonText, string buttonType, bool equipped)
	{
		// Out-of-range indices and null slots are ignored.
		if (this.mFinishes != null && index >= 0 && index < this.mFinishes.Length)
		{
			UpgradeRefs upgradeRefs = this.mFinishes[index];
			if (upgradeRefs != null)
			{
				upgradeRefs.itemFullId = fullId;
				upgradeRefs.descText.Text = descStr;
				UpgradeRefs upgradeRefs2 = upgradeRefs;
				UIButton uIButton = GuiButtonSpawner.instance.spawnButton(buttonType, upgradeRefs2.buttonAttach);
				uIButton.setDelegate(new UIButton.Delegate(this.buttonCallback), upgradeRefs2.itemFullId);
				uIButton.Text = buttonText;
				// An equipped finish gets a disabled button, so pressing it does not respond.
				if (equipped)
				{
					uIButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
				}
				GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(uIButton.name, uIButton.transform.position, uIButton.width, uIButton.height, uIButton.gameObject);
			}
		}
	}

	public void setScope(string upgradeFullId, string descStr, string iconPath, string buttonText, string buttonType)
	{
		if (this.mScope != null)
		{
			if (this.mScope.icon != null)
			{
				// An empty icon path hides the icon instead of loading a texture.
				if (!string.IsNullOrEmpty(iconPath))
				{
					GuiStoreUtils.setTextureOnGameObject(iconPath, this.mScope.icon.gameObject);
				}
				else
				{
					this.mScope.icon.gameObject.active = false;
				}
			}
			this.mScope.itemFullId = upgradeFullId;
			this.mScope.descText.Text = descStr;
			UpgradeRefs upgradeRefs = mScope;
			UIButton uIButton = GuiButtonSpawner.instance.spawnButton(buttonType, upgradeRefs.buttonAttach);
			// GrOnScreenButtonInfo records the button under this fixed name.
			uIButton.name = "screwyoututorial";
			uIButton.setDelegate(new UIButton.Delegate(this.buttonCallback), upgradeRefs.itemFullId);
			uIButton.Text = buttonText;
			// The scope's counterpart to the equipped flag in setFinish: its button is disabled
			// when its type is equip.
			if (buttonType == "equip")
			{
				uIButton.SetControlState(UIButton.CONTROL_STATE.DISABLED);
			}
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(uIButton.name, uIButton.transform.position, uIButton.width, uIButton.height, uIButton.gameObject);
		}
	}

	private void Awake()
	{
		if (this.mDoneButtonAttach != null)
		{
			UIButton uIButton = GuiButtonSpawner.instance.spawnButton("nav_confirm", this.mDoneButtonAttach);
			// DONE carries an empty parameter, which buttonCallback turns into response 0.
			uIButton.setDelegate(new UIButton.Delegate(this.buttonCallback), string.Empty);
			uIButton.Text = "DONE";
			GrSingleton<GrOnScreenButtonInfo>.instance.addButtonInfo(uIButton.name, uIButton.transform.position, uIButton.width, uIButton.height, uIButton.gameObject);
		}
	}

	private void buttonCallback(UIButton button, string param)
	{
		// Records the pressed button's name before building the response.
		GrSingleton<GrOnScreenButtonInfo>.instance.ButtonName = button.name;
		this.mResponse.buttonParam = param;
		if (!string.IsNullOrEmpty(param))
		{
			this.mResponse.response = 1;
		}
		else
		{
			this.mResponse.response = 0;
		}
		// The response is overwritten on every press, but animateOut starts only when no animation
		// is playing. A tap during an animation therefore changes what will be sent without
		// starting a second exit.
		if (!base.animation.isPlaying)
		{
			this.animateOut();
		}
	}
}
