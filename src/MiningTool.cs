using UnityEngine;

[System.Serializable]
public class MiningTool : MonoBehaviour {
	public float MiningBitRotationSpeed = 50;
	
	public Color AmmoParticleDefaultColor;
	public Color AmmoMiningColor;

	public AudioClip MiningRockExtractionSound;
	public AudioClip MiningRockImpactSound;
	public ParticleSystem[] MiningParticles;
	public AudioClip SparkSound;
	
	Collider sparkCollider;

	AudioSource miningToolAudio;
	Transform _transform;
	ItemShooter itemShooter;
	Transform miningBit;
	ParticleSystem ammoSystem;

	Headbob playerHeadbob;
	PowerConsumer powerConsumer;

	Vector3 miningBitExtendedPosition;
	Vector3 miningBitStartPosition;
	
	bool isClosed = true;
	
	PlayerManager playerManager;

	AudioSource sparkAudio;

	public virtual void Awake() {
		_transform = transform;

		itemShooter = (ItemShooter)_transform.GetComponent(typeof(ItemShooter));


		miningBit = _transform.Find("MiningToolBit");
		ammoSystem = (ParticleSystem)_transform.Find("Exhaust").GetComponent(typeof(ParticleSystem));
		ammoSystem.startColor = AmmoParticleDefaultColor;

		sparkCollider = (Collider)miningBit.Find("Spark").GetComponent(typeof(Collider));


		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));


		miningBitStartPosition = miningBit.localPosition;

		// The extension offset is taken from the bit's local forward, so it is one unit back along
		// that axis in the parent's space.
		miningBitExtendedPosition = miningBit.localRotation * Vector3.forward * -1;

		Transform playerTransform = GameObject.FindWithTag("Player").transform;
		playerCollider = (Collider)playerTransform.GetComponent(typeof(Collider));
		
		playerHeadbob = (Headbob) playerTransform.Find("Neck").GetComponent(typeof(Headbob));
		playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));


		var audioManager = AudioManager.GetInstance();
		miningToolAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_miningtool");
		miningToolAudio.playOnAwake = false;
		miningToolAudio.priority = 15;
		
		sparkAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_spark");
		sparkAudio.loop = true;
		sparkAudio.volume = 0.3f;
		sparkAudio.clip = SparkSound;
		sparkAudio.priority = 15;

	}
	
	/// <summary>
	/// Reuses sparkAudio for the impact with looping off; HandleMiningCollisionEffects restores
	/// loop, volume and clip before it plays sparks again.
	/// </summary>
	public virtual void FinishMiningRock() {
		StartCoroutine(playerHeadbob.Shake(0.3f, 0.25f));
	
		miningToolAudio.clip = MiningRockExtractionSound;
		miningToolAudio.volume = 3;
		miningToolAudio.Play();
		
		sparkAudio.clip = MiningRockImpactSound;
		sparkAudio.loop = false;
		sparkAudio.volume = 4;
		sparkAudio.Play();
	}

	
	/// <summary>
	/// With showSparks false, only systems whose name starts with "Sparks" stay off; all others
	/// still play.
	/// </summary>
	public virtual void EnableMiningParticles(bool showSparks) {
		foreach (ParticleSystem pSystem in MiningParticles) {
			// This if does the overall check - if showSparks is passed in as false then attempt to see if we find a transform by that name and don't enable these 
			if (!showSparks) {
				if (!pSystem.transform.name.StartsWith("Sparks")) {
					pSystem.enableEmission = true;
					pSystem.Play();
				}
			}
			else {
				pSystem.enableEmission = true;
				pSystem.Play();
			}
		}
	}
	
	public virtual void DisableMiningParticles() {
		foreach (ParticleSystem pSystem in MiningParticles) {
			pSystem.enableEmission = false;
			pSystem.Stop();
		}
	}

	public virtual void HandleMiningCollisionEffects(Collider otherCollider) {
		// Sparks show by default; a material on the list turns them off, and a missing collider or
		// material leaves them on.
		bool hiddenSparks = true;

		// Uses this list as the materials that we don't want to show sparks for. For anything used that isn't listed here, then it will spawn them.
		if (otherCollider && otherCollider.sharedMaterial && new System.Collections.Generic.List<string>(new string[] { "Organic", "Cushion", "Plastic", "Water", "Box", "Ball" }).IndexOf(otherCollider.sharedMaterial.name) != -1)
			hiddenSparks = false;


		EnableMiningParticles(hiddenSparks);

		if (!sparkAudio.isPlaying) {
			sparkAudio.loop = true;
			sparkAudio.volume = 0.3f;
			sparkAudio.clip = SparkSound;
			sparkAudio.Play();
		}

	}
	
	public virtual void OnCollisionEnter(Collision col) {
		if (col != null && col.contacts != null && col.contacts.Length > 0) {
			// Check to see what is being triggered off. If it's the player ignore it, but if it's something else then that's what we need to worry about.
			// Process it as collision and if we were not hitting the player at all then we'll increment our collision counter.
			if (itemShooter.IsFiring()) {
				// Only contacts on the spark collider count, so other parts of the tool touching
				// something never raise collisionCounter.
				bool registerCollision = false;
				foreach (ContactPoint contact in col.contacts) {
					// This acts as the "do we show sparks effect" check
					if (contact.thisCollider == sparkCollider && contact.thisCollider != playerCollider) {
						HandleMiningCollisionEffects(contact.otherCollider);
						registerCollision = true;
					}


					// Terrain and destroyed colliders take no damage, but sparks above still apply
					// to them.
					if (!(bool)contact.otherCollider || contact.otherCollider.transform.name == "Terrain")
					 	continue;

					// Only the first damaged object per collision is handled; the rest of the
					// contacts are skipped.
					if (HandleExternalDamage(contact.otherCollider, contact.point))
						break;
				}
				
				// This will clamp subsequent collisions to stop players that are standing still - but collided with an object - they get free mining
				if (registerCollision)
					collisionCounter++;
			}
		}
	}

	public virtual bool HandleExternalDamage(Collider otherCollider, Vector3 point) {
		// Order sets priority: a door wins over Health, Health over a rock. Door and Health damage
		// each run one coroutine at a time, guarded by their flags.
		var dd = (DamagedDoor)otherCollider.transform.GetComponent(typeof(DamagedDoor));
		if (!isDamagingDoor && (bool)dd) {
			StartCoroutine(HandleDamagedDoor(dd));
			return true;
		}
		
		Health health = (Health)otherCollider.transform.GetComponent(typeof(Health));
		if (!isDamagingHealth && (bool)health && !health.IsDead()) {
			StartCoroutine(HandleDamageHealth(health, point));
			return true;
		}
		
		MiningRock mr = (MiningRock)otherCollider.transform.GetComponent(typeof(MiningRock));
		if ((bool)mr) {
			// The rock receives the bit's "Collider" child, not the spark collider that reported
			// the contact.
			mr.HandleCollision((Collider)miningBit.Find("Collider").GetComponent(typeof(Collider)));

			return true;
		}

		return false;
	}

	public virtual void OnCollisionExit(Collision col) {
		// Clamping at zero keeps exits without a matching counted enter, such as non-spark
		// contacts, from driving the counter negative.
		collisionCounter = Mathf.Clamp(collisionCounter - 1, 0, collisionCounter);
	
		if (collisionCounter == 0)
			DisableMiningCollisionEffects();
	}
	
	public virtual bool IsMining() {
		// Mining state is read from the first particle system's emission, so MiningParticles must
		// not be empty and its first entry must not be a "Sparks" system, which can stay off while
		// mining.
		return MiningParticles[0].enableEmission;
	}

	bool isDamagingDoor = false;
	public virtual System.Collections.IEnumerator HandleDamagedDoor(DamagedDoor dd) {
		isDamagingDoor = true;

		// Pushes the door every 0.25 s for as long as particles emit, so stopping firing ends the
		// push.
		while (IsMining()) {
			StartCoroutine(dd.MoveDoor(0.15f));
			yield return new WaitForSeconds(0.25f);
		}
		
		isDamagingDoor = false;
	}

	bool isDamagingHealth = false;
	public virtual System.Collections.IEnumerator HandleDamageHealth(Health h, Vector3 point) {
		isDamagingHealth = true;
		
		int counter = 0;
		// A fixed six hits 0.25 s apart, about 1.5 s, whether or not mining continues.
		while (counter < 6) {
			// A zero point, for example from a raycast with no hit, uses the overload without a
			// position.
			if (point != Vector3.zero)
				h.Decrease(HealthDamageType.Collision, point);
			else
				h.Decrease(HealthDamageType.Collision);
			counter++;

			yield return new WaitForSeconds(0.25f);
		} 
		
		isDamagingHealth = false;
	}
	
	bool isClosing = false;
	public virtual System.Collections.IEnumerator CloseMiningTool() {
		isClosing = true;

		var duration = 1.0f;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;

		float amount = 0;
		while (timeDiff < duration) {
		    timeDiff = Time.time - startTime;
		    
		    amount = (timeDiff / duration);
		    // Smootherstep 6t^5 - 15t^4 + 10t^3, then SmoothStep again and used as a Lerp factor
		    // from the current position, so the bit eases in fast; at t = 0.5 the curve gives 0.5.
		    amount = (amount*amount*amount * (amount * (6.0f*amount - 15.0f) + 10.0f));
		    
		    miningBit.localPosition = Vector3.Lerp(miningBit.localPosition, miningBitStartPosition, Mathf.SmoothStep(0, 1, amount));
		    yield return 0f;
		}
		
		// isClosed is never set back to true here, so while not firing Update stays out only
		// because isClosing guards it, and once the close ends a new one starts.
		isClosing = false;
	}
	
	RaycastHit miningHit;
	public virtual RaycastHit GetMiningHit() {
		return miningHit;
	}
	
	bool handlingMiningRaycast = false;
	public virtual bool IsHandlingMiningRaycasts() {
		return handlingMiningRaycast;
	}
	public virtual void StopHandlingMiningRaycasts() {
		handlingMiningRaycast = false;
	}

	/// <summary>
	/// Polls every 0.1 s until StopHandlingMiningRaycasts, and does work only while this tool is
	/// the player's examined object.
	/// </summary>
	public virtual System.Collections.IEnumerator HandleMiningRaycast() {
		handlingMiningRaycast = true;

		while (handlingMiningRaycast) {
			if (playerManager.CompareExamineObject(_transform)) {
				miningHit = itemShooter.GetLastForwardRaycastHit();

				if (powerConsumer.HasPower() && itemShooter.IsFiring()) {
					// If the forward raycast hit an object 
					if ((bool)miningHit.collider) {
						HandleMiningCollisionEffects(miningHit.collider);

						if (miningHit.transform.name != "Terrain")
							HandleExternalDamage(miningHit.collider, miningHit.point);
					}
					// If not, disable what we need
					else
						DisableMiningCollisionEffects();
				}
				// If the hit didn't hit anything, then call anyway for cleanup
				else if (!(bool)miningHit.collider)
					DisableMiningCollisionEffects();
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public virtual void DisableMiningCollisionEffects() {
		DisableMiningParticles();
		
		if (sparkAudio.isPlaying)
			sparkAudio.Stop();
	}
	int collisionCounter = 0;
	
	Collider playerCollider;
	public virtual void Update () {
		if (powerConsumer.HasPower()) {
			if (itemShooter.IsFiring()) {
				miningBit.Rotate(Vector3.up * Time.deltaTime * MiningBitRotationSpeed);
				
				
				// If we are supposed to be firing, then move till we hit the full distance or something we are mining
				if (collisionCounter == 0) {
					isClosed = false;

					// A hit percentage of, for example, 0.4 extends the bit to 40 percent of the
					// full offset; zero or less means no hit, so full extension.
					if (itemShooter.GetForwardHitDistancePercentage() > 0)
						miningBit.localPosition = Vector3.Lerp(miningBit.localPosition, miningBitStartPosition + miningBitExtendedPosition * itemShooter.GetForwardHitDistancePercentage(), Time.deltaTime * 3);
					else
						miningBit.localPosition = Vector3.Lerp(miningBit.localPosition, miningBitStartPosition + miningBitExtendedPosition, Time.deltaTime * 3);
				}
				
				// Power is charged only after just over a second of continuous firing, so short
				// taps under a second cost nothing.
				if (fireCounter >= 1.01f) {
					powerConsumer.UsePowerPerSecond();
					fireCounter = 0;
				}
				fireCounter += Time.deltaTime;
			}
			// Otherwise flip back to our starting position, no mining noise
			else {

				// Toggle this back so we can change it back to full position once we are firing again
				if (!isClosed && !isClosing) {
					StartCoroutine(CloseMiningTool());
					// Reset because OnCollisionExit may not come once the bit pulls back.
					collisionCounter = 0;
				}
				
				// Disable mining collision effects to cleanup the trail and sounds
				DisableMiningCollisionEffects();
			}
			
			// This gives us a little indication that we are pushing something back (health, door).
			if (IsMining()) {
				if (ammoSystem.startColor != AmmoMiningColor)
					ammoSystem.startColor = AmmoMiningColor;
			}
			else if (ammoSystem.startColor != AmmoParticleDefaultColor)
				ammoSystem.startColor = AmmoParticleDefaultColor;
		}
		else
			DisableMiningCollisionEffects();
	}

	float fireCounter = 0;	
}
