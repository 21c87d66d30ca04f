/*
 * Holds the settings of one audio entry read from an XML node: resource path, volume ceiling, loop
 * and 3D flags, source type, and an optional callback that GrAudioObject fires either at a set
 * time or when the clip finishes. GrAudioManager builds one of these for each audio element and
 * keys it by name.
 */
using System.Xml;

public class GrAudioData
{
	public enum eCallbackType
	{
		Invalid	= 0,
		PlayAudio,
		LoadScene,
		Count
	}
	
    public GrAudioData(XmlNode node)
    {
		// Read general data.
		mName 		= GrXml.getString(node, "name", string.Empty);
		mAudioFile 	= GrXml.getString(node, "audioFile", string.Empty);
		// Becomes the fade-in target and steady volume of each GrAudioObject made from this entry.
		mMaxVolume 	= GrXml.getFloat(node, "maxvolume", 1.0F);
		// Stored as an int, so isLoop and is3d are true only for exactly 1; a value such as 2
		// reads as false.
		mIsLoop 	= GrXml.getInt(node, "loop", 0);
		mIs3d 		= GrXml.getInt(node, "is3d", 0);
		
		// A type child element is required, since node["type"] is dereferenced without a null
		// check.
		GrUtils.stringToEnum(node["type"].InnerXml, out mAudioType);

		// Read default callback data.
		mCallbackState = GrXml.getString(node, "callback_state", string.Empty);
		mCallbackTime = GrXml.getFloat(node, "callback_time", -1.0f);
		mCallbackArg = GrXml.getString(node, "callback_arg", string.Empty);

		// Read callback data.
		if (node["callback_type"] != null)
		{
			GrUtils.stringToEnum(node["callback_type"].InnerXml, out mCallbackType);
		}
    }
    
    public string	name
    {
    	get{return mName;}
    }

	public string	callbackArg
	{
		get{return mCallbackArg;}
	}

	public string	callbackState
	{
		get{return mCallbackState;}
	}
	
	public eCallbackType callbackType
	{
		get{return mCallbackType;}
	}

	public string	audioFile
    {
    	get{return mAudioFile;}
    }
    
    public float	CallbackTime
    {
    	get{return mCallbackTime;}
    }
       
    public float	maxVolume
    {
    	get{return mMaxVolume;}
    }
    
    public bool		is3d
    {
    	get{return mIs3d==1;}
    }

	public bool		isLoop
	{
		get{return mIsLoop==1;}
	}
	
    public GrAudioManager.eAudioSourceType	audioType
	{
		get{return mAudioType;}
	}
    
    string									mName;
    GrAudioManager.eAudioSourceType			mAudioType;
    string									mAudioFile;
    float									mCallbackTime;
    float									mMaxVolume;
    int										mIs3d;
    int										mIsLoop;
    eCallbackType							mCallbackType = eCallbackType.Invalid;
    string									mCallbackArg;
    string									mCallbackState;
}
