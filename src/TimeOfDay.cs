/*
 * Runs a timed cycle between a clear and a storm weather profile on an Azure sky controller, and
 * stores the clock, storm timer, storm flag and last profile through GameDataManager so a reloaded
 * scene picks up where it left off. Awake caches the data manager and the player's components.
 * Start restores the saved state, applies a fast start-up profile, waits, then switches to the
 * saved profile. Update saves every few seconds and flips between clear and storm once the phase
 * timer runs out. When a storm begins, a coroutine has the player's robot play a warning clip once
 * it is free.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AzureSky;

[System.Serializable]
public class TimeOfDay : MonoBehaviour {

    /// <summary>
    /// Seconds of clear weather between storms; Awake and Start copy it into timeBetweenStorms,
    /// which Update checks.
    /// </summary>
    public float TimeBetweenStorms = 120f;

    [Tooltip("How long a storm should last")]
    public float StormDuration = 60f;

    /// <summary>
    /// Weather profile numbers passed to SetNewWeatherProfile and compared against
    /// GetWeatherNumber.
    /// </summary>
    public int ClearProfile = 1;
    public int StormProfile = 2;

    [Tooltip("The clear profile to use when loading a scene, should happen really fast")]
    public int ClearSceneStartProfile = 3;

    [Tooltip("The clear profile to use when loading a scene, should happen really fast")]
    public int StormSceneStartProfile = 4;

    [Tooltip("The time it takes to transition from the fast weather profile to the real one")]
    public float SceneStartWeatherTransitionWait = 1.5f;
    public InteractiveRobot InteractiveBot;

    private Transform _transform = null;
    private GameDataManager gameDataManager = null;
    private PlayerInteractiveRobot playerInteractiveRobot = null;

    public AzureSkyController SkyController = null;
    private PlayerAttributesFeedback playerAttributesFeedback = null;

    /// <summary>
    /// Seconds spent in the current phase; compared against timeBetweenStorms, which holds
    /// StormDuration during a storm and TimeBetweenStorms otherwise.
    /// </summary>
    private float stormCounter = 0f;
    private bool inStorm = false;
    /// <summary>
    /// Throttles saving in Update to about once every five seconds.
    /// </summary>
    private float counter = 0f;
    private float timeBetweenStorms = 0f;

    /// <summary>
    /// Set while LetMQMentionStorm runs, so a second warning coroutine is not started on top of it.
    /// </summary>
    private bool isMentioningStorm = false;

    public virtual void Awake() {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        timeBetweenStorms = TimeBetweenStorms;

        // Needs an object tagged Player that has a PlayerManager, or the lookups fail here.
        Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager pm = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerAttributesFeedback = pm.GetPlayerAttributesFeedback();
        playerInteractiveRobot = pm.GetPlayerInteractiveRobot();
    }

    public virtual bool InStorm() {
        // Also reports a storm when the sky is on either storm profile, so the fast start-up storm
        // profile counts too.
        return inStorm || SkyController.GetWeatherNumber() == StormProfile || SkyController.GetWeatherNumber() == StormSceneStartProfile;
    }

    public virtual IEnumerator Start() {
        SkyController.timeOfDay.GotoDate(1, 1, 2018);
        // Load the last time we were at so we don't go through the whole day when the scene first loads
        if(gameDataManager.HasPlayerDataValue("sky_controller_timeline")) {
            Vector2 _time = new Vector2();
            // The time is stored as a Vector3, and its x and y are cut to ints for GotoTime, so a
            // saved (6.9, 30.4) becomes (6, 30).
            _time = (Vector2)gameDataManager.GetPlayerData("sky_controller_timeline", (Vector3)new Vector2(6f, 30f));
            Debug.Log("TimeOfDay: loading timeline value " + _time);
            SkyController.timeOfDay.GotoTime((int)_time.x, (int)_time.y);
        }
        stormCounter = gameDataManager.GetPlayerData("sky_controller_storm_counter", stormCounter);
        inStorm = gameDataManager.GetPlayerData("sky_controller_in_storm", inStorm);
        // Restores the phase length that matches the saved flag, so a storm that was running keeps
        // StormDuration as its limit.
        timeBetweenStorms = inStorm ? StormDuration : TimeBetweenStorms;
        // If the saved profile is neither ClearProfile nor StormProfile, no fast profile is
        // applied and only the line after the wait sets it.
        int startProfile = gameDataManager.GetPlayerData("sky_controller_last_profile", ClearProfile);
        // Make sure to skip any weather delay to see the last known actual weather profile
        if (startProfile == ClearProfile) SkyController.SetNewWeatherProfile(ClearSceneStartProfile);
        else if (startProfile == StormProfile) SkyController.SetNewWeatherProfile(StormSceneStartProfile);
        // Scaled-time wait, so the start-up profile stays for SceneStartWeatherTransitionWait game
        // seconds before the real one is applied.
        yield return new WaitForSeconds(SceneStartWeatherTransitionWait);
        SkyController.SetNewWeatherProfile(startProfile);
    }

    public virtual void Update() {
        // The storm flag is not saved here; it is written only when it flips.
        if (counter > 5f) {
            counter = 0;
            Vector2 _time = SkyController.timeOfDay.GetTime();
            gameDataManager.SetPlayerData("sky_controller_timeline", (Vector3)_time);
            gameDataManager.SetPlayerData("sky_controller_storm_counter", stormCounter);
            gameDataManager.SetPlayerData("sky_controller_last_profile", SkyController.GetWeatherNumber());
        }
        counter += Time.deltaTime;

        // Editor-only shortcut: a phase length of zero makes the next frame flip the weather, as
        // long as no blend is running.
        if (PlayerManager.IsEditor && Input.GetKeyDown(KeyCode.Semicolon)) timeBetweenStorms = 0;

        // While the sky is still blending, the flip waits and stormCounter keeps growing; it is
        // reset to zero only when the flip happens.
        if (stormCounter > timeBetweenStorms && !SkyController.IsBlendingWeathers()) {
            stormCounter = 0;
            inStorm = !inStorm;
            gameDataManager.SetPlayerData("sky_controller_in_storm", inStorm);
            Debug.Log("TimeOfDay: in storm " + inStorm);
            if (inStorm) {
                if (!isMentioningStorm) StartCoroutine(LetMQMentionStorm());
                timeBetweenStorms = StormDuration;
                SkyController.SetNewWeatherProfile(StormProfile);
            } else {
                timeBetweenStorms = TimeBetweenStorms;
                SkyController.SetNewWeatherProfile(ClearProfile);
            }
        }
        stormCounter += Time.deltaTime;
    }

    /// <summary>
    /// Waits until the player's robot is idle, then plays the storm warning clip with
    /// InteractiveBot passed along, and clears the flag afterwards.
    /// </summary>
    public virtual IEnumerator LetMQMentionStorm() {
        isMentioningStorm = true;
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotBusy());
        yield return StartCoroutine(playerInteractiveRobot.PlayAudioClip("IonStormApproaching", InteractiveBot));
        isMentioningStorm = false;
    }
}
