/*
 * Fills the box of this object's collider with a given number of critter instances at random
 * points when the object wakes.
 */
using System;
using UnityEngine;

[Serializable]
public class CritterGenerator : MonoBehaviour
{
	public Transform CritterPrefab;
	
	public int NumberOfCritters;
	
	private Collider _collider;
	
	private Transform _transform;
	
	public virtual void  Awake ()
	{
		_transform = transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		for (int x = 0;x < NumberOfCritters; x++)
		{
			var critter = (Transform)UnityEngine.Object.Instantiate(CritterPrefab, GetNextTargetPosition(), Quaternion.identity);
		}
	}
	
	/// <summary>
	/// Picks a point in the collider's axis-aligned bounds, not its exact shape. For example,
	/// center (0,0,0) with extents (2,1,3) gives x in −2..2, y in −1..1 and z in −3..3.
	/// </summary>
	public virtual Vector3  GetNextTargetPosition ()
	{
		var pos = _collider.bounds.center;
		var ext = _collider.bounds.extents;
		pos += new Vector3(UnityEngine.Random.Range(-ext.x, ext.x), UnityEngine.Random.Range(-ext.y, ext.y), UnityEngine.Random.Range(-ext.z, ext.z));
		return pos;
	}

}
