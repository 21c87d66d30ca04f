// Stand-in for the native utility plugin (NUF): memory figures from this process, dates, quitting; the store page is only logged.
using System;
using System.Diagnostics;
using System.Globalization;
using Debug = UnityEngine.Debug;

public static class NUF
{
    // Memory in use: this process's working set.
    public static uint CurrentUsedMemory() { return Clamp(Process.GetCurrentProcess().WorkingSet64); }

    // Allocated memory: the managed heap.
    public static uint getTotalMallocSize() { return Clamp(GC.GetTotalMemory(false)); }

    public static string GetFormattedDateMedium(DateTime date) { return date.ToString("MMM d, yyyy", CultureInfo.CurrentCulture); }

    public static void exitGame() { UnityEngine.Application.Quit(); }

    public static void launchStoreForUpdate(string url)
    {
        Debug.Log("NUF.launchStoreForUpdate: no app store here");
        UnityEngine.Application.OpenURL(url);
    }

    static uint Clamp(long bytes) { return bytes > uint.MaxValue ? uint.MaxValue : (uint)bytes; }
}
