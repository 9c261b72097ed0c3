// Stand-in for the neo rendering library (neo, neo.Rendering, neo.Rendering.Culling, neo.Rendering.HUD): the game imports these namespaces; each holds one internal marker.
namespace neo
{
    internal static class NamespaceMarker
    {
    }
}

namespace neo.Rendering
{
    internal static class NamespaceMarker
    {
    }
}

namespace neo.Rendering.Culling
{
    internal static class NamespaceMarker
    {
    }
}

namespace neo.Rendering.HUD
{
    internal static class NamespaceMarker
    {
    }
}
