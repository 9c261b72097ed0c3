// Stand-in for Thinksquirrel's Tasty UI library: the game only imports its namespace, so it holds a single empty marker.
namespace Thinksquirrel.TastyUI
{
    public static class TastyUIMarker
    {
    }
}
