// Stand-in for Unity's UnityEngine.ScreenCapture: nothing is rendered, so a screenshot request is only logged.
namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename, int superSize) { Debug.Log("CaptureScreenshot: " + filename); }
    }
}
