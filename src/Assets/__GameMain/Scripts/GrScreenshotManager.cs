/*
 * Captures the screen on request through the camera manager singleton, and logs each capture to
 * the shared console. init and update do nothing.
 */
using UnityEngine;

public class GrScreenshotManager
{
    private bool   mIsActive        = false;

    public GrScreenshotManager()
    {
        mIsActive = GrPlatform.isIos();
    }

    ~GrScreenshotManager()
    {
    }

    public void init()
    {
    }

    public void update(float deltaTime)
    {
    }

    /// <summary>
    /// Capturing does not depend on the platform flag set in the constructor.
    /// </summary>
    public void capture()
    {
        GrSingleton<GrCameraManager>.instance.captureScreen();
        addMessage("Captured.");
    }

    private void addMessage(string text)
    {
        GrConsole console = GrSingleton<GrConsole>.getInstance();
        console.addMessage(GrConsole.eType.Network, "Screenshot: " + text);
    }

}
