/*
 * Sets up level state two seconds after load, then applies environmental hazards based on the
 * player's position. Start sets the music flag once and, while the restored-power flag is absent,
 * raises the facility warning for one second, zeroes the level's energy, saves it and plays the
 * power-down sound if that object exists. It then launches two endless coroutines that request
 * Medium radiation and oxygen below x = 115 and None elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EmptyTest : MonoBehaviour
{
    private Transform _transform;
    private ResourceManager resourceManager;
    private GameDataManager gameDataManager;
    private PlayerHelmet playerHelmet;
	private PlayerAttributes playerAttributes;
	private PlayerAttributesFeedback playerAttributesFeedback;
    private Transform player;
	private LevelResource levelResource;
	private PlayerInteractiveRobot playerInteractiveRobot;

    public void Awake()
    {
        _transform = transform;

		gameDataManager = GameDataManager.GetInstance();

		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
	    PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
	    playerHelmet = playerManager.GetPlayerHelmet();
	    playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();

		playerAttributes = playerManager.GetPlayerAttributes();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
    }

    public IEnumerator Start()
    {
	    yield return new WaitForSeconds(2);

		// Written only once, so a later change to this value is not overwritten.
		if (!gameDataManager.HasPlayerDataValue("start_emptytest_music"))
			gameDataManager.SetPlayerData("start_emptytest_music", true);
		
		// Runs on every load until restored_emptytest_power is set, so energy is zeroed again on
		// each visit before then.
		if (!gameDataManager.HasPlayerDataValue("restored_emptytest_power"))
	    {
		    LevelResource lr = resourceManager.GetCurrentLevelResource();
		    gameDataManager.SetPlayerData("facility_warning_state", true);
		    // Energy is zeroed before SaveLevelResources so the stored resources match.
		    lr.SetTotalEnergy(0);
		    resourceManager.SaveLevelResources();

		    yield return new WaitForSeconds(1);

		    gameDataManager.SetPlayerData("facility_warning_state", false);

            FacilityPowerAudio facilityPowerSound = null;
            GameObject fpgo = GameObject.Find("FacilityPowerAudio");
            if (fpgo)
            {
                facilityPowerSound = (FacilityPowerAudio)fpgo.GetComponent(typeof(FacilityPowerAudio));
                if (facilityPowerSound)
                    facilityPowerSound.PlayPowerDownSound();
            }
	    }
		StartCoroutine(HandleEnvironmentRadiationDamage());
        StartCoroutine(HandleEnvironmentOxygenDamage());
	}

	public IEnumerator HandleEnvironmentRadiationDamage()
    {
        // Starts a radiation pass only while the feedback component is idle and waits for it.
        // Example: at x = 100 it requests Medium; at x = 115 or more, None.
        while (true)
        {
            if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation())
            {
                if (player.position.x < 115)
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.Medium));
            	else yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.None));
            }
            // Yields a frame so the loop returns control even when a pass is already running.
            yield return null;
        }
    }

    public IEnumerator HandleEnvironmentOxygenDamage()
    {
        while (true)
        {
            // The else pairs with the inner position test, so this mirrors the radiation loop.
            if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
                if (player.position.x < 115)
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
                else yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
            yield return null;
        }
    }
}
