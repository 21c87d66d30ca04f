using System;
using System.Xml;
using System.IO;
using System.Globalization;
using UnityEngine;

// This class provides convenience functions to make Xml manipulation easier.
// This will do string to int conversion, handle default values when the nodes or attributes are missing and
// other useful things.
public static class GrXml
{
	// The functions below are getters for all the major types.
	// Pass in the key of a child node 
	// and return the value.  The value will assumeed to be stored in the inner text part of the node.
	// The default value is returned if the key isn't found or if there was an error in processing it.
	public static XmlNode getChild( XmlNode parent, string key )
	{
		// Searches direct children only and returns the first whose name matches exactly, so later
		// duplicates are never seen. Null means no such child.
		for( XmlNode node = parent.FirstChild; node != null; node = node.NextSibling )
		{
			if( node.Name == key )
			{
				return node;
			}
		}
		return null;
	}
	
	// Without a default value: null, 0 or false when the child is missing.
	public static string getString( XmlNode node, string key ) { return getString( node, key, null ); }
	public static uint getUint( XmlNode node, string key ) { return getUint( node, key, 0 ); }
	public static float getFloat( XmlNode node, string key ) { return getFloat( node, key, 0.0f ); }
	public static bool getBool( XmlNode node, string key ) { return getBool( node, key, false ); }

