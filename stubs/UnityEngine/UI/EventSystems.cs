// Stand-in for Unity's UnityEngine.EventSystems: the base of the UI components (the game only imports the namespace).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
