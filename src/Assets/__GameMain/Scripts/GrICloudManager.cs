/*
 * Queues cloud load and save jobs and runs them one at a time in the order they were added. The
 * owner calls update regularly. Each call either promotes the head of the queue, starts an idle
 * job, advances a running one, or drops a job that has finished or failed. Log messages go to the
 * shared console, prefixed with the manager's name.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class GrICloudManager : GrSingleton<GrICloudManager>
{
    private List<string>        mFilePathList   = null;
    private bool                mIsActive       = false;
    private GrICloudJob         mCurrentJob     = null;
    private List<GrICloudJob>   mJobQueue       = null;

    public GrICloudManager()
    {
        mIsActive       = GrPlatform.isIos();

        mFilePathList   = new List<string>();
        mJobQueue       = new List<GrICloudJob>();
    }

    ~GrICloudManager()
    {
    }

    public void init()
    {
        addMessage("Initialized.");
    }

    public void update(float deltaTime)
    {
        processJobs();
    }

    /// <summary>
    /// Paths added here are only read by print, which logs their cloud equivalents.
    /// </summary>
    public void addFilePath(string filePath)
    {
        mFilePathList.Add(filePath);
    }

    public void print()
    {
        addMessage(string.Format("Storage available: {0}.", isAvailable()));
        addMessage(string.Format("Cloud Container Directory Path: {0}.", FileManager.GetCloudContainerDirectoryPath()));

        foreach (string filePath in mFilePathList)
        {
            string cloudPath = FileManager.ConvertLocalPathToCloudPath(filePath);
            addMessage(string.Format("Local File: '{0}' iCloud: '{1}'.", filePath, cloudPath));
        }
    }

    /// <summary>
    /// Returns true only when no job is running and none is waiting.
    /// </summary>
    public bool isIdle()
    {
        // カレントジョブが存在しているのであればfalseを返します.
        if(mCurrentJob != null)
        {
            return false;
        }
        if(mJobQueue.Count > 0)
        {
            return false;
        }
        return true;
    }

    public bool isAvailable()
    {
        return FileManager.CheckCloudStorageAvailability();
    }

    /// <summary>
    /// The name is passed through unchanged, and the load job resolves its cloud path itself.
    /// </summary>
    public void load(string fileName, GrICloudJobFileLoad.Callback callback)
    {
        GrICloudJob job = new GrICloudJobFileLoad(fileName, callback);
        addJob(job);
    }

    public void save(string fileName, byte[] buffer, GrICloudJobFileSave.Callback callback)
    {
        // For example, the name "save.dat" is joined under the app root and then mapped to its
        // cloud location.
        string localPath = Path.Combine(GrOutputFile.getAppRoot(), fileName);
        string cloudPath = FileManager.ConvertLocalPathToCloudPath(localPath);
        GrICloudJob job = new GrICloudJobFileSave(cloudPath, buffer, callback);
        addJob(job);
    }

    private void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Network, "iCloudMan: " + text);
    }

    private void addJob(GrICloudJob job)
    {
        mJobQueue.Add(job);
    }

    /// <summary>
    /// A new job is promoted and started in the same call. After a job finishes, the next one is
    /// promoted only on the following call, so there is a one-call gap between jobs.
    /// </summary>
    private void processJobs()
    {
        // カレントジョブが無い場合はジョブキューの先頭を実行します.
        if(mCurrentJob == null)
        {
            if(mJobQueue.Count > 0)
            {
                // キューの先頭.
                mCurrentJob = mJobQueue[0];

                // リストから削除.
                mJobQueue.RemoveAt(0);
            }
        }

        // ジョブの処理を行います.
        if(mCurrentJob != null)
        {
            GrICloudJob.eState state        = mCurrentJob.state;
            switch(state)
            {
                case GrICloudJob.eState.Idle:
                    {
                        mCurrentJob.start();
                    }
                    break;

                case GrICloudJob.eState.Running:
                    {
                        mCurrentJob.update();
                    }
                    break;

                case GrICloudJob.eState.Finished:
                    {
                        // Clearing the current job lets the next call promote the head of the
                        // queue.
                        mCurrentJob = null;
                        if(mJobQueue.Count == 0)
                        {
                            addMessage("Finished all jobs.");
                        }
                    }
                    break;

                case GrICloudJob.eState.Failed:
                    {
                        // Failed jobs are dropped without a log message, and the queue continues.
                        mCurrentJob = null;
                    }
                    break;
            }
        }

    }
}
