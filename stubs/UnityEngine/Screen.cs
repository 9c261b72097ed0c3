// Stand-in for Unity's UnityEngine.Screen, Resolution and Cursor: a 1920x1080 display whose settings hold what is set.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class Screen
    {
        static int s_Width = 1920;
        static int s_Height = 1080;
        static bool s_FullScreen = true;

        static Resolution Res(int w, int h) { Resolution r = new Resolution(); r.width = w; r.height = h; r.refreshRate = 60; return r; }

        /// <summary>
        /// A fixed list of seven 60 Hz modes, the same on every run, where Unity reports the modes
        /// the connected monitor supports.
        /// </summary>
        static readonly Resolution[] s_Resolutions =
        {
            Res(800, 600), Res(1024, 768), Res(1280, 720), Res(1280, 1024), Res(1366, 768), Res(1600, 900), Res(1920, 1080)
        };

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static Resolution[] resolutions { get { return (Resolution[])s_Resolutions.Clone(); } }
        public static Resolution currentResolution { get { return Res(s_Width, s_Height); } }
        public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // A size of zero (no resolution saved yet) is not a display mode: the display keeps its own.
            if (width > 0 && height > 0)
            {
                // The new size shows in width and height at once, while Unity applies a resolution
                // switch only when the current frame has finished.
                s_Width = width;
                s_Height = height;
            }
            s_FullScreen = fullscreen;
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    public class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        /// <summary>
        /// This body is empty, so the cursor image never changes, unlike Unity, which swaps in the
        /// given texture at the hotspot.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }
}
