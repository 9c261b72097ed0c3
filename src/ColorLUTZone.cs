/*
 * Marks a cold or tinted zone that the player's trigger entry switches on, and exposes its LUT,
 * blend amount and cold flag through getters for other code. While isPlayerInZone is set, Update
 * runs separate timers that poll two player-data keys, hurt the head unless an altitude suit
 * upgrade is owned, drain sanity, and heal all six body parts. A randomized bounds check
 * overwrites isPlayerInZone from the collider bounds whenever a damage or heal option is on, so
 * the flag can change without a trigger event.
 */
using UnityEngine;

[System.Serializable]
public class ColorLUTZone : MonoBehaviour 
{
	[Tooltip("Enable if a PDK is set. Otherwise just perform the blend on trigger.")]
	public string EnableOnPDK;

	[Tooltip("Disable if PDK is set")]
	public string DisableOnPDK;

	[Tooltip("If provided, this will be the alternate LUT for the time the player is in this zone. If not provided, the default blue/cold LUT will be used.")]
	public Texture BlendLUT;
	
	[Tooltip("The blend amount between this LUT and the default one.  1.0 means this LUT 100%")]
	public float BlendAmount = 0.5f;

	[Tooltip("Should maximum damage take effect on the player if in this zone?")]
	public bool DoPlayerHealthDamage = false;

	[Tooltip("How often should the PlayerHealthDamage be applied?")]
	public float PlayerHealthDamageFrequency = 7f;

	[Tooltip("Should the player's sanity take a hit in this zone?")]
	public bool DoPlayerSanityDamage = false;

	[Tooltip("How often should the sanity decrease?")]
	public float PlayerSanityDamageFrequency = 3.5f;

	public bool DoPlayerHealthHeal = false;

	public float PlayerHealthHealFrequency = 5f;

	private Transform _transform;
	private Transform player;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerInventory playerInventory;
	private PlayerAttributes playerAttributes;
	private Collider _collider;
	private bool _isColdZone;
	private Collider playerCollider;
	private GameDataManager gameDataManager;
	
	private bool doEnableOnPDK;
	private bool doDisableOnPDK;

	private bool isPlayerInZone;
	private float damageCounter = 0;
	private float sanityCounter = 0f;
	private float boundsCounter;
	private float boundsCounterMax = 1.75f;
	private float healCounter;

	private float enablePdkCounter;
	private float disablePdkCounter;
	/// <summary>
	/// These keep their last polled value after the player leaves, because polling happens only
	/// inside the zone.
	/// </summary>
	private bool isEnabledByPDK;
	private bool isDisabledByPDK;

	public virtual void Awake()
	{
		_transform = transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		player    = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerVocalAudio         = playerManager.GetPlayerVocalAudio();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerInventory          = playerManager.GetPlayerInventory();
		playerAttributes         = playerManager.GetPlayerAttributes();
		playerCollider           = playerManager.GetPlayerCollider();
		gameDataManager          = GameDataManager.GetInstance();

		// Validate PDK flag
		if (!string.IsNullOrEmpty(EnableOnPDK)) doEnableOnPDK = true;

		// Validate PDK flag
		if (!string.IsNullOrEmpty(DisableOnPDK)) doDisableOnPDK = true;
		
		// If there's no LUT, default to cold
		_isColdZone = (BlendLUT == null);
	}

