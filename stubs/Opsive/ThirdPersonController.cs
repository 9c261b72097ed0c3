// Stand-in for Opsive's Third Person Controller: the game only imports the namespace Opsive.ThirdPersonController, so it holds one internal marker.
namespace Opsive.ThirdPersonController
{
    internal static class NamespaceMarker
    {
    }
}
