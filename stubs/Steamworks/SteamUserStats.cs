// Stand-in for Steamworks.NET's Steamworks.SteamUserStats: without Steam the calls change nothing and report failure.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }
}
