/*
 * Holds the transforms that the tooltip says are moved to the Examine layer when the player
 * interacts with this object.
 */
using System;
using UnityEngine;

[Serializable]
public class ExamineScreenHandler : MonoBehaviour
{
	
	[Tooltip("If any objects are assigned here, they will be changed to the Examine layer when the player interacts with this object")]
	public Transform[] ExamineScreenObjects;
}
