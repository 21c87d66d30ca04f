// Stand-in for the Unity engine (UnityEngine): AndroidJavaClass/AndroidJavaObject; no Java here, the few calls the game makes are answered by class and method name.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string mClass;
        readonly Dictionary<string, object> mFields = new Dictionary<string, object>();

        /// <summary>
        /// The arguments are dropped and no Java object exists; Unity would construct an instance
        /// of the named Java class through JNI.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args) { mClass = className; }

        public T Call<T>(string methodName, params object[] args) { return As<T>(Answer(methodName, args)); }
        public void Call(string methodName, params object[] args) { Answer(methodName, args); }
        public T Get<T>(string fieldName)
        {
            if (mFields.TryGetValue(fieldName, out object v)) return As<T>(v);
            Debug.Log("AndroidJavaObject: no field " + mClass + "." + fieldName);
            return default(T);
        }
        public T GetStatic<T>(string fieldName)
        {
            if (mClass == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return As<T>(new AndroidJavaObject("android.app.Activity"));
            return Get<T>(fieldName);
        }
        /// <summary>
        /// Empty here, whereas Unity releases the object's JNI reference.
        /// </summary>
        public void Dispose() { }

        static T As<T>(object v)
        {
            if (v == null) return default(T);
            return v is T t ? t : (T)Convert.ChangeType(v, typeof(T));
        }

        static AndroidJavaObject Folder(string name)
        {
            AndroidJavaObject f = new AndroidJavaObject("java.io.File");
            f.mFields["path"] = Directory.CreateDirectory(Path.Combine(StandIn.DataPath, name)).FullName;
            return f;
        }
        /// <summary>
        /// Only the class and method pairs listed below get an answer; any other call is logged and
        /// gives null instead of running Java code.
        /// </summary>
        object Answer(string method, object[] args)
        {
            switch (mClass + "." + method)
            {
                case "android.app.Activity.getFilesDir": return Folder("files");
                case "android.app.Activity.getDir": return Folder("app_" + args[0]);
                case "android.app.Activity.getWindowManager": return new AndroidJavaObject("android.view.WindowManager");
                case "android.app.Activity.getResources": return new AndroidJavaObject("android.content.res.Resources");
                case "android.view.WindowManager.getDefaultDisplay": return new AndroidJavaObject("android.view.Display");
                case "java.io.File.getPath":
                case "java.io.File.getAbsolutePath": return mFields["path"];
                case "android.content.res.Resources.getDisplayMetrics":
                    AndroidJavaObject m = new AndroidJavaObject("android.util.DisplayMetrics");
                    Metrics(m);
                    return m;
                case "android.view.Display.getMetrics":
                    if (args.Length > 0 && args[0] is AndroidJavaObject metrics) { Metrics(metrics); return true; }
                    break;
            }
            Debug.Log("AndroidJavaObject: no answer for " + mClass + "." + method);
            return null;
        }
        static void Metrics(AndroidJavaObject m)
        {
            m.mFields["density"] = 1f;
            m.mFields["densityDpi"] = 160;
            m.mFields["scaledDensity"] = 1f;
            m.mFields["widthPixels"] = Screen.width;
            m.mFields["heightPixels"] = Screen.height;
            m.mFields["xdpi"] = 160f;
            m.mFields["ydpi"] = 160f;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
