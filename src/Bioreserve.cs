/*
 * Runs a scripted power-down when the scene starts, then keeps applying environment oxygen effects
 * to the player. Start, a coroutine, launches the narrative wait. After two seconds it sets
 * player-data flags, zeroes the current level's total energy and saves it. One second later it
 * clears the warning flag, plays the facility power-down sound if that object exists, and starts
 * the oxygen loop. Awake must run first, because every step relies on the managers and player
 * components it caches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Bioreserve : MonoBehaviour {
	
	#region Variables
	//Public
	
	//Private
	//Components
	private Transform _transform;
	
	private ResourceManager resourceManager;
	private GameDataManager gameDataManager;
	
	private PlayerHelmet playerHelmet;
	
	private LevelResource levelResource;
	private PlayerVocalAudio playerVocalAudio;
	
	private PlayerAttributes playerAttributes;
	private PlayerAttributesFeedback playerAttributesFeedback;
	
	//Values
	private PlayerManager playerManager;
	#endregion
	#region Methods
	
	public virtual void Awake () {
		_transform = transform;
	
		gameDataManager = GameDataManager.GetInstance();
		
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		
		playerHelmet = playerManager.GetPlayerHelmet();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		
		
		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		
	}
	

	
	public virtual IEnumerator ShowNarrativeScreen() {
		// Waits ten seconds, then until no acuity or left-console text is showing, then one more
		// second, before setting the naicstatusbrief2 flag if it is absent.
		yield return new WaitForSeconds(10f);
		
		
		while(playerManager.IsShowingAcuityOrLeftConsoleText())
			yield return null;
		
		yield return new WaitForSeconds(1f);
		
		if(!gameDataManager.HasPlayerDataValue("naicstatusbrief2"))
			gameDataManager.SetPlayerData("naicstatusbrief2", true);
				
	}
	
	public virtual IEnumerator Start () {
		
		StartCoroutine(ShowNarrativeScreen());
				
		yield return new WaitForSeconds(2f);
		
		if(!gameDataManager.HasPlayerDataValue("start_bioreserve_music"))
			gameDataManager.SetPlayerData("start_bioreserve_music", true);
		
		LevelResource lr = resourceManager.GetCurrentLevelResource();
		
		
		// The warning flag stays true only across the one-second wait below, around the energy
		// reset.
		gameDataManager.SetPlayerData("facility_warning_state", true);
		
		lr.SetTotalEnergy(0);
		
		resourceManager.SaveLevelResources();
		
		yield return new WaitForSeconds(1f);
		
		
		gameDataManager.SetPlayerData("facility_warning_state", false);
		
		FacilityPowerAudio facilityPowerSound = null;
		
		GameObject fpgo = GameObject.Find("FacilityPowerAudio");
		if(fpgo) {
			facilityPowerSound = (FacilityPowerAudio)fpgo.GetComponent(typeof(FacilityPowerAudio));
			if(facilityPowerSound)
				facilityPowerSound.PlayPowerDownSound();
		}
		
		StartCoroutine(HandleEnvironmentOxygenDamage());
		
	}
	
	public virtual IEnumerator HandleEnvironmentOxygenDamage() {
		// Each frame, starts an oxygen handler only when none is running and waits for it to
		// finish; the level is Medium until the fixed_quadrant_7_bioreserve_vent flag exists, then
		// None.
		while(true) {
			
			if(!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
				if(!gameDataManager.HasPlayerDataValue("fixed_quadrant_7_bioreserve_vent"))
					yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
				else
					yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
			
			yield return null;
		}
	}

	#endregion
	#region Main
	public virtual void Main () {}
	#endregion
	
} 
