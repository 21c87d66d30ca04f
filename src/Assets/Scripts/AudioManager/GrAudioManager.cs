/*
 * Singleton that owns the audio catalogue, the per-type volume scales and the crossfading tracks.
 * onDataLoaded rebuilds the name-to-GrAudioData table from XML. createAudioClip turns a name into
 * a GrAudioObject and keeps it in a list that update drives every frame. createAudioSources must
 * run before play2d, stop2d or stopAll, because the track array holds nulls until then.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class GrAudioManager : GrSingleton<GrAudioManager>
{
    public enum eAudioSourceType
    {
		Music = 0,
		Effect,
		Environment,
		Stinger,
		Ui,
		Count
    }

	public enum eAudioTrack
	{
		Music = 0,
		Environment,
		Stinger,
		Count
	}

    public GrAudioManager()
    {
    	mAudioDataDict = new Dictionary<string, GrAudioData>();
    	mAudioList = new List<GrAudioObject>();

		mAudioTracks = new GrAudioTrack[(int)eAudioTrack.Count];

    	// One scale for each eAudioSourceType before Count, five in all, indexed by casting the
    	// enum.
    	mAudioVolumes = new float[ (int) eAudioSourceType.Count] { 1.0F, 1.0F, 1.0F, 1.0F, 1.0F };
		mSFXVolume = 1.0F;
		mMusicVolume = 1.0F;
    }
    
    // Creates an audio clip and stores it.
    // The source then must be added by the caller.
    public GrAudioObject createAudioClip(string name)
    {
    	GrAudioData audioData = null;
    	// An unknown name or a clip that Resources.Load cannot find returns null. Every object
    	// returned is also held in mAudioList, so update advances its fades and its state.
    	if(!mAudioDataDict.TryGetValue(name, out audioData))
    	{
    		return null;
    	}

    	string audioFilePath = audioData.audioFile;
		AudioClip clip = (AudioClip) Resources.Load(audioFilePath);

		if (clip == null) 
		{
			return null;
		}
				
		GrAudioObject audioObject = new GrAudioObject(clip);
		audioObject.setData(audioData);
		mAudioList.Add(audioObject);
		
		return audioObject;
    }
	
	public float getVolume(eAudioSourceType type)
	{
		return mAudioVolumes[(int)type];
	}
	
	public void setVolume(eAudioSourceType type, float value)
	{
		// Clamped to 0..1, so 1.5 is stored as 1.0 and -0.2 as 0. The MusicVolume and SFXVolume
		// setters do no clamping.
		value = GrMaths.Clamp(value, 0.0f, 1.0f);
		mAudioVolumes[(int)type] = value;
	}
	
	public void onDataLoaded(object assetData, string assetPath)
	{
		var textAsset = assetData as TextAsset;
		var xmlReader = new GrXmlReader(textAsset, assetPath);
		
		var doc = xmlReader.getDoc();
		parseObjects(doc["xml"]);
	}
	
	public void clear()
    {
    	if(mAudioDataDict!=null)
    	{
    		mAudioDataDict.Clear();
    	}
    	if(mAudioList!=null)
    	{
    		// Objects dropped here get no further update calls from this manager.
    		mAudioList.Clear();
    	}
    }
	
	public void createAudioSources(GameObject main)
	{
		for(int loop = 0; loop < (int)eAudioTrack.Count; loop ++)
		{			
			GrAudioTrack audioTrack = new GrAudioTrack();
			audioTrack.init(main);
			mAudioTracks[loop] = audioTrack;
		}
	}
	
	public GrAudioObject	play2d(eAudioSourceType type, string name)
	{
		GrAudioObject result = null;
		
		// Only Environment, Music and Stinger have tracks, so Effect and Ui fall through and
		// return null. Stinger uses a zero fade: it starts at full level and cuts off the previous
		// stinger at once. The others use the track's one-second crossfade.
		switch(type)
		{
			case eAudioSourceType.Environment:
			{
				result = mAudioTracks[(int)eAudioTrack.Environment].play(name);
				break;
			}
			case eAudioSourceType.Music:
			{
				result = mAudioTracks[(int)eAudioTrack.Music].play(name);
				break;
			}
			case eAudioSourceType.Stinger:
			{
				result = mAudioTracks[(int)eAudioTrack.Stinger].play(name, 0.0f);
				break;
			}
		}
		
		return result;
	}
	
	public void				stop2d(eAudioSourceType type)
	{
		switch(type)
		{
			case eAudioSourceType.Environment:
			{
				mAudioTracks[(int)eAudioTrack.Environment].stop();
				break;
			}
			case eAudioSourceType.Music:
			{
				mAudioTracks[(int)eAudioTrack.Music].stop();
				break;
			}
			case eAudioSourceType.Stinger:
			{
				mAudioTracks[(int)eAudioTrack.Stinger].stop();
				break;
			}	
		}
	}

	public void		update(float deltaTime)
	{
		// Tracks only refresh volumes and clear finished slots. Their objects' fades and
		// end-of-clip checks run in the loop below, because every track object also sits in
		// mAudioList.
		for(int loop = 0; loop < (int)eAudioTrack.Count; loop ++)
		{
			GrAudioTrack audioTrack = mAudioTracks[loop];
			if(audioTrack!=null)
			{
				audioTrack.update(deltaTime);
			}
		}

        // Walks backwards so that RemoveAt never shifts an unvisited element into the index just
        // handled.
        for (int loop = mAudioList.Count-1; loop >= 0; loop--)
        {
            GrAudioObject audioObject = mAudioList[loop];
			audioObject.update(deltaTime);
			
			if (audioObject.isFinished())
            {
                mAudioList.RemoveAt(loop);
            }
        }
	}

   	public float getAudioTypeVolume(eAudioSourceType type)
   	{
       	return mAudioVolumes[(int)type];
   	}
	
	public float	MusicVolume
	{
		get{return mMusicVolume;}
		set{mMusicVolume = value;}
	}
	
	public float	SFXVolume
	{
		get{return mSFXVolume;}
		set{mSFXVolume = value;}
	}
	
	public void		stopAll()
	{
		foreach(GrAudioTrack audioTrack in mAudioTracks)
		{
			audioTrack.stop();
		}
	}

    void parseObjects(XmlNode node)
    {
        clear();

        for (XmlNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Name == "audio")
            {
                GrAudioData audioData = new GrAudioData(child);
                // A repeated name overwrites the earlier entry.
                mAudioDataDict[audioData.name] = audioData;
            }
        }
    }


	Dictionary<string, GrAudioData>	mAudioDataDict;
    List<GrAudioObject>				mAudioList;
  
    GrAudioTrack[]		mAudioTracks;
    float[]				mAudioVolumes;
    float				mMusicVolume;
    float				mSFXVolume;
}
