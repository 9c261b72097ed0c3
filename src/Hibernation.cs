/*
 * Sets up the opening hibernation sequence and the state that must persist with the save. Awake
 * caches the player manager, its feedback component and the resource manager before Start runs.
 * Start writes the four two-letter dial codes and the combined reboot code only when absent, and
 * launches the narrative-flag coroutine. After a delay it sets the music flag, zeroes and saves
 * the current level's energy, raises the facility warning flag for one second, and plays the
 * power-down sound. It then starts two loops that keep the radiation and oxygen handlers running
 * for the object's lifetime.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Hibernation : MonoBehaviour
{
	public float WaitToReduceEnergy = 1f;

	private Transform _transform;

	private ResourceManager resourceManager;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;
	private PlayerAttributes playerAttributes;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerInteractiveRobot playerInteractiveRobot;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerManager playerManager;
	private LevelResource levelResource;

	public virtual void Awake () 
	{
		_transform = transform;

		gameDataManager = GameDataManager.GetInstance();

		// Find the resouce manager
		resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

		// Find the player
		Transform playerTransform = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();

		// Initialises the resource manager from this Awake, before Start asks it for the current
		// level resource.
		resourceManager.InitAwake();
	}

	public virtual void GenerateCommDialCode(string pdk, int index1, int index2)
	{
		// The code is written only when the key is absent, so a value from an earlier session is
		// kept rather than regenerated. The value is the two letters for index1 and index2
		// concatenated.
		if(!gameDataManager.HasPlayerDataValue(pdk))
		{
			string L1 = KeyCodeManager.GetLetterByIndex(index1);
			string L2 = KeyCodeManager.GetLetterByIndex(index2);
			gameDataManager.SetPlayerData(pdk, L1 + L2);
		}
	}

	public virtual IEnumerator ShowNarrativeScreen()
	{
		// Waits 10 seconds, then until no acuity or left-console text is showing, then 1 more
		// second, before setting the first briefing flag.
		yield return new WaitForSeconds(10f);
		while(playerManager.IsShowingAcuityOrLeftConsoleText()) yield return null;
		yield return new WaitForSeconds(1f);

		if(!gameDataManager.HasPlayerDataValue("naicstatusbrief0")) gameDataManager.SetPlayerData("naicstatusbrief0", true);

		while(!gameDataManager.HasPlayerDataValue("opened_hibernation_clamp_doors")) yield return new WaitForSeconds(5f);
		if(!gameDataManager.HasPlayerDataValue("naicstatusbrief1")) gameDataManager.SetPlayerData("naicstatusbrief1", true);
	}

	public virtual IEnumerator Start()
	{
		GenerateCommDialCode("MainQuartersDialLeft1", 1, 2);
		GenerateCommDialCode("MainQuartersDialLeft2", 3, 4);
		GenerateCommDialCode("MainQuartersDialRight1", 5, 6);
		GenerateCommDialCode("MainQuartersDialRight2", 7, 8);
		// The reboot code is the four dial values joined in the order left1, left2, right1,
		// right2. Any missing dial contributes "--". It is stored once and never rebuilt, even if
		// a dial changes later.
		if(!gameDataManager.HasPlayerDataValue("main_quarters_reboot_code"))
			gameDataManager.SetPlayerData("main_quarters_reboot_code", gameDataManager.GetPlayerData("MainQuartersDialLeft1", "--") + gameDataManager.GetPlayerData("MainQuartersDialLeft2", "--") + gameDataManager.GetPlayerData("MainQuartersDialRight1", "--") + gameDataManager.GetPlayerData("MainQuartersDialRight2", "--"));

		StartCoroutine(ShowNarrativeScreen());

		yield return new WaitForSeconds(WaitToReduceEnergy);

		if(!gameDataManager.HasPlayerDataValue("start_hibernation_music")) gameDataManager.SetPlayerData("start_hibernation_music", true);

		LevelResource lr = resourceManager.GetCurrentLevelResource();

		// Set the state of the power and facility before change
		gameDataManager.SetPlayerData("facility_warning_state", true);
		
		// Energy is zeroed and then saved right away, so the powered-down state persists into
		// saved level data.
		lr.SetTotalEnergy(0);
		resourceManager.SaveLevelResources();

		yield return new WaitForSeconds(1f);
		
		// The warning flag is only raised for the one-second wait, so it acts as a pulse rather
		// than a lasting state.
		gameDataManager.SetPlayerData("facility_warning_state", false);

		// Make sure the state of the facility in terms of sound is accurate
		// Find the facility power audio
		FacilityPowerAudio facilityPowerSound = null;
		// If the object is not found by name, or it lacks the component, the sound is skipped
		// without error.
		GameObject fpgo = GameObject.Find("FacilityPowerAudio");
		if(fpgo)
		{
			facilityPowerSound = (FacilityPowerAudio) fpgo.GetComponent(typeof(FacilityPowerAudio));
			if(facilityPowerSound) facilityPowerSound.PlayPowerDownSound();
		}

		StartCoroutine(HandleEnvironmentRadiationDamage());
		StartCoroutine(HandleEnvironmentOxygenDamage());
	}
	
	public virtual IEnumerator HandleEnvironmentRadiationDamage()
	{
		while(true)
		{
			// The None-level handler runs only when one is not already active, and the loop waits
			// for it to finish. The yield null stops the loop from spinning within one frame while
			// a handler is already running.
			if(!playerAttributesFeedback.IsHandlingEnvironmentRadiation()) yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.None));
			yield return null;
		}
	}
	
	public virtual IEnumerator HandleEnvironmentOxygenDamage()
	{
		while(true)
		{
			if(!playerAttributesFeedback.IsHandlingEnvironmentOxygen()) yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
			yield return null;
		}
	}
}
