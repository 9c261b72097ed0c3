// Stand-in for the Steamworks.NET SteamManager component: Steam never runs here, so Initialized is always false.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
