using System;
using UnityEngine;

/// <summary>
/// The objectives component on the player (and its menu camera). The objectives and their tasks
/// themselves are kept by GameTask; PlayerCamera and Conversations only look this component up, and
/// call nothing on it.
/// </summary>
[Serializable]
public class ObjectiveManager : MonoBehaviour
{
}
