/*
 * Runs the same scripted opening as Storage1 for another level, without the water toggle. Start
 * fires a parallel narrative coroutine, zeroes and saves the level energy under a one-second
 * warning flag, plays an optional power-down sound and then starts two endless per-frame hazard
 * loops that use x = -47 as their boundary.
 */
using System.Collections;
using UnityEngine;


public class Storage2 : MonoBehaviour
{
    private Transform _transform;

    private ResourceManager resourceManager;
    private GameDataManager gameDataManager;
    private Transform player;
    private PlayerHelmet playerHelmet;
    private PlayerAttributesFeedback playerAttributesFeedback;
    private PlayerManager playerManager;
    private LevelResource levelResource;


    public void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerHelmet = playerManager.GetPlayerHelmet();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
    }

    public IEnumerator ShowNarrativeScreen()
    {
        // Ten seconds pass, then the coroutine waits frame by frame until no acuity or left
        // console text shows, then one more second; an existing flag value is never overwritten.
        yield return new WaitForSeconds(10f);

        while (playerManager.IsShowingAcuityOrLeftConsoleText())
            yield return null;

        yield return new WaitForSeconds(1f);

        if (!gameDataManager.HasPlayerDataValue("naicstatusbrief5"))
            gameDataManager.SetPlayerData("naicstatusbrief5", true);
    }

    public IEnumerator Start()
    {
        StartCoroutine(ShowNarrativeScreen());

        if (!gameDataManager.HasPlayerDataValue("start_storage2_music"))
            gameDataManager.SetPlayerData("start_storage2_music", true);
        yield return new WaitForSeconds(2f);

        // Runs two seconds after Start begins, while the narrative coroutine is still waiting.
        LevelResource lr = resourceManager.GetCurrentLevelResource();
        gameDataManager.SetPlayerData("facility_warning_state", true);
        lr.SetTotalEnergy((float)0);
        resourceManager.SaveLevelResources();
        yield return new WaitForSeconds(1f);

        gameDataManager.SetPlayerData("facility_warning_state", false);

        // Nothing plays when no object named FacilityPowerAudio exists or it has no
        // FacilityPowerAudio component.
        FacilityPowerAudio facilityPowerSound = null;
        GameObject fpgo = GameObject.Find("FacilityPowerAudio");
        if (fpgo)
        {
            facilityPowerSound = (FacilityPowerAudio)fpgo.GetComponent(typeof(FacilityPowerAudio));
            if (facilityPowerSound)
                facilityPowerSound.PlayPowerDownSound();
        }

        StartCoroutine(HandleEnvironmentRadiationDamage());
        StartCoroutine(HandleEnvironmentOxygenDamage());
    }

    public IEnumerator HandleEnvironmentRadiationDamage()
    {
        while (true)
        {
            // A new high radiation effect begins only when none is running and x < -47, and it is
            // awaited before the next check.
            if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation() && player.position.x < -47)
                yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.High));
            yield return null;
        }
    }

    public IEnumerator HandleEnvironmentOxygenDamage()
    {
        while (true)
        {
            // The else pairs with the inner if, so x = -50 yields Medium oxygen and x = -40 yields
            // None whenever no oxygen effect is running.
            if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
                if (player.position.x < -47)
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
                else
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
            yield return null;
        }
    }
}
