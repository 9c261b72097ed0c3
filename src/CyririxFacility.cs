/*
 * Runs the docking facility scene. Start gathers the player's components and plays a timed arrival
 * sequence. Update then drives three timers: a breathing and oxygen-damage timer, a once-a-second
 * pass, and a 1.5-second valve pass. The once-a-second pass forces a crouch, watches for the
 * departure flag and redraws the escape pod checklist. The valve pass turns three valve flags into
 * meter levels. Progress is kept as flags in GameDataManager: the lever, valve, tanks-full and
 * head flags are read here, and the tanks-full, finished and message flags are set here.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using System.Text;
using Boo.Lang.Runtime;
using TMPro;



[Serializable]
public class CyririxFacility : MonoBehaviour
{
    public AudioSource DockingSoundFX;

    public AudioSource NavigationSoundFX;

    [Space(10f)]
    public string OxygenValveKey1;

    public string OxygenValveKey2;

    public string OxygenValveKey3;

    /// <summary>
    /// Shown at 35 while valve 1's key is absent and at 0 once it is present; sets 2 and 3 work the
    /// same way with 36 and 31.
    /// </summary>
    public PowerMeter[] OxygenMeters1;

    public PowerMeter[] OxygenMeters2;

    public PowerMeter[] OxygenMeters3;

    /// <summary>
    /// Show 33 per valve key present, so 0, 33, 66 or 99.
    /// </summary>
    public PowerMeter[] StatisMeters;

    public TextMeshPro EscapePodSystemText;

    private Transform _transform;

    private GameDataManager gameDataManager;

    private Transform player;

    private Transform playerCamera;

    private PhysicsFPSWalker physicsFPSWalker;

    private PlayerInteractiveRobot playerInteractiveRobot;

    private PlayerVocalAudio playerVocalAudio;

    private PlayerAttributes playerAttributes;

    private PlayerAttributesFeedback playerAttributesFeedback;

    private PlayerManager playerManager;

    private SceneManagerHelper sceneManagerHelper;

    private VisualTransition visualTransition;

    /// <summary>
    /// Set as EndGame begins, so the once-a-second check starts the ending only once.
    /// </summary>
    private bool endingGame;

    /// <summary>
    /// Seconds since the last once-a-second pass in Update.
    /// </summary>
    private float counter;

    private float breathCounter;

    private float breathMax;

    private float oxyCount;

    /// <summary>
    /// Last docking line built by the trigger callbacks; null until the first trigger.
    /// </summary>
    private string status;

    public CyririxFacility()
    {
        // First breath comes after 3.8 s; later intervals are re-rolled in Update.
        breathMax = 3.8f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
    }

    /// <summary>
    /// Rebuilds the checklist as TextMeshPro rich text, one line per system with a red No for unmet
    /// ones. As a side effect it sets the finished flag once all three conditions hold. Update
    /// calls it every second with the lever, tanks-full and head flags.
    /// </summary>
    public virtual void UpdateEscapePodText(bool pulledLever, bool tanksFull, bool headInserted)
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append((("<color=yellow><size=125%>" + "H.E.V.N. FACILITY") + "</size></color>\n"));
        stringBuilder.Append((("Escape" + " ") + "POD" + " ") + "Systems Check:\n");
        stringBuilder.Append((("<color=red>--------------------------</color>" + "\n")));
        if (pulledLever)
            stringBuilder.Append((("Navigation" + " ") + "Systems" + " - " + "Yes" + "\n"));
        else
            stringBuilder.Append((("Navigation" + " ") + "Systems" + " - " + "<color=red>" + "No" + "</color>" + "\n"));
        if (tanksFull)
            stringBuilder.Append((("Oxygen" + " ") + "Systems" + " - " + "Yes" + "\n"));
        else
            stringBuilder.Append((("Oxygen" + " ") + "Systems" + " - " + "<color=red>" + "No" + "</color>" + "\n"));
        if (headInserted)
            stringBuilder.Append((("Main" + " ") + "Systems" + " - " + "Yes" + "\n"));
        else
            stringBuilder.Append((("Main" + " ") + "Systems" + " - " + "<color=red>" + "No" + "</color>" + "\n"));
        // All three checks must pass, and the HasPlayerDataValue test stops the flag being written
        // again on later refreshes.
        if (pulledLever)
        {
            if (tanksFull)
            {
                if (headInserted)
                    if (!gameDataManager.HasPlayerDataValue(("finished" + "_" + "cyririx" + "_" + "facility")))
                        gameDataManager.SetPlayerData(("finished" + "_" + "cyririx" + "_" + "facility"), true);
            }
        }
        stringBuilder.Append((("\n" + "<size=75%>" + "POD" + " uses H.E.V.N. systems until departure.</size>")));
        EscapePodSystemText.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Relies on Start having filled player, playerVocalAudio and the other references. Unity calls
    /// Start before the first Update, and a coroutine Start runs up to its first yield at once,
    /// after all lookups.
    /// </summary>
    public virtual void Update()
    {
        if (breathCounter > breathMax)
        {
            breathCounter = 0;
            // Breaths come 3 to 4.5 s apart; for example, a roll of 4.1 means the next breath
            // fires once breathCounter passes 4.1.
            breathMax = UnityEngine.Random.Range(3f, 4.5f);
            HealthModification healthModification;
            // Below y = -30 each breath costs 2 oxygen and a cough. Above it the player only
            // pants: exercising on rolls above 0.4 (about 60%) and exhausted otherwise.
            if (player.position.y < -30f)
            {
                healthModification = default(HealthModification);
                HealthModification oxygenDamage = healthModification;
                oxygenDamage.oxygen = -2f;
                playerAttributes.ApplyHealthModification(oxygenDamage);
                playerVocalAudio.SetCough();
            }
            else if (UnityEngine.Random.value > 0.4f)
                playerVocalAudio.SetExercising();
            else
                playerVocalAudio.SetExhausted();
        }
        breathCounter += Time.deltaTime;
        if (counter > 1f)
        {
            counter = 0;
            // Once a second, unless crouch controls are already locked or the player is prone,
            // crouching or busy, starts a crouch at the prone height modifier and locks crouch
            // controls.
            if (physicsFPSWalker.IsLockingCrouchControls() || physicsFPSWalker.IsProne() || physicsFPSWalker.IsCrouching() || physicsFPSWalker.IsBusy())
            {
            }
            else
            {
                StartCoroutine(physicsFPSWalker.Crouch(physicsFPSWalker.CrouchSpeed, physicsFPSWalker.ProneHeightModifier));
                physicsFPSWalker.SetLockCrouchControls(true);
            }
            // EndGame sets endingGame before its first yield, so the next tick cannot start a
            // second fade.
            if (!endingGame)
                if (gameDataManager.HasPlayerDataValue(("left" + "_" + "for" + "_" + "europa")))
                    StartCoroutine(EndGame());
            UpdateEscapePodText(gameDataManager.HasPlayerDataValue(("pulled" + "_" + "cyririx" + "_" + "facility" + "_" + "lever")), gameDataManager.HasPlayerDataValue(("statis" + "_" + "pod" + "_" + "tanks" + "_" + "full")), gameDataManager.HasPlayerDataValue(("mq" + "_" + "head" + "_" + "inserted")));
        }
        counter += Time.deltaTime;
        // Runs every frame but acts only on its own 1.5 s timer.
        HandleOxygenValves(Time.deltaTime);
    }

    /// <summary>
    /// Every 1.5 s of accumulated frame time, first plays the one-time navigation message if the
    /// lever has been pulled, then converts the three valve keys into meter values.
    /// </summary>
    public virtual void HandleOxygenValves(float deltaTime)
    {
        if (oxyCount > 1.5f)
        {
            if (gameDataManager.HasPlayerDataValue(("pulled" + "_" + "cyririx" + "_" + "facility" + "_" + "lever")))
            {
                if (!gameDataManager.HasPlayerDataValue(("cyririx" + "_" + "navigation" + "_" + "message")))
                {
                    StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(("OrientateTheShip")));
                    gameDataManager.SetPlayerData(("cyririx" + "_" + "navigation" + "_" + "message"), true);
                    NavigationSoundFX.Play();
                }
            }
            oxyCount = 0;
            float statisLevel = default(float);
            float oxygenLevel1 = default(float);
            float oxygenLevel2 = default(float);
            float oxygenLevel3 = default(float);
            // Each present key adds 33 to the statis total and leaves its tank at 0, while an
            // absent key leaves its tank at 35, 36 or 31. Example: keys 1 and 3 present gives
            // statis 66, tank 2 at 36, and tanks 1 and 3 at 0.
            if (gameDataManager.HasPlayerDataValue(OxygenValveKey1))
                statisLevel += 33f;
            else
                oxygenLevel1 += 35f;
            if (gameDataManager.HasPlayerDataValue(OxygenValveKey2))
                statisLevel += 33f;
            else
                oxygenLevel2 += 36f;
            if (gameDataManager.HasPlayerDataValue(OxygenValveKey3))
                statisLevel += 33f;
            else
                oxygenLevel3 += 31f;
            // Only all three keys (99) pass 90. The tanks-full flag is then set once with the
            // ShipOrientated clip, and HandleEnvironmentOxygenDamage reads that flag to choose
            // Medium oxygen.
            if (statisLevel > 90f)
                if (!gameDataManager.HasPlayerDataValue(("statis" + "_" + "pod" + "_" + "tanks" + "_" + "full")))
                {
                    StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip(("ShipOrientated")));
                    gameDataManager.SetPlayerData(("statis" + "_" + "pod" + "_" + "tanks" + "_" + "full"), true);
                }
            // Meters are rewritten on every pass, so a removed key lowers the statis reading
            // again; nothing here clears the tanks-full flag.
            int statisIndex = 0;
            PowerMeter[] statisMeters = StatisMeters;
            for (int statisCount = statisMeters.Length; statisIndex < statisCount; statisIndex++)
            {
                statisMeters[statisIndex].Value = statisLevel;
            }
            int index1 = 0;
            PowerMeter[] oxygenMeters1 = OxygenMeters1;
            for (int count1 = oxygenMeters1.Length; index1 < count1; index1++)
            {
                oxygenMeters1[index1].Value = oxygenLevel1;
            }
            int index2 = 0;
            PowerMeter[] oxygenMeters2 = OxygenMeters2;
            for (int count2 = oxygenMeters2.Length; index2 < count2; index2++)
            {
                oxygenMeters2[index2].Value = oxygenLevel2;
            }
            int index3 = 0;
            PowerMeter[] oxygenMeters3 = OxygenMeters3;
            for (int count3 = oxygenMeters3.Length; index3 < count3; index3++)
            {
                oxygenMeters3[index3].Value = oxygenLevel3;
            }
        }
        oxyCount += deltaTime;
    }

    /// <summary>
    /// Fades to black over 1 s, waits for the fade, then loads the Credits level.
    /// </summary>
    public virtual IEnumerator EndGame()
    {
        endingGame = true;
        yield return StartCoroutine(visualTransition.FadeOut(1f, true, VisualTransitionColor.Black));
        sceneManagerHelper.LoadLevel(("Credits"));
    }

    /// <summary>
    /// Waits 10 s, then until the player manager stops showing acuity or left console text, then 1
    /// s more before setting the naicstatusbrief11 flag once.
    /// </summary>
    public virtual IEnumerator ShowNarrativeScreen()
    {
        yield return new WaitForSeconds(10f);
        while (playerManager.IsShowingAcuityOrLeftConsoleText())
            yield return null;
        yield return new WaitForSeconds(1f);
        if (!gameDataManager.HasPlayerDataValue(("naicstatusbrief11")))
            gameDataManager.SetPlayerData(("naicstatusbrief11"), true);
    }

    /// <summary>
    /// Everything before the first yield happens in the first frame, including the reference
    /// lookups Update and the other coroutines depend on; the rest is a timed sequence.
    /// </summary>
    public virtual IEnumerator Start()
    {
        StartCoroutine(ShowNarrativeScreen());
        if (!gameDataManager.HasPlayerDataValue(("start" + "_" + "hevnfacility" + "_" + "music")))
            gameDataManager.SetPlayerData(("start" + "_" + "hevnfacility" + "_" + "music"), true);
        player = (Transform)GameObject.FindWithTag(("Player")).GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerCamera = (Transform)player.Find(("Neck" + "/" + "PlayerCamera")).GetComponent(typeof(Transform));
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerAttributes = playerManager.GetPlayerAttributes();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        sceneManagerHelper = playerManager.GetSceneManagerHelper();
        visualTransition = playerManager.GetVisualTransition();
        // Direction watching starts only while noticed_cyririx reads 0, so it is not repeated once
        // the facility has been noticed.
        if (gameDataManager.GetPlayerData(("noticed" + "_" + "cyririx"), 0) == 0)
            StartCoroutine(WatchPlayerDirection());
        yield return new WaitForSeconds(0.01f);
        physicsFPSWalker.UpdatePlayerAndGravity(new Vector3(0, 0, 0));
        yield return new WaitForSeconds(3f);
        // Docking sound plays about 3 s after the gravity update and the broadcast 2 s later; the
        // oxygen loop begins only after the broadcast.
        DockingSoundFX.Play();
        yield return new WaitForSeconds(2f);
        ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(("LucieDockSuccessful"), FacilityBroadcastMessageType.Speakers));
        StartCoroutine(HandleEnvironmentOxygenDamage());
    }

    /// <summary>
    /// Checks every frame. Whenever the feedback is idle, it starts a pass at Medium if the
    /// tanks-full flag is set and at None otherwise, then waits for that pass, so the level is
    /// re-chosen after each one.
    /// </summary>
    public virtual IEnumerator HandleEnvironmentOxygenDamage()
    {
        while (true)
        {
            if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
                if (gameDataManager.HasPlayerDataValue(("statis" + "_" + "pod" + "_" + "tanks" + "_" + "full")))
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
                else
                    yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.None));
            // Yields each iteration so the loop does not spin within one frame while the feedback
            // is busy.
            yield return null;
        }
    }

    /// <summary>
    /// Plain dot product of the two vectors.
    /// </summary>
    public virtual float Dot(Vector3 forward, Vector3 direction)
    {
        return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
    }

    public virtual IEnumerator WatchPlayerDirection()
    {
        while (true)
        {
            if (enabled)
            {
                // Both vectors are unit length, so the result is the cosine of the angle between
                // gaze and facility; above 0.925 means within about 22 degrees.
                Vector3 dir = (_transform.position - playerCamera.position).normalized;
                float direction = Dot(dir, playerCamera.forward);
                if (direction > 0.925f)
                {
                    // Records noticed_cyririx as 1 once and ends the loop; otherwise it checks
                    // again each second, skipping while the component is disabled.
                    if (!gameDataManager.HasPlayerDataKey(("noticed" + "_" + "cyririx")))
                        gameDataManager.SetPlayerData(("noticed" + "_" + "cyririx"), 1);
                    break;
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public virtual string GetStatus()
    {
        return status;
    }

    /// <summary>
    /// Builds a line such as "&lt;collider name&gt; docked - Refueling".
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        status = RuntimeServices.op_Addition(RuntimeServices.op_Addition(col.name, (" " + "docked" + " - ")), GetRandomStatusAction());
    }

    /// <summary>
    /// One roll sets the odds: Dropping supplies 30%, Transporting materials 30%, Refueling 20%,
    /// and Personnel shift 20% for rolls of 0.2 or below.
    /// </summary>
    public virtual string GetRandomStatusAction()
    {
        float roll = UnityEngine.Random.value;
        string result = ("Personnel" + " " + "shift");
        if (roll > 0.7f)
            result = ("Dropping" + " " + "supplies");
        else if (roll > 0.4f)
            result = ("Transporting" + " " + "materials");
        else if (roll > 0.2f)
            result = ("Refueling");
        return result;
    }

    /// <summary>
    /// Replaces the docked line with "&lt;collider name&gt; departed".
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        status = RuntimeServices.op_Addition(col.name, (" " + "departed"));
    }

    public virtual void Main()
    {
    }
}
