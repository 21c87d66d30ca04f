/// <summary>
/// Base for bundle jobs that move one way from Idle to Running to Finished: start leaves Idle,
/// update may be called only while Running, and a subclass ends the job with setFinished. Each job
/// takes its number from a shared static counter, and every step is logged to the console under
/// that number.
/// </summary>
public class BundleJob
{
    private static int sJobId = 0;

    public enum eState
    {
        Idle,
        Running,
        Finished
    }

    private eState mState;
    private int mJobId;

    public BundleJob()
    {
        mJobId = sJobId++;
        mState = eState.Idle;
        addMessage("Created.");
    }

    public virtual void start(BundleManager manager)
    {
        GrDebug.assert(mState == eState.Idle);
        mState = eState.Running;
        addMessage("Starting...");
    }

    public virtual void update()
    {
        GrDebug.assert(mState == eState.Running);
    }

    public eState state
    {
        get { return mState; }
    }

    protected void setFinished()
    {
        GrDebug.assert(mState == eState.Running);
        mState = eState.Finished;
        addMessage("Finished.");
    }

    protected void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Bundle, string.Format("BundleJob {0}: {1}", mJobId, text));
    }
}