	// Returns the inner xml of the child node with the given key, or the default value if there is none.
	public static string getString( XmlNode node, string key, string defaultValue )
	{
		// Only the first matching child counts. An empty child returns an empty string, not the
		// default. InnerXml keeps escapes, so "a &amp; b" comes back escaped.
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				return child.InnerXml;
			}
		}
		return defaultValue;
	}
	
	/// <summary>
	/// Parses with the current culture. Surrounding spaces are accepted, but "1.5" or a value
	/// outside the int range gives the default, with nothing logged.
	/// </summary>
	public static int getInt( XmlNode node, string key, int defaultValue )
	{
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				string str = child.InnerXml;
				int value;
                if (int.TryParse(str, out value) == false)
                {
					return defaultValue;
				}
				return value;
			}
		}
		return defaultValue;
	}

	
	/// <summary>
	/// Same lookup as getInt, but a failed parse is logged. A negative value such as "-1" fails and
	/// returns the default.
	/// </summary>
	public static uint getUint( XmlNode node, string key, uint defaultValue )
	{
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				string str = child.InnerXml;
				uint value;
                if (uint.TryParse(str, out value) == false)
                {
					Debug.LogError( "str not a uint " + str );
					return defaultValue;
				}
				return value;
			}
		}
		return defaultValue;
	}

	/// <summary>
	/// Logs like getUint when the text is not a valid long.
	/// </summary>
	public static long getLong( XmlNode node, string key, long defaultValue )
	{
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				string str = child.InnerXml;
				long value;
                if (long.TryParse(str, out value) == false)
                {
					Debug.LogError( "str not a long " + str );
					return defaultValue;
				}
				return value;
			}
		}
		return defaultValue;
	}

		/// <summary>
		/// The invariant culture is tried first, so "1.5" is always one and a half. Only if that
		/// fails is the device culture used, e.g. "1,5" on a comma-decimal device.
		/// </summary>
		public static float getFloat( XmlNode node, string key, float defaultValue )
	{
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				string str = child.InnerXml;
				float value;
				// Game data has a dot decimal; values the game saved itself use the device's culture.
                if (float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value) == false
                    && float.TryParse(str, out value) == false)
                {
					return defaultValue;
				}
				return value;
			}
		}
		return defaultValue;
	}

	// converts a string of "true" or "false" to a bool value.
    public static bool getBool(XmlNode node, string key, bool defaultValue)
	{
		// Ignores case and surrounding spaces, so "True" parses. Text such as "1" or "yes" gives
		// the default.
		for( XmlNode child = node.FirstChild; child != null; child = child.NextSibling )
		{
			if( child.Name == key )
			{
				string str = child.InnerXml;
				bool value;
                if (bool.TryParse(str, out value) == false)
                {
					return defaultValue;
				}
				return value;
			}
		}
		return defaultValue;
	}
	
	// There are two integers in the node that represent a range.  The min should come before the max
	// and there should be a comma seperating the two values.
    public static bool getUintRange(XmlNode node, string key, out uint min, out uint max)
    {
        // Negative values are cast bit for bit, e.g. -1 becomes 4294967295. On failure the outputs
        // are whatever getIntRange left.
        int iMin, iMax;
        //Cast to unint;
        if(getIntRange(node, key, out iMin, out iMax)) {
            min = (uint)iMin;
            max = (uint)iMax;
            return true;
        }

        min = (uint)iMin;
        max = (uint)iMax;
        return false;
    }
	
	// There are two integers in the node that represent a range.  The min should come before the max
	// and there should be a comma seperating the two values.
    public static bool getIntRange(XmlNode node, string key, out int min, out int max)
	{
		// A missing child gives 0,0 and false.
		string str = getString(node,key,null );
		if( str == null )
		{
			max = min = 0;
			return false;
		}

        // An empty child splits into one empty part, which fails to parse. Three or more parts
        // always fail.
        string[] arr = str.Split(new char[]{','});
		int count = arr.Length;
		switch( count )
		{
		// One value gives min equal to max, e.g. "5" gives 5,5.
		case 1:
			if( int.TryParse( arr[0], out min ) == false)
			{
                max = 0;
				return false;
			}
            max = min;
			break;
		case 2:
			// The order is taken as written, so "7,3" gives min 7 and max 3.
			if( int.TryParse( arr[0], out min ) == false)
			{
				max = 0;
				return false;
			}
			// If only the second value fails, min keeps the first value and max is 0, yet the
			// result is false.
			if( int.TryParse( arr[1], out max ) == false)
			{
				return false;
			}
			break;
		default:
			min = max = 0;
			return false;
	    }
		return true;
    }

	/// <summary>
	/// Unlike getFloat, this uses only the invariant culture, so "1,5" is read as the range 1 to 5.
	/// </summary>
	public static bool getFloatRange( XmlNode node, string key, out float min, out float max )
    {
		string str = getString(node,key,null );
		if( str == null )
		{
			min = max = 0;
			return false;
		}
		string[] arr = str.Split(new char[]{','});
		int count = arr.Length;
		switch( count )
		{
		case 1:
			if( float.TryParse( arr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out min ) == false)
			{
                max = 0;
				return false;
			}
            max = min;
			break;
		case 2:
			if( float.TryParse( arr[0], NumberStyles.Float, CultureInfo.InvariantCulture, out min ) == false)
			{
				max = 0;
				return false;
			}
			if( float.TryParse( arr[1], NumberStyles.Float, CultureInfo.InvariantCulture, out max ) == false)
			{
				return false;
			}
			break;

		default:
			min = max = 0;
			return false;
	    }
		return true;
    }

    // gets the xml attribute from the node with the key assuming it should exist.
	// This is the preferred way to get attributes because you won't need to create
	// an XmlDocument object.  You shoudl call this however after you've gotten a node to work with.
    // If you want to call this passing in the whole doc, then call doc.DocumentElement, 
	// which is the first node really tied to the doc.
	public static XmlAttribute getAttributeFromNode( XmlNode node, string attributeName )
    {
        // Pass an element: Attributes is null for other node kinds, and enumerating it would
        // throw. Names must match exactly, prefix included.
        foreach(XmlAttribute attribute in node.Attributes)
        {
            if(attribute.Name == attributeName)
            {
                return attribute;
            }
        }

        return null;
    }
	
	// The key is a child node below the xmlnode.  The child will contain the values of the vector2
	// The vector will be returned if it can be read.  The default value will be returned otherwise.
	public static Vector2 getVector2( XmlNode node, string key, Vector2 defValue )
	{
		string str = getString( node, key, null );
		if( str == null )
		{
			return defValue;
		}

		// NumberStyles.Float allows leading and trailing spaces, so "1, 2" parses.
		string[] arr = str.Split(new char[]{','});
		int count = arr.Length;
		GrDebug.assert( count == 2, string.Format("Expected 2 values for a vector2 but got {0}.", count ) );
		// This check returns the default whatever the assert above does.
		if( count != 2 )
		{
			return defValue;
		}

		float[] nums = new float[2];
		
		for( int i=0; i<count; i++ )
		{
			if(float.TryParse(arr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out nums[i]) == false)
			{
				GrDebug.assert( false, string.Format( "Could not parse float {0}.", arr[i] ) );
				return defValue;
			}
		}

		Vector2 ret = new Vector2(nums[0],nums[1]);
		return ret;
    }

	// The key is a child node below the xmlnode.  The child will contain the values of the vector3
	// The vector will be returned if it can be read.  The default value will be returned otherwise.
	public static Vector3 getVector3( XmlNode node, string key, Vector3 defValue )
	{
		string str = getString( node, key, null );
		if( str == null )
		{
			return defValue;
		}

		string[] arr = str.Split(new char[]{','});
		int count = arr.Length;
		GrDebug.assert( count == 3, string.Format("Expected 3 values for a vector3 but got {0}.", count ) );
		if( count != 3 )
		{
			return defValue;
		}

		float[] nums = new float[3];
		
		for( int i=0; i<count; i++ )
		{
			if(float.TryParse(arr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out nums[i]) == false)
			{
				GrDebug.assert( false, string.Format( "Could not parse float {0}.", arr[i] ) );
				return defValue;
			}
		}

		Vector3 ret = new Vector3(nums[0],nums[1], nums[2]);
		return ret;
    }

	// The key is a child node below the xmlnode.  The child will contain the values of the vector4
	// The vector will be returned if it can be read.  The default value will be returned otherwise.
	public static Vector4 getVector4( XmlNode node, string key, Vector4 defValue )
	{
		string str = getString( node, key, null );
		if( str == null )
		{
			return defValue;
		}

		string[] arr = str.Split(new char[]{','});
		int count = arr.Length;
		GrDebug.assert( count == 4, string.Format("Expected 4 values for a vector4 but got {0}.", count ) );
		if( count != 4 )
		{
			return defValue;
		}

		float[] nums = new float[4];
		
		for( int i=0; i<count; i++ )
		{
			if(float.TryParse(arr[i], NumberStyles.Float, CultureInfo.InvariantCulture, out nums[i]) == false)
			{
				GrDebug.assert( false, string.Format( "Could not parse float {0}.", arr[i] ) );
				return defValue;
			}
		}

		Vector4 ret = new Vector4(nums[0],nums[1], nums[2], nums[3] );
		return ret;
    }

	// r,g,b,a
	public static Color getColor( XmlNode node, string key, Color defValue )
	{
		// The default travels through getVector4, so a missing or bad child returns it unchanged.
		// Components are not clamped, so "2,0,0,1" gives red above 1.
		Vector4 temp = new Vector4(defValue.r, defValue.g, defValue.b, defValue.a );
		Vector4 ret = getVector4( node, key, temp );
		return new Color( ret.x, ret.y, ret.z, ret.w );
    }


	/// <summary>
	/// Same element-only rule as getAttributeFromNode. The default covers only a missing attribute.
	/// </summary>
	public static string getAttributeValueFromNode(XmlNode node, string attributeName, string defaultValue)
    {
		
        foreach(XmlAttribute attribute in node.Attributes)
        {
            if(attribute.Name == attributeName)
            {
                return attribute.Value;
            }
        }

        return defaultValue;
    }

    public static void addItem( XmlNode parent, XmlDocument xmlDoc, string key, string val )
    {
        XmlNode node = xmlDoc.CreateElement(key);
        // InnerText escapes markup, so "<a>" is stored as text and reads back through getString as
        // "&lt;a&gt;".
        node.InnerText = val;
		parent.AppendChild( node );
    }



	public static bool isValidXml( byte[] data )
	{
		// Create the XML document with the byte data
		if( data == null )
		{
			// Null or empty input returns false without parsing.
			return false;
		}
		
		if( data.Length == 0 )
		{
			return false;
		}
		
		MemoryStream ms = new MemoryStream( data, 0, data.Length );
		XmlDocument xml = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched, so the result depends only
		// on the given bytes.
		xml.XmlResolver = null;
		// Only an XmlException counts as invalid. Other exceptions reach the caller.
		try
		{
			xml.Load(ms);
		}
		catch( XmlException e )
		{
			GrDebug.log( string.Format("Invalid XML. Exception {0}", e.ToString() ) );
			return false;
		}
		return true;
	}
}
