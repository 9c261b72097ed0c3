/*
 * Applies this object's particle collisions as hits. An optional hit listener sees every collision
 * first and can veto it. Player-tagged targets then receive rate-limited infection and randomised
 * limb damage through the player feedback component. Awake caches the particle system, Start looks
 * up the player components, and OnParticleCollision needs both to have run.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CombatParticleSystem : MonoBehaviour
{
	public HealthDamageType DamageType = HealthDamageType.Ion;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerManager playerManager;

	private Dictionary<UnityEngine.GameObject, Health> critters = new Dictionary<UnityEngine.GameObject, Health>();

	private Dictionary<UnityEngine.GameObject, object> ignores = new Dictionary<UnityEngine.GameObject, object>();

	private UnityEngine.Transform _transform;

	private UnityEngine.ParticleSystem _particleSystem;

	private CombatParticleHitListener combatParticleHitListener;

	/// <summary>
	/// A negative value means no hit has landed yet, so the first player hit always passes the
	/// interval check.
	/// </summary>
	private float lastHitTime = -1f;

	public virtual void Awake()
	{
		_transform = gameObject.transform;
		_particleSystem = (UnityEngine.ParticleSystem)_transform.GetComponent(typeof(UnityEngine.ParticleSystem));
	}

	public virtual UnityEngine.ParticleSystem GetParticleSystem()
	{
		return _particleSystem;
	}

	/// <summary>
	/// Both references stay null when no Player-tagged object exists at Start.
	/// </summary>
	public virtual void Start()
	{
		UnityEngine.GameObject gameObject = UnityEngine.GameObject.FindWithTag("Player");
		if ((bool)gameObject)
		{
			playerAttributesFeedback = (PlayerAttributesFeedback)UnityEngine.GameObject.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
			playerManager = (PlayerManager)gameObject.GetComponent(typeof(PlayerManager));
		}
	}

	public virtual void SetCombatParticleHitListener(CombatParticleHitListener l)
	{
		combatParticleHitListener = l;
	}

	/// <summary>
	/// The listener is consulted before the player branch, so returning on IsSelf also skips any
	/// player damage.
	/// </summary>
	public virtual void OnParticleCollision(UnityEngine.GameObject other)
	{
		if (!ignores.ContainsKey(other))
		{
			if (combatParticleHitListener != null)
			{
				if (combatParticleHitListener.IsSelf(other))
				{
					return;
				}
				combatParticleHitListener.HandleHit(other);
			}
			if (other.CompareTag("Player"))
			{
				// check turns false only while an equipped flamethrower tool is in use, which
				// makes the player immune to these particles.
				bool check = true;
				if (playerManager.HasExamineObject())
				{
					ExamineObject examineObject = playerManager.GetExamineObject();
					if (!RuntimeServices.EqualityOperator(examineObject, null) && examineObject.IsItemEquipped() && examineObject.IsItemTool())
					{
						ItemTool itemTool = examineObject.GetItemTool();
						if (itemTool.IsFlamethrower() && itemTool.InUse())
						{
							check = false;
						}
					}
				}
				if (!check)
				{
					return;
				}

				// Allows at most one application per 0.5 s: with lastHitTime 10.0, a hit at 10.3
				// is ignored, while one at 10.6 applies and moves lastHitTime to 10.6.
				if (UnityEngine.Time.time - lastHitTime > 0.5f || !(lastHitTime >= 0))
				{
					lastHitTime = UnityEngine.Time.time;
					if (!playerAttributesFeedback.IsTakingInfection())
					{
						StartCoroutine(playerAttributesFeedback.SetInfection(_transform.position));
					}
					// About half the time the hit damages head, torso and one random arm;
					// otherwise it damages exactly one random leg.
					if (!(UnityEngine.Random.value <= 0.5f))
					{
						playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
						playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
						if (!(UnityEngine.Random.value <= 0.5f))
						{
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, _transform.position);
						}
						else
						{
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, _transform.position);
						}
					}
					else
					{
						if (!(UnityEngine.Random.value <= 0.5f))
						{
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
						}
						else
						{
							playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
						}
					}
				}
			}
		}
	}

	public virtual void Main()
	{
	}

	
}
