// Stand-in for Unity's UnityEngine.Canvas: a UI root component that holds the values set on it; nothing is drawn.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
