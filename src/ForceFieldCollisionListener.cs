/*
 * Moves a force-field particle system to the first contact point of each collision it receives and
 * plays it. SetForceFieldParticles must be called before handleCollision.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ForceFieldCollisionListener : CollisionListener {
	private ParticleSystem particles;
	private Transform particleTransform;
	
	public virtual void SetForceFieldParticles(ParticleSystem ps) {
		particles = ps;
		particleTransform = (Transform)ps.GetComponent(typeof(Transform));
	}
	
	public virtual void handleCollision(Collision col){
		// Grab first contact and position particles
		ContactPoint first = col.contacts[0];		
		particleTransform.position = first.point;
		particles.Play();
	}
}
