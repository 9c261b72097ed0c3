/*
 * Applies damage, knockback and fire effects to objects hit by particles from the ParticleSystem
 * on this object. OnParticleCollision resolves each hit object to a Cullee, found either on the
 * object itself or on an IdentifyParent's Parent, and caches that mapping in a dictionary. Hits
 * are throttled to one per timeBetweenPerParticleCollisionHit seconds across all targets together.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

[System.Serializable]
public class ParticleSystemHealthDamage : MonoBehaviour
{
	private float timeBetweenPerParticleCollisionHit = 1f;

	public HealthDamageType DamageType = HealthDamageType.Ion;

	[Tooltip("If there are forces on contact with Rigidbodies, apply a force of this magnitude")]
	public float ParticlesCollisionForce = 1f;

	private Transform _transform;

	private ParticleSystem _particleSystem;

	private Dictionary<GameObject, Cullee> cullees = new Dictionary<GameObject, Cullee>();

	/// <summary>
	/// Stays negative until the first accepted hit, which lets that first collision bypass the
	/// throttle.
	/// </summary>
	private float lastCollision = -1f;

	private ParticleCollisionEvent[] collisionEvents = new ParticleCollisionEvent[16];

	public virtual void Awake()
	{
		this._transform = transform;
		this._particleSystem = (ParticleSystem) _transform.GetComponent(typeof(ParticleSystem));
		SceneManager.sceneLoaded += this.OnSceneLoaded;
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= this.OnSceneLoaded;
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			SceneManager.sceneLoaded -= this.OnSceneLoaded;
		}

		// Both branches unsubscribe, so only the first scene load after Awake is handled, and the
		// cache is cleared only if that scene is not Death or ExitGame.
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame")
		{
			this.cullees.Clear();
			SceneManager.sceneLoaded -= this.OnSceneLoaded;
		}
	}

	public virtual void OnParticleCollision(GameObject other)
	{
		// With the default of 1 second, a hit at 5.4 after one accepted at 5.0 is ignored; every
		// accepted hit resets the timer, even one that finds no Cullee.
		if (other && (Time.time - lastCollision > this.timeBetweenPerParticleCollisionHit || lastCollision < 0))
		{
			Cullee cullee = null;			
			if (cullees.ContainsKey(other))
			{
				cullee = cullees[other];
			}
			else
			{
				cullee = (Cullee) other.GetComponent(typeof(Cullee));
				if (!cullee)
				{
					IdentifyParent parent = (IdentifyParent) other.GetComponent(typeof(IdentifyParent));
					if (parent && parent.Parent)
					{
						cullee = (Cullee) parent.Parent.GetComponent(typeof(Cullee));
					}
				}
				
				// Objects without a Cullee are not cached, so they are looked up again on every
				// accepted hit.
				if (cullee)
				{
					cullees.Add(other, cullee);
				}
			}

			if (cullee)
			{
				Health health = cullee.GetHealth();
				if (health && !health.IsDead())
				{
					health.Decrease(this.DamageType);
				}

				//Just Collided with something
				if (ParticlesCollisionForce > 0)
				{
					Rigidbody[] rigidbodies = cullee.GetRigidbodies();
					if (rigidbodies != null && rigidbodies.Length > 0)
					{
						foreach (Rigidbody rigidbody in rigidbodies)
						{
							if (!rigidbody.isKinematic)
							{
								// The impulse points from this emitter towards the hit object,
								// scaled by ParticlesCollisionForce.
								rigidbody.AddForce((other.transform.position - _transform.position).normalized * ParticlesCollisionForce, ForceMode.Impulse);
							}
						}
					}
				}

				InteractiveFire interactiveFire = cullee.GetInteractiveFire();
				if (interactiveFire)
				{
					// Fire damage ignites an InteractiveFire and Cold damage puts it out; other
					// damage types leave it alone.
					if (this.DamageType == HealthDamageType.Fire)
					{
						interactiveFire.HandleStartBurning();
					}
					else if (this.DamageType == HealthDamageType.Cold)
					{
						interactiveFire.HandleStopBurning();
					}					
				}

			}

			lastCollision = Time.time;
		}
	}
}
