/*
 * Reads a whole text file from the Android app's private storage in one step. The constructor
 * looks under the files directory first and, if the file is not there, under the older etc
 * directory, then reads all the text into memory. On any exception the text stays null, which lets
 * callers tell that a file is missing or unreadable. When a console exists, loading is echoed to
 * it as Io messages.
 */
using UnityEngine;
using System;
using System.IO;

class GrInputFile
{
	static string dataPath = null;
	private static string SaveFilePath
    {
        get
        {
            // Asks the current activity for its files directory through JNI; every access repeats
            // these calls and overwrites the shared dataPath.
            using(AndroidJavaClass obj = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using(AndroidJavaObject objActivity = obj.GetStatic<AndroidJavaObject>("currentActivity"))
            using(AndroidJavaObject objFilesDir = objActivity.Call<AndroidJavaObject>("getFilesDir"))
                dataPath = objFilesDir.Call<string>("getPath");
            return dataPath;
        }
    }
    
    private static string SaveFilePathOld
    {
        get
        {
            using(AndroidJavaClass obj = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using(AndroidJavaObject objActivity = obj.GetStatic<AndroidJavaObject>("currentActivity"))
            using(AndroidJavaObject objFilesDir = objActivity.Call<AndroidJavaObject>("getDir", "etc", 0))
                dataPath = objFilesDir.Call<string>("getPath");
            return dataPath;
        }
    }

    public static string getAppRoot()
    {
        return SaveFilePath + "/";
    }
    
    public static string getAppRootOld()
    {
        return SaveFilePathOld + "/";
    }

    private System.IO.StreamReader mFile;
    private string mFullPath;
    private string mText;
    
    public GrInputFile(string filePath)
    {
        mFullPath = getAppRoot() + filePath;
        
        if( !File.Exists(mFullPath) ) {
            // The fallback path is used even if it does not exist either; opening it below then
            // throws, and the exception is caught.
            mFullPath = getAppRootOld() + filePath;
        }
        
        if( GrSingleton<GrConsole>.exists() == true ) {
            GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, "Loading file: " + mFullPath);
        }
        try {
            mFile = new System.IO.StreamReader(mFullPath);
            mText = mFile.ReadToEnd();
            
            if( GrSingleton<GrConsole>.exists() == true ) {
                GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, "Loaded file: " + mFullPath);
            }
        } catch (System.Exception e) {
            GrDebug.log(string.Format("Caught exception {0}.", e.ToString()));
        }
    }
    
    ~GrInputFile()
    {
        close();
    }
    
    public string getText()
    {
        return mText;
    }
    
    public void close()
    {
        if (mFile == null)
            return;
        
        mFile.Close();
        mFile = null;
    }
}
