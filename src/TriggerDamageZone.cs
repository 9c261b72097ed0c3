/*
 * Damages the player while they are inside this trigger collider, and passes other objects'
 * entries and exits to registered listeners. All damage goes through HandlePlayerDamage, which
 * limits itself to roughly once per second. OnTriggerEnter applies damage at once. Update re-tests
 * the player's position against the collider bounds at random intervals of about a quarter second,
 * so damage continues without new trigger events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(Collider))]
public class TriggerDamageZone : MonoBehaviour
{
	[Tooltip("The body parts to damage the player per second")]
	public HealthBodyPart[] PlayerDamageBodyParts;
	[Tooltip("Specify how much damage should take place - anything greater than 1 is pretty rough")]
	public int PlayerDamageModifier = 1;
	public HealthDamageType DamageType = HealthDamageType.Collision;

	private Transform _transform;
	private Collider _collider;
	private ParticleSystem _particles;
	private Transform player;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private Collider playerCollider;
	private PlayerVocalAudio playerVocalAudio;
	private List<DamageZoneListener> damageListeners = new List<DamageZoneListener>();
	/// <summary>
	/// Time.time of the last damage. A value of -1 means no damage yet, which lets the first hit
	/// through.
	/// </summary>
	private float lastPlayerDamage = -1;
	private bool hasPlayer;
	private float counter;
	private float maxCounter = 0.25F;

	public virtual void AddDamageZoneListener (DamageZoneListener l) 
	{
		// Duplicate listeners are ignored, so each listener receives each event once.
		if (!damageListeners.Contains(l)) {
			damageListeners.Add(l);
		}
	}

	public virtual void Awake ()
	{
		_transform = transform;
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
		_particles = (ParticleSystem) _transform.GetComponent(typeof(ParticleSystem));

		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = 
			(PlayerManager) player.GetComponent(typeof(PlayerManager));
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerCollider = playerManager.GetPlayerCollider();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();

		// Values below 1 are raised to 1, so every damage pass hits each listed body part at least
		// once.
		if (PlayerDamageModifier < 1) {
			PlayerDamageModifier = 1;
		}

		// Putting the zone on the Ignore Raycast layer keeps raycasts from hitting it.
		_transform.gameObject.layer = LayerMask.NameToLayer(
			"Ignore Raycast"
		);
	}

	public virtual void HandlePlayerDamage ()
	{
		// Damage is applied at most once every 1.01 seconds. For example, calls at 10.0 and 10.5
		// damage only at 10.0, and the next hit is allowed after 11.01.
		if (lastPlayerDamage < 0 || (Time.time - lastPlayerDamage > 1.01F)) {
			playerVocalAudio.SetBurning();
			// Each pass calls TakeDamageMax for every listed body part, PlayerDamageModifier
			// times. Two parts with a modifier of 3 give six calls.
			for (int i=0; i < PlayerDamageModifier; i++) {
				foreach (HealthBodyPart hBP in PlayerDamageBodyParts) {
					playerAttributesFeedback.TakeDamageMax(hBP, _transform.position);
				}
			}
			lastPlayerDamage = Time.time;
		}
	}

	public virtual void OnTriggerEnter (Collider col)
	{
		if (col.CompareTag("Player")
		    && col == playerCollider
		    && enabled == true) {
			hasPlayer = true;
			this.HandlePlayerDamage();
		}
		else {
			// Any collider other than the cached player collider goes to the listeners. This
			// includes the player collider while this component is disabled.
			foreach (DamageZoneListener l in damageListeners) {
				l.EnterDamageZone(col.transform, DamageType);
			}
		}
	}

	public virtual void OnTriggerExit (Collider col)
	{
		if (col.CompareTag("Player")
		    && col == playerCollider
		    && enabled == true) {
			hasPlayer = false;
		}
		else {
			foreach (DamageZoneListener l in damageListeners) {
				l.ExitDamageZone(col.transform);
			}
		}
	}

	public virtual void Update ()
	{
		if (counter > maxCounter) {
			counter = 0;
			maxCounter = UnityEngine.Random.Range(0.21F, 0.31F);

			// hasPlayer is recomputed from the collider's axis-aligned bounds and the player's
			// pivot position, which overrides whatever the trigger events set.
			if (_collider.bounds.Contains(player.position)) {
				hasPlayer = true;
			}
			else {
				hasPlayer = false;
			}
			if (hasPlayer) {
				this.HandlePlayerDamage();
			}
		}
		counter += Time.deltaTime;
	}
}
