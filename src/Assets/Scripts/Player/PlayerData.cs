using System;
using System.Xml;

// PURPOSE: A simple encapsulation to wrap the significantly boilerplate
// game data that has to be tracked, saved, loaded and otherwise accessed.
// Its more easily configurable than implementing new members for each unique
// thing. It also provides a simple interface for setting, getting and performing 
// arithmetic operations on the values.
public class PlayerData<eUint,eStr> where eUint : struct, IConvertible where eStr : struct, IConvertible
{
	public PlayerData()
	{
		// initialize must run first, because reset clears the arrays it allocates.
		initialize();
		reset();
	}
	
	// resets all player variables to 0 (or null strings)
	public void reset()
	{
		Array.Clear( mUintData, 0, mUintData.Length );
		Array.Clear( mStrData, 0, mStrData.Length );
	}
	
	public void debugPrint( string prefix )
	{
		for( int iii = 0; iii < mUintCount; ++iii)
		{
			eUint which;
			GrUtils.intToEnum<eUint>( iii, out which );
			addMessage( string.Format( "{0} {1}: {2}\n", prefix, which.ToString(), mUintData[ iii ]) );
		}
		for( int iii = 0; iii < mStrCount; ++iii)
		{
			eStr which;
			GrUtils.intToEnum<eStr>( iii, out which );
			addMessage( string.Format( "{0} {1}: {2}\n", prefix, which.ToString(), mStrData[ iii ]) );
		}
	}
	
	// retrieve a stored unsigned integer value
	public uint getUint( eUint which )
	{
		return mUintData[ GrUtils.enumToInt<eUint>( which ) ];
	}

	// set a stored unsigned integer value
	public void setUint( eUint which, uint value )
	{
		mUintData[ GrUtils.enumToInt<eUint>( which ) ] = value;
	}
	
	// retrieve a stored string value
	public string getStr( eStr which )
	{
		return mStrData[ GrUtils.enumToInt<eStr>( which ) ];
	}

	// set a stored string value
	public void setStr( eStr which, string value )
	{
		mStrData[ GrUtils.enumToInt<eStr>( which ) ] = value;
	}
	
	// adds an integer to the stored unsigned integer
	public void addToUint( eUint which, uint value )
	{
		// In the default unchecked context, going past uint.MaxValue wraps around to small values.
		mUintData[ GrUtils.enumToInt<eUint>( which ) ] += value;
	}

	// subtracts an integer from the stored unsigned integer
	public void subtractFromUint( eUint which, uint value )
	{
		// A value larger than the stored one would wrap the result around to a huge number.
		GrDebug.assert( value <= getUint( which ) );
		mUintData[ GrUtils.enumToInt<eUint>( which ) ] -= value;
	}
	
	// create the save data xml
	public XmlNode createXmlNode( XmlDocument xmlDoc )
	{
		// master data node
		XmlNode dataNode = xmlDoc.CreateElement( "data" );
		
		// create and attach appropriate sub nodes
		XmlNode uintNode = xmlDoc.CreateElement( "uint" );
		XmlNode strNode = xmlDoc.CreateElement( "str" );
		dataNode.AppendChild( uintNode );
		dataNode.AppendChild( strNode );

		// save ints
		for( int iii=0; iii<mUintCount; ++iii )
		{
			// Create a child xml node to store the given information
			// for each individual and then append it to the players
			// master ind list node.
			eUint which;
			GrUtils.intToEnum<eUint>( iii, out which );
			// Element names are the enum member names, and loading maps them back by name.
			// Renaming a member makes its saved value unrecognised: it is logged and left at 0.
			string nodeName = which.ToString();
			XmlNode curNode = xmlDoc.CreateElement( nodeName );
			curNode.InnerText = mUintData[ iii ].ToString();
			uintNode.AppendChild( curNode );
		}
		
		// save strings
		for( int iii=0; iii<mStrCount; ++iii )
		{
			// Create a child xml node to store the given information
			// for each individual and then append it to the players
			// master ind list node.
			eStr which;
			GrUtils.intToEnum<eStr>( iii, out which );
			string nodeName = which.ToString();
			XmlNode curNode = xmlDoc.CreateElement( nodeName );
			curNode.InnerText = mStrData[ iii ];
			strNode.AppendChild( curNode );
		}
		
		return dataNode;
	}
	
	public void loadFromXml( XmlDocument xmlDoc )
	{
		// Resetting first makes any field absent from the file end up 0 or null instead of keeping
		// its previous value.
		reset();
		
		// Expects a profile element with a data child. If either is missing, the indexer yields
		// null and parsing throws.
		parseObjects( xmlDoc[ "profile" ][ "data" ] );
	}
	
	public int uintCount { get { return mUintCount; } }
	public int strCount { get { return mStrCount; } }
	
	#region members

	void addMessage(string message)
	{
		GrConsole console = GrSingleton<GrConsole>.getInstance();
		console.addMessage( GrConsole.eType.Network, message );
	}
	
	// initial setup once at program start
	void initialize()
	{
		mUintCount = GrUtils.enumCount<eUint>();
		mStrCount = GrUtils.enumCount<eStr>();
		mUintData = new uint[ mUintCount ];
		mStrData = new string[ mStrCount ];
	}
	
	// search the xml for valid data
	void parseObjects( XmlNode node )
	{
		for( XmlNode child=node.FirstChild; child!=null; child=child.NextSibling )
		{
			// parse the appropriate data
			string str = child.Name.ToLower();
			// Section names match regardless of case. Other sections are ignored.
			if( str == "uint" )
			{
				parseUints( child );
			}
			else if( str == "str" )
			{
				parseStrings( child );
			}
		}
	}
	
	// parse correct uint data
	void parseUints( XmlNode node )
	{
		for( XmlNode child=node.FirstChild; child!=null; child=child.NextSibling )
		{
			eUint which;
			string nodeName = child.Name;
			if( !GrUtils.stringToEnum<eUint>( nodeName, out which ) )
			{
				addMessage( string.Format( "Could not find {0}.", nodeName ) );
			}
			else
			{
				string innerText = child.InnerText;
				uint value = 0;
				// Non-numeric, negative or out-of-range text leaves the field at the 0 set by
				// reset.
				if( !UInt32.TryParse( innerText, out value ) )
				{
					addMessage( string.Format( "Could not parse value for {0}.", which ) );
				}
				else
				{
					setUint( which, value );
				}
			}
		}
	}
	
	// parse correct string data
	void parseStrings( XmlNode node )
	{
		for( XmlNode child=node.FirstChild; child!=null; child=child.NextSibling )
		{
			eStr which;
			string nodeName = child.Name;
			if( !GrUtils.stringToEnum<eStr>( nodeName, out which ) )
			{
				addMessage( string.Format( "Could not find {0}.", nodeName ) );
			}
			else
			{
				string innerText = child.InnerText;
				setStr( which, innerText );
			}
		}
	}

	private uint[] mUintData;
	private string[] mStrData;
	private int mUintCount = 0;
	private int mStrCount = 0;
	#endregion members
}
