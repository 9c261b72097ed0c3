using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trigger volume inside a cargo hull that keeps the movable things (anything with a Rigidbody,
/// the player too) that are in it, so the hull can carry them along on take-off (GetItems) and tell
/// whether the player is aboard (HasItem).
/// </summary>
[Serializable]
public class CargoBoundsCollider : MonoBehaviour
{
	private List<Transform> items = new List<Transform>();

	public virtual Transform[] GetItems()
	{
		items.RemoveAll(t => !t);
		return items.ToArray();
	}

	public virtual bool HasItem(Transform t)
	{
		return t && items.Contains(t);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		Transform item = GetItem(other);
		if (item && !items.Contains(item))
			items.Add(item);
	}

	public virtual void OnTriggerExit(Collider other)
	{
		Transform item = GetItem(other);
		if (item)
			items.Remove(item);
	}

	// The thing is the nearest transform up from the collider that has a Rigidbody.
	private static Transform GetItem(Collider other)
	{
		for (Transform t = other.transform; t; t = t.parent)
			if (t.GetComponent(typeof(Rigidbody)))
				return t;
		return null;
	}
}
