// Stand-in for Unity's UnityEngine.Assertions namespace: the game only imports it; it holds one internal marker.
namespace UnityEngine.Assertions
{
    internal static class NamespaceMarker
    {
    }
}
