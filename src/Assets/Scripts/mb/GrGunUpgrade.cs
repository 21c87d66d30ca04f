/*
 * Holds the stats of one weapon upgrade, read once from an XML node: damage, range, accuracy,
 * sway, penetration, fire velocity, finish material and crosshair. getDamage lets an optional
 * damage_override block replace the base damage for particular precision keys. Every other member
 * is a read-only accessor over the values the constructor stored.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrGunUpgrade
{
	string mName;
	string mBulletTimeModel;
	int    mDamage;
	int    mSoundDistance;
	float  mOscillateX;
	float  mOscillateY;
	float  mRange;
	float  mAccuracy;
	Dictionary<string, int> mDamageOverRide;
	/// <summary>
	/// The constructor reassigns all four of these fields, so the values it reads, not these
	/// initializers, are what the properties return.
	/// </summary>
	string mWeaponMaterial   = "basic";
	int    mPenetrationCount = 1;
	int    mFireVelocity     = 100;
	string mNormalCrossHair  = string.Empty;

	public GrGunUpgrade(XmlNode node)
	{
		mName             = GrXml.getString(node, "name", string.Empty);
		mDamage           = GrXml.getInt(node, "damage", 0);
		// Range is read as an integer and stored as a float, so a fractional range in the XML is
		// not kept through this call.
		mRange            = GrXml.getInt(node, "range", 0);
		mSoundDistance    = GrXml.getInt(node, "sound_distance", 1);
		mPenetrationCount = GrXml.getInt(node, "penetration_count", 1);
		mOscillateX       = GrXml.getFloat(node, "oscillateX", 0.0f);
		mOscillateY       = GrXml.getFloat(node, "oscillateY", 0.0f);
		mAccuracy         = GrXml.getFloat(node, "accuracy", 0.0f);
		mFireVelocity     = GrXml.getInt(node, "fire_velocity", 1000);
		mWeaponMaterial   = GrXml.getString(node, "material", "basic");
		mNormalCrossHair  = GrXml.getString(node, "crosshair", string.Empty);
		// With no bullet_time_model, the default is null rather than empty, so bulletTimeModel can
		// return null.
		mBulletTimeModel  = GrXml.getString(node, "bullet_time_model", null);

		// mDamageOverRide stays null when there is no override block, and getDamage checks for
		// that.
		if (node["damage_override"] != null)
		{
			mDamageOverRide = new Dictionary<string, int>();
			XmlNode overrideNode = node["damage_override"];
			// Each child element name becomes a key and its text the damage, e.g. <head>150</head>
			// maps "head" to 150; a repeated name makes Add throw, and non-numeric text makes
			// int.Parse throw.
			for (XmlNode child = overrideNode.FirstChild; child != null; child = child.NextSibling)
			{
				int overrideDamage = int.Parse(child.InnerXml);
				mDamageOverRide.Add(child.Name, overrideDamage);
			}
		}
	}

	public int getDamage(string precision)
	{
		int overrideDamage;
		// An override wins over the base damage, e.g. with base 40 and "head"→150,
		// getDamage("head") is 150 and any other key gives 40.
		if (mDamageOverRide != null && mDamageOverRide.TryGetValue(precision, out overrideDamage))
			return overrideDamage;

		return mDamage;
	}

	public string name
	{
		get { return mName; }
	}

	public int damage
	{
		get { return mDamage; }
	}

	public int soundDistance
	{
		get { return mSoundDistance; }
	}

	public float accuracy
	{
		get { return mAccuracy; }
	}

	public float oscillateX
	{
		get { return mOscillateX; }
	}

	public float oscillateY
	{
		get { return mOscillateY; }
	}

	public int penetrationCount
	{
		get { return mPenetrationCount; }
	}

	public int fireVelocity
	{
		get { return mFireVelocity; }
	}

	public float range
	{
		get { return mRange; }
	}

	public string normalCrossHair
	{
		get { return mNormalCrossHair; }
	}

	public string weaponFinishMaterial
	{
		get { return mWeaponMaterial; }
	}

	public string bulletTimeModel
	{
		get { return mBulletTimeModel; }
	}
}
