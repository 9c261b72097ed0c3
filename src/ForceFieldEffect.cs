/*
 * In Awake, passes ForceFieldParticles into a ForceFieldCollisionListener and registers the
 * listener with the CollisionTrigger on the same object. Awake fails if either of these is
 * missing.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ForceFieldEffect : MonoBehaviour {
	public ParticleSystem ForceFieldParticles;

	private Transform _transform;
	
	private ForceFieldCollisionListener forceFieldCollision = new ForceFieldCollisionListener();
	
	// Use this for initialization
	public virtual void Awake () {
		_transform = transform;

		forceFieldCollision.SetForceFieldParticles(ForceFieldParticles);
		
		CollisionTrigger ct = (CollisionTrigger)_transform.GetComponent(typeof(CollisionTrigger));
		ct.AddCollisionListener(forceFieldCollision);
	}
	
	public virtual void Main(){}
}
