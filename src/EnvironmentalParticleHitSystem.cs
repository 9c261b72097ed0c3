/*
 * Turns a particle system's collisions into damage. Each collision is first offered to an optional
 * listener, which can reject hits on itself. Hits on the player start an infection effect and deal
 * minimum damage to random body parts through the feedback component found in Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class EnvironmentalParticleHitSystem : MonoBehaviour
{
	public HealthDamageType DamageType = HealthDamageType.Ion;
	
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerManager playerManager;
	
	private Dictionary<GameObject, Health> critters = new Dictionary<GameObject, Health>();
	/// <summary>
	/// Any GameObject used as a key here is skipped before the listener or the damage code runs.
	/// </summary>
	private Dictionary<GameObject, object> ignores = new Dictionary<GameObject, object>();
	
	private Transform _transform;
	private ParticleSystem _particleSystem;
	
	private EnvironmentalParticleHitListener environmentalParticleHitListener;
	
	/// <summary>
	/// -1 marks that the player has not been hit yet, so the first hit passes the throttle at once.
	/// </summary>
	private float lastHitTime = -1.0f;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		_particleSystem = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
	}
	
	public virtual ParticleSystem GetParticleSystem ()
	{
		return _particleSystem;
	}
	
	public virtual void Start ()
	{
		var playerGameObject = GameObject.FindWithTag("Player");
		
		if (playerGameObject)
		{
			var feedbackGameObject = (GameObject)GameObject.Find("PlayerAttributesFeedback");
			
			playerAttributesFeedback = (PlayerAttributesFeedback)feedbackGameObject.GetComponent(typeof(PlayerAttributesFeedback));
			playerManager = (PlayerManager)playerGameObject.GetComponent(typeof(PlayerManager));
		}
	}
	
	public virtual void SetEnvironmentalParticleHitListener (EnvironmentalParticleHitListener l)
	{
		environmentalParticleHitListener = l;
	}
	
	public virtual void OnParticleCollision (GameObject other)
	{
		if (!ignores.ContainsKey(other))
		{
			if (environmentalParticleHitListener != null)
			{
				// A hit on the listener's own object returns here, before the player check.
				if (environmentalParticleHitListener.IsSelf(other))
					return;
				
				environmentalParticleHitListener.HandleHit(other);
			}
			
			if (other.CompareTag("Player"))
			{
				// However many particles land, player damage applies at most once per 0.5 seconds.
				if (Time.time - lastHitTime > 0.5f || lastHitTime < 0)
				{
					lastHitTime = Time.time;
					
					if (!playerAttributesFeedback.IsTakingInfection())
						StartCoroutine(playerAttributesFeedback.SetInfection(_transform.position));
					
					// Even odds between head and torso plus one arm, or a single leg. For example,
					// rolls of 0.3 then 0.7 damage head, torso and right arm.
					if (UnityEngine.Random.value <= 0.5f)
					{
						playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
						playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
						
						if (UnityEngine.Random.value <= 0.5f)
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
						else
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
					}
					else
					{
						if (UnityEngine.Random.value <= 0.5f)
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
						else
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
					}
				}
			}
		}
	}
	
	public virtual void Main () {}
}
