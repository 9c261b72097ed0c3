using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hurts the player on contact, plays collision and idle sounds, and forwards non-player hits to
/// registered listeners.
/// </summary>
[System.Serializable]
public class ColliderDamage : MonoBehaviour 
{	
	// A sound effect to play when a collision happens
	[Tooltip("A sound effect to play when a collision happens")]
	public AudioClip CollisionSoundFX;
		
	// A sound effect to play if idle, not required
	[Tooltip("A sound effect to play if idle, not required")]
	public AudioClip IdleSoundFX;

	// Seconds between plays of the IdleSoundFX
	[Tooltip("Every so often play the IdleSoundFX - this varies automatically so not all instances play at the same time")]
	public float IdleSoundFXDuration = 2f;
	
	// The body parts to damage the player per second
	[Tooltip("The body parts to damage the player per second")]
	public HealthBodyPart[] PlayerDamageBodyParts;

	// Specify how much damage should take place
	[Tooltip("Specify how much damage should take place - anything greater than 1 is pretty rough")]
	public int PlayerDamageModifier = 1;
	
	// If provided, particles will play on collision
	[Tooltip("If provided, particles will play on collision")]
	public ParticleSystem DamageParticles;
	
	// If true, this damage will not trigger if whatever this is is dead
	// from the Health component
	[Tooltip("If true, this damage will not trigger if whatever this is is dead according to the Health component")]
	public bool DisableOnHealthDeath = false;

	// Can the player take damage from this object, or is the bot just a jerk?
	[Tooltip("If true, the player suffers damage on collision")]
	public bool DamagePlayerOnCollision = true;
		
	// A particle system to trigger, on collision
	[Tooltip("A particle system to trigger on collision - poison, hot gas or oils, or whatevs")]
	[Space(5)]
	public ParticleSystem DamageParticlesOnCollision;
	
	// A sound effect to play when particles trigger
	[Tooltip("Sound to play when particles trigger")]
	public AudioClip DamageParticlesOnCollisionSoundFX;

	private Transform _transform;
	private Transform player;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private Collider playerCollider;
	private PlayerVocalAudio playerVocalAudio;
	private Health health;

	private Collider _collider;

	private AudioSource colliderAudio;

	private List<DamageZoneListener> damageListeners = new List<DamageZoneListener>();

	// Triggers IdleSoundFX playback if not being overridden
	private bool handleIdleFX = false;
	
	// Randomized idle duration
	private float idleFXCounterMax = 1.3f;
	
	// Current count to compare with the idle duration
	private float idleFXCounter = 0f;
	private bool isPlayingCollisionSoundFX;

	/// <summary>
	/// Negative means the player has never been damaged, so the first hit always lands.
	/// </summary>
	private float lastPlayerDamage = -1f;

	public virtual void AddDamageZoneListener(DamageZoneListener l)
	{
		// Duplicates are ignored so a listener is notified once per collision.
		if (!damageListeners.Contains(l)) damageListeners.Add(l);
	}

	public virtual void Awake()
	{
		_transform = transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		health = (Health)_transform.GetComponent(typeof(Health));

		// Requires an object tagged Player with a PlayerManager in the scene; otherwise Awake
		// throws.
		player     = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager   = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerCollider           = playerManager.GetPlayerCollider();
		playerVocalAudio         = playerManager.GetPlayerVocalAudio();
		
		// Validate player damage modifier
		if (PlayerDamageModifier < 1) PlayerDamageModifier = 1;

		AudioManager audioManager = AudioManager.GetInstance();
		colliderAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_collider"); // load up audio source and define distance property
		colliderAudio.clip = CollisionSoundFX;
		
		// The random 0-1 s offset is stored but the Update check compares against
		// IdleSoundFXDuration, not this value.
		idleFXCounterMax = IdleSoundFXDuration + Random.Range(0f, 1f);
		if (IdleSoundFX != null) handleIdleFX = true;
	}

