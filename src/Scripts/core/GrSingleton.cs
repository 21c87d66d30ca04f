/// <summary>
/// Keeps one instance of T per closed generic type in a static field: create must run once before
/// any access and destroy clears it, each asserting the expected prior state. getInstance and the
/// instance property return the stored reference, asserting when it is absent.
/// </summary>
public class GrSingleton<T> where T : new() {
    private static T sInstance;

    public static void create() {
        GrDebug.assert(sInstance == null);
        GrDebug.log(string.Format("Created singleton {0}.", typeof(T).ToString()));
        sInstance = new T();
        GrUtils.calcuateAndPrintOutMemory(typeof(T).ToString() + " created ");
    }


    public static void destroy() {
        GrDebug.assert(sInstance != null);
        GrDebug.log(string.Format("Destroyed singleton {0}.", typeof(T).ToString()));
        sInstance = default(T);
    }

    public static bool exists() {
        return sInstance != null;
    }

    public static T getInstance() {
        if (sInstance == null) {
            GrDebug.assert(false, typeof(T).ToString());
        }

        return sInstance;
    }

    public static T instance {
        get {
            if (sInstance == null) {
                GrDebug.assert(false, typeof(T).ToString());
            }

            return sInstance;
        }
    }

}
