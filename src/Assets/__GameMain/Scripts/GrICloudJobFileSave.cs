/*
 * Saves a byte buffer to a cloud path as a job driven by a coroutine. The coroutine waits frame by
 * frame for FileManager.SaveFile's callback. It reports success as whether the saved file exists,
 * then marks the job finished.
 */
using System.Collections;
using UnityEngine;

public class GrICloudJobFileSave : GrICloudJob
{
    public delegate void Callback(string path, bool success);

    private Callback	mCallback	= null;

    private string		mPath		= null;
    private byte[]		mData		= null;

    /// <summary>
    /// dstPath is used as given, so it must already be a cloud path. The manager's save converts it
    /// before building this job.
    /// </summary>
    public GrICloudJobFileSave(string dstPath, byte[] data, Callback callback)
    {
        mPath       = dstPath;
        mData       = data;
        mCallback	= callback;
    }

    public override void start()
    {
        base.start();

        // Reading Length here means data must be non-null when the job starts.
        addMessage(string.Format("Saving file '{0}' [size: {1}].", mPath, mData.Length));
        Main.instance.StartCoroutine(saveCoroutine());
    }

    public override void update()
    {
        base.update();
    }

    private IEnumerator saveCoroutine()
    {
        bool finished = false;
        bool success = false;

        // Saveの実行.
        FileManager.SaveFile(
            mPath, 
            mData,
            (FileData result) =>
            {
                // Success is taken to mean the file exists after the save.
                success = result.Exists;
                finished = true;
            }
        );

        // 終了を待つ.
        while (!finished)
        {
            yield return null;
        }

        // 終了コールバック.
        if(mCallback != null)
        {
            mCallback(mPath, success);
        }

        setFinished();
    }
}
