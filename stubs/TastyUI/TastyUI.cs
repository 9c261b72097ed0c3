// Stand-in for Thinksquirrel's Tasty UI library: the game only imports its namespace, so it holds one internal marker.
namespace Thinksquirrel.TastyUI
{
    internal static class NamespaceMarker
    {
    }
}
