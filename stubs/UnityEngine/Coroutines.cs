// Stand-in for the Unity engine (UnityEngine): coroutine yield instructions, AsyncOperation and WWW.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal MonoBehaviour mOwner;
        internal object mWait;
        internal float mWaitUntil;
        internal int mFrame;
        internal bool mDone;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool mDone;
        public bool isDone { get { return mDone; } }
        public float progress { get { return mDone ? 1f : 0f; } }
    }

    // No network here: every request is over at once with an error.
    public class WWW
    {
        public WWW(string url) { Debug.Log("WWW: no network for " + url); }
        public bool isDone { get { return true; } }
        public string error { get { return "no network"; } }
        public string text { get { return ""; } }
    }
}
