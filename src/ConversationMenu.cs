/*
 * Empty Unity component with no behaviour of its own.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class ConversationMenu : MonoBehaviour
{
    public ConversationMenu()
    {
    }

    public virtual void Main()
    {
    }
}
