// Stand-in for Unity's UnityEngine.Application: data paths (GAME_DATA_PATH or a folder under the home), Quit sets QuitRequested, fixed platform facts.
using System;
using System.IO;

namespace UnityEngine
{
    public class Application
    {
        /// Stand-in extra: set by Quit(); EngineLoop.Run stops when it is true.
        public static bool QuitRequested { get; set; }

        public static void Quit() { QuitRequested = true; }

        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return false; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
    }
}
