/*
 * Hurts the player while they stand inside this trigger volume. Entering deals an immediate hit,
 * at most once per 3.5 seconds, and staying inside deals a hit roughly every two seconds. Each
 * periodic hit also drains oxygen once or twice when no helmet is worn. Body damage is skipped
 * while a fire extinguisher is firing, and DoDamage reduces leg damage for each piece of
 * protective gear worn.
 */
using System;
using UnityEngine;

[Serializable]
public class FogDamage : MonoBehaviour
{
	[Tooltip("Make the damage worse")]
	public float DamageModifier = 1f;

	private Transform _transform;

	private Transform player;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerInventory playerInventory;
	private PlayerAttributes playerAttributes;

	private bool isPlayerInArea;
	private float damageCounter;

	private ItemShooter playerItemShooter;

	private float lastTriggerEnterDamage = -1;

	public void Awake ()
	{
		_transform = transform;
		// Needs a Player-tagged object with children of the names looked up below, or Awake
		// throws.
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerAttributesFeedback = (PlayerAttributesFeedback) player.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
		playerInventory = (PlayerInventory) player.Find("PlayerInventory").GetComponent(typeof(PlayerInventory));
		playerAttributes = (PlayerAttributes) player.GetComponent(typeof(PlayerAttributes));
	}

	public void Update ()
	{
		if(isPlayerInArea)
		{
			// The counter advances only while the player is inside, so the first periodic hit
			// comes just over two seconds after they enter.
			if(damageCounter > 2) //DO DAMAGE
			{
				damageCounter = 0;
				playerItemShooter = playerInventory.GetCurrentItemShooter();
				
				var doDamage = true;				
				
				// Randomly Oxygen damage goes one time or 2		
				if(!playerInventory.GetHelmet()) // Only have Oxygen damage if there's no helmet
				{						
					// The bound is rolled again on each pass. Range(1, 3) returns 1 or 2, so the
					// loop runs once or twice, each with even odds.
					for(var i = 0; i < UnityEngine.Random.Range(1, 3); i++)
					{
						HealthModification hm = new HealthModification();
						hm.oxygen = -5;
						playerAttributes.ApplyHealthModification(hm, true);
					}
				}
				
				// The oxygen drain above still applies while the extinguisher is firing.
				if(playerItemShooter && playerItemShooter.IsFireExtinguisher() && playerItemShooter.IsFiring())
					doDamage = false;
				
				if(doDamage)
					this.DoDamage();
			}		

			damageCounter += Time.deltaTime;
		}
	}

	public void DoDamage()
	{				
		var probability = 1f;
		
		// A suit with one shoe leaves 0.2, so leg damage is 0.2 times DamageModifier. With the
		// suit and both shoes the value falls to about zero.
		if(playerInventory.GetSuit()) // If we have the complete suit
		{
			probability -= 0.6f;
			playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, _transform.position);
		}
		else
			playerAttributesFeedback.TakeDamageMax(HealthBodyPart.Torso, _transform.position);		
		
		if(playerInventory.GetLeftShoe()) // Boots Bonus
			probability -= 0.2f;
		
		if(playerInventory.GetRightShoe()) // Boots Bonus
			probability -= 0.2f;
		
		if(probability > 0)
			playerAttributesFeedback.TakeLegDamage(probability * DamageModifier, _transform.position);
	}

	public void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Player"))
		{				
			isPlayerInArea = true;
			
			// Quick exits and re-entries within 3.5 seconds do not stack extra hits.
			if(lastTriggerEnterDamage < 0 || !((Time.time - lastTriggerEnterDamage) <= 3.5f))
			{
				DoDamage();
				lastTriggerEnterDamage = Time.time;
			}
		}
	}

	public void OnTriggerExit(Collider col)
	{
		// Leaving pauses the periodic timer without resetting it, so re-entering carries on from
		// the time already built up.
		if(col.CompareTag("Player"))			
			isPlayerInArea = false;
	}
}
