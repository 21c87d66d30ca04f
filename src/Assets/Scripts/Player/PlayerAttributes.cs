/*
 * Holds a set of typed float bonuses for a player, loaded from XML where each child element names
 * an EType and carries a percentage. Lookups scan the array for the first matching type and return
 * 0 when none matches, and addToArray sums the bonuses into an array indexed by type.
 */
using System;
using System.Xml;
using System.Globalization;
using UnityEngine;

public class PlayerAttributes
{
	public struct Attribute
	{
		public EType type;
		public float value;
		public Attribute( EType t, float v )
		{
			type = t; value = v;
		}
	}
	
	public enum EType : int
	{
		stealth,
		xp,
		soft,
		energy,
		hard,
	}
	/// <summary>
	/// Indexed by the EType int value, so entry order must follow the enum.
	/// </summary>
	public static readonly string[] s_typePrefixes = { Globals.sStealthCharacter, Globals.sXpCharacter, Globals.sCoinCharacter, Globals.sEnergyCharacter, Globals.sCashCharacter };
	public static readonly string[] s_typeSuffixes = { "%", "%", "%", "%", "%" };
	
	public static string getPrefix( EType type )
	{
		return s_typePrefixes[ (int)type ];
	}
	public static string getSuffix( EType type )
	{
		return s_typeSuffixes[ (int)type ];
	}
	
	public PlayerAttributes()
	{
	}
	
	public void setAttributes( Attribute[] attributes )
	{
		mAttributes = attributes;
	}
	
	public float getAttribute( EType type )
	{
		if( mAttributes != null )
		{
			foreach( Attribute attr in mAttributes )
			{
				if( attr.type == type )
				{
					return attr.value;
				}
			}
		}
		return 0.0f;
	}
	
	public float this[ EType type ]
	{
		get { return getAttribute( type ); }
	}
	
	/// <summary>
	/// arr must hold a slot for every EType value, because the index is the type's int value.
	/// </summary>
	public void addToArray( ref Attribute[] arr )
	{
		if( arr == null || mAttributes == null )
		{
			return;
		}
		
		foreach( Attribute attr in mAttributes )
		{
			arr[ (int)attr.type ].value += attr.value;
		}
	}
	
	public void loadFromXml( XmlNode node )
	{
		if( node != null )
		{
			// Children whose name is no EType keep the default entry, type stealth with value 0.
			// Example: <xp>25</xp> stores xp with 0.25.
			mAttributes = new Attribute[ node.ChildNodes.Count ];
			XmlNodeList children = node.ChildNodes;
			int iii=0;
			foreach( XmlNode child in children )
			{
				EType t;
				if( child != null && GrUtils.stringToEnum<EType>( child.Name, out t ) )
				{
					mAttributes[ iii ].type = t;
					mAttributes[ iii ].value = float.Parse( child.InnerXml, CultureInfo.InvariantCulture ) / 100.0f;
				}
				++iii;
			}
		}
	}
	#region members
	Attribute[] mAttributes;
	#endregion members
}
