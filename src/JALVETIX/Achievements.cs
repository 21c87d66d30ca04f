/*
 * Percentages per achievement load from an XML file at construction and rise only through earn.
 * They wait in an unreported list until update finds an authenticated Game Center player, and save
 * writes them back in the same element-per-achievement form the constructor reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Xml;

// The player's achievements: progress earned by merits, kept in a saved file and reported to Game Center.
public class Achievements : GrSingleton<Achievements>
{
	public enum eType
	{
		Invalid = -1,

		TutorialComplete,
		KillCount1,
		KillCount2,
		KillCount3,
		MissionCompletion1,
		MissionCompletion2,
		MissionCompletion3,
		PlayerLevel1,
		PlayerLevel2,
		PlayerLevel3,
		WeaponPurchase1,
		WeaponPurchase2,
		PickUp1,
		PickUp2,
		Consumable1,
		Consumable2,
		WaveCompletion1,
		WaveCompletion2,

		Count,
	};

	static readonly string kFileName = "SavedAchievements.xml";

	Dictionary<eType, float> mPercents = new Dictionary<eType, float>();
	List<eType> mUnreported = new List<eType>();

	public Achievements()
	{
		byte[] buffer = GrUtils.loadFile(kFileName);
		if (buffer == null || !GrXml.isValidXml(buffer))
			return;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(Encoding.UTF8.GetString(buffer));
		for (XmlNode node = doc["achievements"].FirstChild; node != null; node = node.NextSibling)
		{
			eType type;
			// Elements whose names match no achievement are skipped.
			if (GrUtils.stringToEnum<eType>(node.Name, out type))
				mPercents[type] = float.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	// Raises an achievement's completion (0-100); Game Center hears of it on the next update.
	public void earn(eType type, float percent)
	{
		// Invalid and Count mark the ends of the enum and are not achievements.
		if (type == eType.Invalid || type == eType.Count)
			return;
		percent = Mathf.Clamp(percent, 0.0f, 100.0f);
		float old;
		// Progress never falls: earning 40 after 60 keeps 60 and queues nothing, and 150 is
		// clamped to 100 before the check.
		if (mPercents.TryGetValue(type, out old) && old >= percent)
			return;
		mPercents[type] = percent;
		if (!mUnreported.Contains(type))
			mUnreported.Add(type);
	}

	public void update(float deltaTime)
	{
		// Without an authenticated player the queue is kept, so the report waits for a later
		// update.
		if (mUnreported.Count == 0 || !GrGameCenter.exists() || !GrGameCenter.instance.PlayerAuthenticated)
			return;
		foreach (eType type in mUnreported)
		{
			// KillCount1 reports as DEERHUNTNEW_KILLCOUNT1, with its stored percentage.
			GrGameCenter.instance.unlockAchievement("DEERHUNTNEW_" + type.ToString().ToUpper(), mPercents[type]);
		}
		mUnreported.Clear();
	}

	public bool save()
	{
		StringBuilder xml = new StringBuilder("<achievements>");
		foreach (KeyValuePair<eType, float> pair in mPercents)
		{
			// Invariant culture keeps the decimal point that the constructor's parse expects.
			xml.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "<{0}>{1}</{0}>", pair.Key, pair.Value);
		}
		xml.Append("</achievements>");
		return GrUtils.saveFile(kFileName, Encoding.UTF8.GetBytes(xml.ToString()));
	}

	public string getAchievementName(eType type)
	{
		return GrUtils.getLocalizedString("ach:" + type.ToString());
	}
}