	public virtual void Start()
	{
		// The Ignore Raycast layer lets default raycasts pass through this trigger volume.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual Collider GetCollider()
	{
		return _collider;
	}

	public virtual bool IsColdZone()
	{
		return _isColdZone;
	}

	public virtual Texture GetBlendLUT()
	{
		return BlendLUT;
	}
	
	public virtual float GetBlendAmount()
	{
    	return BlendAmount;
	}

	public virtual bool DoEnableOnPDK()
	{
		return doEnableOnPDK;
	}

	public virtual bool EnabledOnPDK()
	{
		// The disable key wins: when both keys are present in player data, the zone reports not
		// enabled.
		return !isDisabledByPDK && isEnabledByPDK;
	}

	public virtual bool DisabledOnPDK()
	{
		return isDisabledByPDK;
	}

	public virtual bool IsPlayerInZone()
	{
		return isPlayerInZone;
	}

	public virtual void Update()
	{
		if (isPlayerInZone == true)
		{
			// Check which flags are active
			if (doEnableOnPDK == true)
			{
				// Polls about once a second while inside the zone; until about 1.014 s have passed
				// inside, the flag holds false or its value from an earlier visit.
				if (enablePdkCounter > 1.014f)
				{
					enablePdkCounter = 0;
					isEnabledByPDK = gameDataManager.HasPlayerDataValue(EnableOnPDK);
				}
				enablePdkCounter += Time.deltaTime;
			}

			if (doDisableOnPDK == true)
			{
				if (disablePdkCounter > 1.011f)
				{
					disablePdkCounter = 0;
					isDisabledByPDK = gameDataManager.HasPlayerDataValue(DisableOnPDK);
				}
				disablePdkCounter += Time.deltaTime;
			}

			// Apply actual damage
			if (DoPlayerHealthDamage == true)
			{
				// Apply damage
				if (damageCounter > PlayerHealthDamageFrequency)
				{
					damageCounter = 0;

					// Check for the altitude suit before hurting
					bool kill = true;
					// A single SuitAltitude entry among the upgrades cancels this tick's damage,
					// but the counter has already been reset.
					foreach (InventoryItemUpgrade item in playerInventory.GetInventoryItemUpgrades())
					{
						if (item == InventoryItemUpgrade.SuitAltitude)
						{
							kill = false;
							break;
						}
					}

					// Extra slap on the wrist for doing foolish things, cold on high mountains is not refrigerating enough, it's a killer
					if (kill) playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Head, _transform.position);
				}
				damageCounter += Time.deltaTime;
			}

			if (DoPlayerSanityDamage == true)
			{
				// Decrease sanity
				if (sanityCounter > PlayerSanityDamageFrequency)
				{
					sanityCounter = 0;
					playerAttributesFeedback.TakeSanityDamageMin();
				}
				sanityCounter += Time.deltaTime;
			}

			if (DoPlayerHealthHeal == true)
			{
				if (healCounter > PlayerHealthHealFrequency)
				{
					healCounter = 0;
					playerAttributes.UseFirstAid(HealthBodyPart.Head);
					playerAttributes.UseFirstAid(HealthBodyPart.Torso);
					playerAttributes.UseFirstAid(HealthBodyPart.LeftArm);
					playerAttributes.UseFirstAid(HealthBodyPart.RightArm);
					playerAttributes.UseFirstAid(HealthBodyPart.LeftLeg);
					playerAttributes.UseFirstAid(HealthBodyPart.RightLeg);
				}
				healCounter += Time.deltaTime;
			}
		}
	
		// Employ bounds-checking in both directions, to be more... sure.
		if (DoPlayerHealthDamage == true || DoPlayerSanityDamage == true || DoPlayerHealthHeal == true)
		{
			// This check runs whether or not the player is inside, so it can set isPlayerInZone
			// without TriggerColorLUTZone and its breath and cold-area calls; each pass re-rolls
			// the interval to between 1.73 and 1.85 s.
			if (boundsCounter > boundsCounterMax)
			{
				boundsCounter = 0;
				boundsCounterMax = Random.Range(1.73f, 1.85f);

				// Only the player's pivot is tested against the world axis-aligned bounds, which
				// for a rotated collider enclose more than its real shape.
				if (_collider.bounds.Contains(player.position)) isPlayerInZone = true;
				else isPlayerInZone = false;
			}
			boundsCounter += Time.deltaTime;
		}
	}

	public virtual void TriggerColorLUTZone()
	{
		playerVocalAudio.ShowVisibleBreath(true);
		playerVocalAudio.SetColdArea(true);
		isPlayerInZone = true;
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// The Player tag and the exact collider cached in Awake must both match.
		if (col.CompareTag("Player") && (col == playerCollider)) TriggerColorLUTZone();
	}

	// When the player is not in the zone...
	public virtual void OnTriggerExit(Collider col)
	{
		if (col.CompareTag("Player") && (col == playerCollider)) 
		{
			playerVocalAudio.ShowVisibleBreath(false);
			playerVocalAudio.SetColdArea(false);
			isPlayerInZone = false;
		}
	}
	
	private BoxCollider gizmosCollider;
	public virtual void OnDrawGizmos()
	{
		// Fetched lazily because OnDrawGizmos also runs in the editor, where Awake may not have
		// run.
		if (gizmosCollider == null) gizmosCollider = (BoxCollider)transform.GetComponent(typeof(BoxCollider));
		if (gizmosCollider != null)
		{
			Gizmos.color = Color.blue;
			Color color = Gizmos.color;
  			color.a = 0.05f;
  			Gizmos.color = color;
			// Doubling the extents gives the full bounds size, drawn as a nearly transparent blue
			// cube.
			Gizmos.DrawCube(gizmosCollider.bounds.center, new Vector3(gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2, gizmosCollider.bounds.extents.z * 2));
		}
		
		// The icon is drawn whether or not a BoxCollider exists.
		Gizmos.DrawIcon(transform.position, "ColorLUTZone.png", true);
	}
}
