/*
 * toggleStatus switches measuring on or off and takes a fresh garbage-collection baseline;
 * getProfilerAverage then returns zero for every profile while measuring is off, and otherwise the
 * smoothed frame time for CPUScript, the GC pause per frame since the previous GC query, and zero
 * for the rest.
 */
using UnityEngine;

// The profiler overlay's figures (times in microseconds), switched on and off from the console. Only what
// the engine stand-in can time is measured: the frame (as script time) and the garbage collector's pauses.
public static class GrIPhoneProfiler
{
    public enum Profile
    {
        CPUScript,
        CPUOgles,
        CPUWait,
        GPUUsage,
        Rendering,
        GC,
        Physx,
    }

    public static Color CPUScriptColor = Color.yellow;
    public static Color CPUOglesColor = Color.blue;
    public static Color CpuWaitColor = Color.red;
    public static Color CpuPresentColor = Color.gray;
    public static Color GPUUsageColor = Color.magenta;

    public static bool Legends = false;

    // No renderer counts geometry here.
    public static float TotalTriCounts = 0.0f;
    public static float TotalVertexCount = 0.0f;
    public static float TotalDrawCalls = 0.0f;

    static bool sEnabled = false;
    static double sGcPauseMs;
    static int sGcFrame;
    static float sGcAverage;

    public static void toggleStatus()
    {
        sEnabled = !sEnabled;
        sGcPauseMs = System.GC.GetTotalPauseDuration().TotalMilliseconds;
        sGcFrame = Time.frameCount;
        sGcAverage = 0.0f;
    }

    public static void toggleLegends()
    {
        Legends = !Legends;
    }

    public static float getProfilerAverage(Profile profile)
    {
        if (!sEnabled)
        {
            return 0.0f;
        }
        switch (profile)
        {
            case Profile.CPUScript:
                // Seconds are converted to microseconds: a smoothed 1/30 s frame reads about
                // 33333.
                return Time.smoothDeltaTime * 1000000.0f;
            case Profile.GC:
                int frames = Time.frameCount - sGcFrame;
                // When asked twice in one frame, the last figure is returned unchanged instead of
                // dividing by zero.
                if (frames > 0)
                {
                    double pauseMs = System.GC.GetTotalPauseDuration().TotalMilliseconds;
                    // Milliseconds of pause, times 1000 and divided by the frames elapsed, give
                    // microseconds per frame; for example, 6 ms of new pause over 30 frames gives
                    // 200. Each call resets the baseline, so the figure covers only the frames
                    // since the previous call.
                    sGcAverage = (float)((pauseMs - sGcPauseMs) * 1000.0 / frames);
                    sGcPauseMs = pauseMs;
                    sGcFrame = Time.frameCount;
                }
                return sGcAverage;
        }
        return 0.0f;
    }

    public static float ConvertToMiliSecond(float time)
    {
        return time / 1000.0f;
    }
}
