/*
 * Static helpers for assertions and error reporting: a failed assert logs an error and pauses the
 * editor, and error sends its text to the console, when one exists, as well as to Unity's log.
 */
using UnityEngine;

public static class GrDebug
{
    public static void assert(bool condition, string message)
    {
        if( condition == true )
            return;
        Debug.LogError("Assert:" + message);
		Debug.Break();
    }
    public static void assert(bool condition)
    {
        if( condition == true )
            return;
        Debug.LogError("Assert");
        Debug.Break();
    }

    public static void log(string message)
    {
    }

    public static void warning(string message)
    {
    }
    
    public static void error(string message)
    {
        if( GrSingleton<GrConsole>.exists() == true ) {
            GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Error, message);
            Debug.LogError(message);
        } else {
            Debug.LogError(message);
        }
    }

}
