/*
 * Writes a text file into the Android app's files directory, creating or overwriting it.
 * internalInit opens a StreamWriter at once with AutoFlush off, so written lines stay buffered
 * until flush or close. close, which the finalizer also runs, closes the stream once and, when
 * echo is on, reports the save to the console. write and flush need the open stream, so they must
 * come before close.
 */
using UnityEngine;
using System.IO;

class GrOutputFile
{
	static string dataPath = null;
	private static string SaveFilePath
    {
        get
        {
            // Same JNI lookup as in GrInputFile; the older etc path is exposed here, but
            // internalInit always writes to the files directory.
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

    private System.IO.StreamWriter mFile;
    private string mFullPath;
    private bool mConsoleEcho;
    
    public GrOutputFile(string filePath, bool consoleEcho)
    {
        internalInit(filePath, consoleEcho);
    }
    
    public GrOutputFile(string filePath)
    {
        internalInit(filePath, true);
    }

    ~GrOutputFile()
    {
        close();
    }
    
    /// <summary>
    /// WriteLine adds a line terminator after the text.
    /// </summary>
    public void write(string text)
    {
        mFile.WriteLine(text);
    }
    
    public void flush()
    {
        mFile.Flush();
    }
    
    public void close()
    {
        if (mFile == null)
            return;
        
        if( mConsoleEcho == true ) {
            if( GrSingleton<GrConsole>.exists() == true ) {
                GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, "Saved file: " + mFullPath);
            }
        }
        
        mFile.Close();
        mFile = null;
    }
    
    private void internalInit(string filePath, bool consoleEcho)
    {
        mConsoleEcho = consoleEcho;
        mFullPath = getAppRoot() + filePath;
        
        if( mConsoleEcho == true ) {
            if( GrSingleton<GrConsole>.exists() == true ) {
                GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Io, "Saving file: " + mFullPath);
            }
        }
        
        // Because the file opens here, a file that cannot be created makes the constructor throw.
        mFile = new System.IO.StreamWriter(mFullPath);
        mFile.AutoFlush = false;
    }
}
