/*
 * Caches whether the Player-tagged object's position lies inside this object's collider bounds,
 * refreshing about every 1.1 seconds in Update; callers read the cached flag through
 * IsPlayerInZone.
 */
using UnityEngine;
using System;

[System.Serializable]
public class PlayerPhysicsForceZone : MonoBehaviour
{
	
	private Transform _transform;
	private Collider _collider;
	private Transform player;
	private bool isPlayerInZone;

	private float counter;
	private float counterMax = 1.1f;

	public virtual void Awake()
	{
		_transform = transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));

		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
	}
	
	public virtual bool IsPlayerInZone()
	{
		return isPlayerInZone;
	}
	

	public virtual void Update () {
		if(counter > counterMax) // doing it every frame straight away is overkill
		{
			counter = 0;
			if(_collider.bounds.Contains(player.position))
			{
				isPlayerInZone = true;
			}
			else
			{
				isPlayerInZone = false;
			}
		}
		// The counter starts at zero, so IsPlayerInZone returns false until the first check runs
		// after just over 1.1 seconds.
		counter += Time.deltaTime;
	}

	public virtual void OnDrawGizmos() 
	{
		Gizmos.DrawIcon(transform.position, "PlayerPhysicsForceZone.png", true);
	}
}
