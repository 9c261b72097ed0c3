/*
 * Sets up the small cave scene. Awake caches the data managers and player components that every
 * coroutine here reads, so it must run first. Start sets persistent flags and drains the level's
 * energy while power is unrestored. It then leaves two endless loops applying high radiation and
 * medium oxygen hazards, while ShowNarrativeScreen runs alongside it from its first frame.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class CaveSmall : MonoBehaviour
{
	private Transform _transform;
	private ResourceManager resourceManager;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;
	private PlayerAttributes playerAttributes;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerManager playerManager;
	private LevelResource levelResource;
	private PlayerInteractiveRobot playerInteractiveRobot;
		
	public virtual void Awake ()
	{
		_transform = transform;
		
		gameDataManager = GameDataManager.GetInstance();
		// Both lookups by tag fail with a null reference if no object carries the tag, so the
		// scene needs a PlayerDataManager object and a Player object.
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		
		Transform playerTransform  = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		
	    playerHelmet = playerManager.GetPlayerHelmet();
	
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();

		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
	}

	public virtual IEnumerator ShowNarrativeScreen()
	{
		// The total wait is at least 11 seconds: 10 here, then however long the player manager
		// reports console text, then 1 more.
		yield return new WaitForSeconds(10.0f);
		
		while(playerManager.IsShowingAcuityOrLeftConsoleText())
		{
			yield return null;
		}
				
		yield return new WaitForSeconds(1.0f);
			
		// The flag is written only when the key is absent, so later runs leave the stored value
		// alone.
		if(!gameDataManager.HasPlayerDataValue("naicstatusbrief3"))
			gameDataManager.SetPlayerData("naicstatusbrief3", true);
	}

	// Use this for initialization
	public virtual IEnumerator Start ()
	{	
		StartCoroutine(ShowNarrativeScreen());
		
		yield return new WaitForSeconds(2.0f);
		
		if(!gameDataManager.HasPlayerDataValue("start_cavesmall_music"))
			gameDataManager.SetPlayerData("start_cavesmall_music", true);
				
		// This branch runs on every start of the scene until restored_cavesmall_power exists in
		// player data, and each such start zeroes the level energy again and saves it.
		if(!gameDataManager.HasPlayerDataValue("restored_cavesmall_power"))
		{
			LevelResource lr = resourceManager.GetCurrentLevelResource();
			
			// The warning state is held true for one second and then cleared.
			gameDataManager.SetPlayerData("facility_warning_state", true);
			
			lr.SetTotalEnergy(0);
			resourceManager.SaveLevelResources();
		
			yield return new WaitForSeconds(1.0f);	
		
			gameDataManager.SetPlayerData("facility_warning_state", false);
			
			FacilityPowerAudio facilityPowerSound = null;

			GameObject fpgo = GameObject.Find( "FacilityPowerAudio" );
			// The power-down sound is optional: without a FacilityPowerAudio object or component
			// it is skipped.
			if( fpgo )
			{
				facilityPowerSound = (FacilityPowerAudio)fpgo.GetComponent(typeof(FacilityPowerAudio));
				if( facilityPowerSound )
					facilityPowerSound.PlayPowerDownSound();
			}
			
			
		}
		
		StartCoroutine(HandleEnvironmentRadiationDamage());
		StartCoroutine(HandleEnvironmentOxygenDamage());
	}
	
	public virtual IEnumerator HandleEnvironmentRadiationDamage()
	{
		for(;;)
		{
			// The nested coroutine is awaited, so this loop runs one handler at a time and checks
			// again on the next frame.
			if(!playerAttributesFeedback.IsHandlingEnvironmentRadiation())
			{
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.High));
			}

			yield return null;
		}
	}
	
	public virtual IEnumerator HandleEnvironmentOxygenDamage()
	{
		for(;;)
		{
			if(!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
			{
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
			}			
			
			yield return null;
		}
	}
	
	public virtual void Main ()
	{
	

	} 
}
