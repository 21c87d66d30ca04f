/*
 * Loads one file from cloud storage as a job driven by a coroutine. The coroutine first asks
 * FileManager for the file's cloud path, then loads it, waiting a frame at a time on each
 * asynchronous callback. It logs each step, hands the path and bytes to the caller's callback, and
 * marks the job finished so the manager can run the next one.
 */
using System.Collections;
using System.IO;
using MiniXML;
using UnityEngine;

public class GrICloudJobFileLoad : GrICloudJob
{
    public delegate void Callback(string path, byte[] data);

    private Callback    mCallback   = null;
    private string      mPath       = null;

    public GrICloudJobFileLoad(string path, Callback callback)
    {
        mPath       = path;
        mCallback   = callback;
    }

    public override void start()
    {
        base.start();

        addMessage(string.Format("Loading file '{0}'.", mPath));
        // The coroutine runs on Main's MonoBehaviour, so the job state only becomes finished when
        // that coroutine reaches setFinished.
        Main.instance.StartCoroutine(loadCoroutine());
    }

    public override void update()
    {
        base.update();
    }

    private IEnumerator loadCoroutine()
    {
        // These locals are set inside the lambdas below and polled by the wait loops.
        bool    finished            = false;
        string  cloudFilePath       = null;
        bool    fileExists          = true;
        byte[]  data                = null;

        // Cloudに同名ファイルが存在するかを確認.
        FileManager.FindFilePathInCloud(mPath, (FileData fileData) =>
        {
            if(fileData.Exists)
            {
                cloudFilePath = fileData.Path;
            }
            fileExists = fileData.Exists;
        });
        // Waits until the lookup either reports a cloud path or reports that the file does not
        // exist.
        while (string.IsNullOrEmpty(cloudFilePath) && fileExists){
            yield return null;
        }
        if(fileExists)
        {
            addMessage(string.Format("File exits at path {0}.", cloudFilePath));
            // ロード実行.
            FileData fileData = null;
            FileManager.LoadFile(
                cloudFilePath,
                (FileData result) =>
                {
                    fileData = result;
                    finished = true;
                }
            );
            while (!finished)
            {
                yield return null;
            }
            // The byte count logged below is 0 when the loaded data is null.
            data = fileData.Data;
            int size = 0;
            if(data != null) size = data.Length;
            addMessage(string.Format("Loaded {0} [size {1}].", mPath, size));
        }
        else
        {
            addMessage(string.Format("Can't find file {0} in cloud.", mPath, cloudFilePath));
        }

        // A missing file still calls back, with null data, so callers must handle null.
        if(mCallback != null)
        {
            mCallback(mPath, data);
        }

        // Called on both branches, so this job never ends in the Failed state.
        setFinished();
    }

}
