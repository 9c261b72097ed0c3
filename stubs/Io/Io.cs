// Stand-in for the Io library namespace: the game imports it; it holds one internal marker.
namespace Io
{
    internal static class NamespaceMarker
    {
    }
}
