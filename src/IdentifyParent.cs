using System;
using UnityEngine;

/// <summary>
/// Marks a part (a collider child) as belonging to Parent, so what is found on the part is looked
/// up on the whole object instead: the examine object, its InventoryItem, Cullee, power and
/// colliders. With no Parent set, the part's own parent is used.
/// </summary>
[Serializable]
public class IdentifyParent : MonoBehaviour
{
	public Transform Parent;

	public virtual void Awake()
	{
		if (!Parent)
			Parent = transform.parent;
	}
}
