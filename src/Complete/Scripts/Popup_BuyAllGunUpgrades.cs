/*
 * Fills the buy-all-gun-upgrades popup. Callers set the scope and each finish slot's description
 * and icon texture, hide the slots they do not use, and set the price texts. getNumFinishes tells
 * them how many finish slots the prefab holds.
 */
using System;
using UnityEngine;

public class Popup_BuyAllGunUpgrades : Popup_GUI
{
	[Serializable]
	public class UpgradeRefs
	{
		public SpriteText descText;

		public SimpleSprite icon;

		public void hide()
		{
			this.descText.gameObject.active = false;
			this.icon.gameObject.active = false;
		}
	}

	public UpgradeRefs mScope;

	public UpgradeRefs[] mFinishes;

	public SpriteText mPercentOffText;

	public SpriteText mOriginalPriceText;

	public int getNumFinishes()
	{
		if (this.mFinishes != null)
		{
			return this.mFinishes.Length;
		}
		return 0;
	}

	public void setFinish(int index, string descStr, string iconPath)
	{
		// Out-of-range indices and null slots are ignored without error.
		if (this.mFinishes != null && index >= 0 && index < this.mFinishes.Length)
		{
			UpgradeRefs upgradeRefs = this.mFinishes[index];
			if (upgradeRefs != null)
			{
				GuiStoreUtils.setTextureOnGameObject(iconPath, upgradeRefs.icon.gameObject);
				upgradeRefs.descText.Text = descStr;
			}
		}
	}

	public void hideFinish(int index)
	{
		if (this.mFinishes != null && index >= 0 && index < this.mFinishes.Length)
		{
			this.mFinishes[index].hide();
		}
	}

	public void setScope(string descStr, string iconPath)
	{
		if (this.mScope != null)
		{
			// A missing scope icon skips only the texture; the description is still set.
			if (this.mScope.icon != null)
			{
				GuiStoreUtils.setTextureOnGameObject(iconPath, this.mScope.icon.gameObject);
			}
			this.mScope.descText.Text = descStr;
		}
	}

	public void hideScope()
	{
		if (this.mScope != null)
		{
			this.mScope.hide();
		}
	}

	public void setOriginalPriceText(string str)
	{
		if (this.mOriginalPriceText != null)
		{
			this.mOriginalPriceText.Text = str;
		}
	}

	public void setPercentOffText(string str)
	{
		if (this.mPercentOffText != null)
		{
			this.mPercentOffText.Text = str;
		}
	}

	private void Awake()
	{
	}
}
