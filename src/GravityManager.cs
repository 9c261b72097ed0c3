/*
 * Sets the global physics gravity from the Inspector value as this object wakes. The default is
 * zero gravity. Start looks up the player and its walker component.
 */
using System;
using UnityEngine;

[Serializable]
public class GravityManager : MonoBehaviour
{
	public Vector3 Gravity;
	public bool PhysicsInVehicle;
	private Rigidbody playerRigidbody;
	
	public GravityManager()
	{
		Gravity = new Vector3(0,0,0);
	}
	
	public virtual void  Awake ()
	{
		// Physics.gravity is global, so this changes gravity for the whole scene.
		Physics.gravity = Gravity;
	}
	
	public virtual void  Start ()
	{
		var player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var walker = (PhysicsFPSWalker)player.GetComponent(typeof(PhysicsFPSWalker));
	}
}
