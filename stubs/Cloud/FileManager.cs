// Stand-in for the iCloud file plugin (FileManager, FileData): no cloud storage here; every file answers "not there".
using System;
using UnityEngine;

public class FileData
{
    public bool Exists;
    public string Path;
    public byte[] Data;
}

public static class FileManager
{
    public static bool CheckCloudStorageAvailability() { return false; }
    public static string GetCloudContainerDirectoryPath() { return string.Empty; }
    public static string ConvertLocalPathToCloudPath(string localPath) { return string.Empty; }

    public static void FindFilePathInCloud(string path, Action<FileData> callback) { callback(NotThere(path)); }
    public static void LoadFile(string path, Action<FileData> callback) { callback(NotThere(path)); }
    public static void SaveFile(string path, byte[] data, Action<FileData> callback) { callback(NotThere(path)); }

    static FileData NotThere(string path)
    {
        Debug.Log("FileManager: no cloud storage here (" + path + ")");
        return new FileData { Exists = false, Path = null, Data = null };
    }
}
