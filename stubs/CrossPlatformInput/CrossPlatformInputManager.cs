// Stand-in for Unity Standard Assets' CrossPlatformInput: the game only imports the namespace, so its manager has no members.
namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
    }
}
