// Stand-in for the screen capture plugin (ScreenCaptureBinding): no photo album here; the picture stays where the game saved it.
using UnityEngine;

public static class ScreenCaptureBinding
{
    public static void moveScreenShotToAlbum(string filePath)
    {
        Debug.Log("ScreenCaptureBinding.moveScreenShotToAlbum: no photo album here, kept at " + filePath);
    }
}
