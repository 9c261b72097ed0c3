/*
 * Runs this level's scripted opening and its environment hazards. Awake caches the data singleton,
 * the resource manager and the player's components. Start then zeroes and saves the level energy
 * while briefly raising a warning flag, plays a power-down sound and launches endless per-frame
 * radiation and oxygen loops keyed to the player's x position. Update shows or hides Water against
 * the camera height.
 */
using System.Collections;
using UnityEngine;


public class Storage1 : MonoBehaviour
{
    [Tooltip("Disable water if player is below this")]
    public Transform Water;

    private Transform _transform;


    private ResourceManager resourceManager;
    private GameDataManager gameDataManager;
    private Transform player;
    private Transform playerCameraTransform;
    private PlayerHelmet playerHelmet;
    private PlayerAttributesFeedback playerAttributesFeedback;
    private PlayerManager playerManager;
    private LevelResource levelResource;
    /// <summary>
    /// Seconds since the last water check; it is reset to zero whenever the check runs.
    /// </summary>
    private float counter;


    public void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerCameraTransform = playerManager.GetPlayerCameraTransform();
        playerHelmet = playerManager.GetPlayerHelmet();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
    }

    public void Update()
    {
        // Limits the water check to roughly ten times a second: with a steady deltaTime of 0.03
        // the counter is 0.12 after four frames, so the fifth Update runs the check.
        if (counter > 0.1f)
        {
            counter = 0;
            // Uses the camera's height, not the player's, and calls SetActive only when the state
            // would change.
            if (playerCameraTransform.position.y < Water.position.y)
            {
                if (Water.gameObject.activeInHierarchy)
                    Water.gameObject.SetActive(false);
            }
            else if (!Water.gameObject.activeInHierarchy)
                Water.gameObject.SetActive(true);
        }

        counter += Time.deltaTime;
    }

    public IEnumerator ShowNarrativeScreen()
    {
        // Waits ten seconds, then frame by frame while acuity or left console text shows, then one
        // more second; the flag is written only if absent.
        yield return new WaitForSeconds(10f);

        while (playerManager.IsShowingAcuityOrLeftConsoleText())
            yield return null;

        yield return new WaitForSeconds(1f);

        if (!gameDataManager.HasPlayerDataValue("naicstatusbrief6"))
            gameDataManager.SetPlayerData("naicstatusbrief6", true);
    }

    public IEnumerator Start()
    {
        StartCoroutine(ShowNarrativeScreen());

        if (!gameDataManager.HasPlayerDataValue("start_storage1_music"))
            gameDataManager.SetPlayerData("start_storage1_music", true);
        yield return new WaitForSeconds(2f);

        // The warning flag stays true for one second while the current level's total energy is
        // zeroed and saved.
        LevelResource lr = resourceManager.GetCurrentLevelResource();
        gameDataManager.SetPlayerData("facility_warning_state", true);
        lr.SetTotalEnergy((float)0);
        resourceManager.SaveLevelResources();
        yield return new WaitForSeconds(1f);

        gameDataManager.SetPlayerData("facility_warning_state", false);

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
            // Starts high radiation only when none is running and x < -45, awaiting it before
            // rechecking; yield null keeps one frame between checks.
            if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation() && player.position.x < -45)
                yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.High));
            yield return null;
        }
    }

    public IEnumerator HandleEnvironmentOxygenDamage()
    {
        while (true)
        {
            // The else binds to the inner if: with no oxygen effect running, x = -50 starts Medium
            // and x = -40 starts None.
            if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
                if (player.position.x < -45)
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
                else
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
            yield return null;
        }
    }
}
