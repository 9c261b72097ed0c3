/*
 * Drives a lab scene's opening sequence and its ongoing hazards. Awake finds the player's
 * components by tag. Start launches the narrative coroutine and fills the dialogue answers, then
 * after short delays sets music and warning flags, zeroes and saves the level's energy, plays a
 * power-down sound and starts two endless hazard coroutines. Update re-reads eight collected key
 * values into the dialogue's answers at intervals and sets milestone flags.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class Lab1 : MonoBehaviour {
	public string ReduceHelmetFilterPrerequisitePDK;
	public bool ReduceHelmetFilter = false;
	public bool ReduceOxygen = false;
	public CompanionBotOnNavMesh[] SecurityBots;

	public PlayerDialogueZone PlayerEdnaDialogue;

	private Transform _transform;

	private Transform player;
	private GameDataManager gameDataManager;
	private PlayerHelmet playerHelmet;
	private PlayerAttributes playerAttributes;

	private ResourceManager resourceManager;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private PlayerManager playerManager;
	private float counter = 0;

	public void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// Needs objects tagged PlayerDataManager and Player; if either is missing, FindWithTag
		// returns null and this line or the next throws.
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
	}

	public IEnumerator ShowNarrativeScreen() 
	{
		// Waits 10 s, then until acuity and console text are hidden, then 1 s more.
		yield return new WaitForSeconds(10);
		
		while(playerManager.IsShowingAcuityOrLeftConsoleText()) {
			yield return null;
		}

		yield return new WaitForSeconds(1);

		// if previously unset, set as narrative/status readout will not have been shown.
		if (!gameDataManager.HasPlayerDataValue("naicstatusbrief8")) gameDataManager.SetPlayerData("naicstatusbrief8", true);
	}

	public IEnumerator Start() 
	{
		StartCoroutine(ShowNarrativeScreen());
		UpdatePlayerDialogueZone();
		yield return new WaitForSeconds(2);

		// Set only when absent, so a later value stored under this key is not overwritten.
		if (!gameDataManager.HasPlayerDataValue("start_laboratory_music")) gameDataManager.SetPlayerData("start_laboratory_music", true);

		LevelResource lr = resourceManager.GetCurrentLevelResource();

		// The warning state is true for about one second, until it is cleared after the next wait.
		gameDataManager.SetPlayerData("facility_warning_state", true);
		
		// The level's energy is zeroed and saved every time this scene starts.
		lr.SetTotalEnergy(0);
		resourceManager.SaveLevelResources();

		yield return new WaitForSeconds(1);

		gameDataManager.SetPlayerData("facility_warning_state", false);

		FacilityPowerAudio facilityPowerSound = null;
    
		GameObject fpgo = GameObject.Find("FacilityPowerAudio");
		
		// The sound is optional; a missing object or component just skips it.
		if (fpgo) {
			facilityPowerSound = (FacilityPowerAudio)fpgo.GetComponent(typeof(FacilityPowerAudio));
			if (facilityPowerSound) facilityPowerSound.PlayPowerDownSound();
		}

		StartCoroutine(HandleEnvironmentRadiationDamage());
		StartCoroutine(HandleEnvironmentOxygenDamage());

	}

	public IEnumerator HandleEnvironmentRadiationDamage()
	{
		// Runs for the component's lifetime; yielding on the nested coroutine waits out one
		// feedback episode, and yield null limits the check to once per frame.
		for (;;) {
			if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation()) {
				// Radiation applies only below world height -27.
				if (player.position.y < -27) {
					yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.Medium));
				}
			}

			yield return null;
		}
	}

	public IEnumerator HandleEnvironmentOxygenDamage()
	{
		for (;;) {
			// Oxygen loss applies whenever the helmet reports the player is not indoors.
			if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen() && !playerHelmet.IsIndoors()) {
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
			}

			yield return null;
		}
	}

	public void UpdatePlayerDialogueZone() 
	{
		// Slot i of Answer takes the value of key i, so Answer needs at least eight elements.
		string[] datafilestrings = new string[] {
		// Encryption Keys
		"NAIC29_Key1_Value", "NAIC29_Key2_Value", "NAIC29_Key3_Value", "NAIC29_Key4_Value", "NAIC29_Key5_Value", "NAIC29_Key6_Value", "NAIC29_Key7_Value", "NAIC29_Key8_Value"
		};

		int encryption_keys_collected = 0;
		for (int i = 0; i < datafilestrings.Length; i++) {
			if (gameDataManager.HasPlayerDataValue(datafilestrings[i])) {
				PlayerEdnaDialogue.Answer[i] = gameDataManager.GetPlayerData(datafilestrings[i], string.Empty);
				encryption_keys_collected++;
			} else {
				PlayerEdnaDialogue.Answer[i] = string.Empty;
			}
		}

		// With 8 keys both flags are set; with 7, only the second, since 7 > 6 but 7 != 8.
		if (encryption_keys_collected == datafilestrings.Length && !gameDataManager.HasPlayerDataValue("seb_retrieved_all_data_packets")) gameDataManager.SetPlayerData("seb_retrieved_all_data_packets", true);
		if (encryption_keys_collected > (datafilestrings.Length - 2) && !gameDataManager.HasPlayerDataValue("seb_retrieved_7_data_packets")) gameDataManager.SetPlayerData("seb_retrieved_7_data_packets", true);
 	}

 	public void Update()
 	{
 		// The reset happens on the first frame after the counter passes 5.5, so the real interval
 		// runs over by up to one frame's delta.
 		if (counter > 5.5f) { // call these methods every 5 and a half seconds
			counter = 0;
 			UpdatePlayerDialogueZone();
 		}

 		counter += Time.deltaTime;
 	}

}