	public virtual void Update()
	{
		// IdleSoundFX processing happens here in Update()
		if (handleIdleFX == true)
		{
			// With the default 2 s, the idle clip is attempted roughly every 2 s while nothing
			// else is playing.
			if (idleFXCounter > IdleSoundFXDuration)
			{
				idleFXCounter = 0;

				bool proceed = true;

				// If this is wired to the Health component and that health is <= 0, don't run FX
				if (DisableOnHealthDeath && health != null && health.IsDead())
				{
					proceed = false;

					// Also set to disabled forever, since this thing is gonna be destroyed
					handleIdleFX = false;

					// Kill audio too
					if (colliderAudio.isPlaying) colliderAudio.Stop();
				}

				if (proceed && !colliderAudio.isPlaying && !isPlayingCollisionSoundFX) StartCoroutine(PlaySoundFX(IdleSoundFX));
			}
			idleFXCounter += Time.deltaTime;
		}
	}

	public virtual System.Collections.IEnumerator PlaySoundFX(AudioClip clip)
	{
		// Flag blocks other PlaySoundFX starts during the frames spent waiting.
		isPlayingCollisionSoundFX = true;
		// Stopping then waiting a frame before swapping the clip; the extra yield adds another
		// frame before Play.
		if (colliderAudio.isPlaying) { colliderAudio.Stop(); yield return null; }
		yield return null;
		colliderAudio.clip = clip;
		colliderAudio.Play();
		isPlayingCollisionSoundFX = false;
	}	

	public virtual void HandlePlayerDamage(Vector3 point)
	{
		// Really helps to rate-limit so we don't accidentally kill the player, one bash at a time...
		if (lastPlayerDamage < 0 || (Time.time - lastPlayerDamage > 1.010f))
		{
			// Each pass hits every listed body part, so total hits are PlayerDamageModifier times
			// the array length, e.g. 2 x 3 parts = 6.
			for (int j = 0; j < PlayerDamageModifier; j++)
			{
				foreach (HealthBodyPart bp in PlayerDamageBodyParts)
				{
					playerAttributesFeedback.TakeDamageMax(bp, _transform.position);
				}
			}
			lastPlayerDamage = Time.time;
		}
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		// Do our sound effect
		if (collision != null)
		{
			// If this is related to health, and health is <= 0, disable this collision; return
			bool proceed = true;

			// If this is wired to the Health component and that health is <= 0, don't run FX
			if (DisableOnHealthDeath && health != null && health.IsDead()) proceed = false;

			if (proceed)
			{
				Collider otherCollider = collision.collider;
				if (otherCollider != null)
				{
					// Is the other collider the player?
					if (otherCollider.CompareTag("Player") && otherCollider == playerCollider)
					{
						// For non-spikes
						AudioClip audio = CollisionSoundFX;
						
						// Dole out the damage
						if (DamageParticles != null && !DamageParticles.isPlaying)
						{
							// Reads contacts[0] without a length check, unlike the damage call
							// below.
							Vector3 contact = collision.contacts[0].point;
							if (contact != Vector3.zero) DamageParticles.transform.position = contact;
							DamageParticles.Play();
						}
						
						// Does the player get hurt for this? (Archery targets, etc... don't)
						if (DamagePlayerOnCollision) 
						{
							if (collision.contacts != null && collision.contacts.Length > 0) HandlePlayerDamage(collision.contacts[0].point);
							else HandlePlayerDamage(Vector3.zero);
						}

						// Do any trigger the particle system
						if (DamageParticlesOnCollision != null && !DamageParticlesOnCollision.isPlaying) 
						{
							DamageParticlesOnCollision.Play();
							
							if (DamageParticlesOnCollisionSoundFX != null)
							{
								if (colliderAudio.isPlaying) colliderAudio.Stop();
								// Particle sound replaces the collision sound only when the
								// particles actually start.
								audio = DamageParticlesOnCollisionSoundFX;
							}
						}

						if (!isPlayingCollisionSoundFX) StartCoroutine(PlaySoundFX(audio));
					}
					else // The other collider is not player...
					{
						foreach (DamageZoneListener l in damageListeners)
						{
							l.EnterDamageZone(otherCollider.transform, HealthDamageType.Collision);
						}
					}
				}
			}
		}
	}
}
