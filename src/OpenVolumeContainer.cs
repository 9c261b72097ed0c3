/*
 * Tracks inventory items resting inside this object's trigger and moves them, with all their
 * children, to layer 22 while the container is picked up. It restores their remembered layers on
 * release or when they leave the volume. PickedUp and Released are the paired calls;
 * SetLayerRecursively fills objectLayers and RestoreLayerRecursively reads it.
 */
using UnityEngine;
using System.Collections.Generic;
[System.Serializable]
public class OpenVolumeContainer : MonoBehaviour {

	private Transform _transform;
	private Collider triggerCollider;
	private List<Transform> objects = new List<Transform>();
	/// <summary>
	/// Keeps each object's layer from the first time it was overwritten; entries are never removed,
	/// so later restores always return to that first layer.
	/// </summary>
	private Dictionary<GameObject, int> objectLayers = new Dictionary<GameObject, int>();
	
	public virtual void Awake() {
		_transform = transform;
		triggerCollider = (_transform.GetComponent(typeof(Collider)) as Collider);
	}
	
	public virtual void PickedUp() {
		foreach (Transform obj in objects) {
			SetLayerRecursively(obj, 22);
		}
	}
	
	public virtual void Released() {
		foreach (Transform obj in objects) {
			RestoreLayerRecursively(obj);
		}
	}
	
	public virtual void OnTriggerEnter(Collider col) {
		if ((col.transform.GetComponent(typeof(InventoryItem)) as InventoryItem))
{
			objects.Add(col.transform);
		}
	}
	
	public virtual void OnTriggerExit(Collider col) {
		if (objects.Contains(col.transform))
{
			objects.Remove(col.transform);
			// Exit only restores when the item's pivot lies outside the collider bounds, so an
			// item still inside keeps its current layer.
			if (!triggerCollider.bounds.Contains(col.transform.position))
{
				RestoreLayerRecursively(col.transform);
			}
		}
	}
	
	public virtual List<Transform> GetObjects() {
		return objects;
	}
	
	public virtual void SetLayerRecursively(Transform t, int l) {
		if (t)
{
			var childObj = t.gameObject;
			if (!objectLayers.ContainsKey(childObj))
			{
				objectLayers.Add(childObj, childObj.layer);
			}
			childObj.layer = l;
			foreach (Transform item in t) {
				SetLayerRecursively(item, l);
			}
		}
	}
	
	public virtual void RestoreLayerRecursively(Transform t) {
		if (t)
{
			var obj = t.gameObject;
			if (objectLayers.ContainsKey(obj))
			{
				t.gameObject.layer = objectLayers[obj];
			}
			foreach (Transform item in t) {
				RestoreLayerRecursively(item);
			}
		}
	}
	
	public virtual void Main() {
	}
}
