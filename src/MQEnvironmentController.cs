/*
 * Runs scripted environment events. Every 1.28 seconds or so it scans the configured
 * MQEnvironmentEvent list, and each event that is not yet completed and whose trigger player-data
 * key is set fires its effects once: facility power audio, culling, standard and animated doors,
 * vent smoke, light flicker, and lights on or off. Completion is saved as a player-data flag made
 * from the trigger key plus a suffix, and Start reads that flag back so a completed event is not
 * replayed after a reload. Awake resolves the data manager, power audio and narrative key manager
 * that later calls depend on. In the editor, the backslash key steps through a test cycle that
 * applies effects to every matching object in the scene.
 */
using Boo.Lang.Runtime;

[System.Serializable]
public class MQEnvironmentController : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Set in the inspector and checked in array order. Each event holds a trigger key, audio flags
    /// and arrays of target objects.
    /// </summary>
    public MQEnvironmentEvent[] MQEnvironmentEvents;
    private UnityEngine.Transform _transform;
    private FacilityPowerAudio facilityPowerAudio;
    private GameDataManager gameDataManager;
    private NarrativePlayerDataKeyManager narrativePlayerDataKeyManager;
    public UnityEngine.AudioClip[] MorseCodeClips;
    /// <summary>
    /// Step of the editor test cycle that TestEffects switches on. It is advanced after each
    /// backslash press.
    /// </summary>
    private int index;
    /// <summary>
    /// Seconds gathered since the last trigger check. It is reset to 0 once it goes past 1.28.
    /// </summary>
    private float counter;
    public void Awake()
    {
        _transform = this.transform;
        gameDataManager = GameDataManager.GetInstance();
        // These lookups by name and by tag run once, here, so the objects must already exist when
        // this component wakes.
        facilityPowerAudio = (FacilityPowerAudio)UnityEngine.GameObject.Find("FacilityPowerAudio").GetComponent(typeof(FacilityPowerAudio));
        // The tagged object's Transform is fetched only to reach the NarrativePlayerDataKeyManager
        // on the same object.
        UnityEngine.Transform playerDataManager = (UnityEngine.Transform)UnityEngine.GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(UnityEngine.Transform));
        narrativePlayerDataKeyManager = (NarrativePlayerDataKeyManager)playerDataManager.GetComponent(typeof(NarrativePlayerDataKeyManager));
    }
    public void Start()
    {
        if (MQEnvironmentEvents != null && MQEnvironmentEvents.Length > 0)
        {
            var env = default(MQEnvironmentEvent);
            int i = 0;
            MQEnvironmentEvent[] tmp0 = MQEnvironmentEvents;
            int tmp1 = tmp0.Length;
            for (; i < tmp1; i++)
            {
                env = tmp0[i];
                // Rebuilds the saved completion key, so trigger key "door_a" gives
                // "door_a_mqee_commpleted". It marks the event done without replaying its effects.
                if (gameDataManager.GetPlayerData(RuntimeServices.op_Addition(env.onTriggerPDK, "_mqee_commpleted"), false))
                {
                    env.SetCompleted();
                }
            }
        }
    }
    public void Update()
    {
        // Editor-only debug hook: each backslash press runs the current test step and then moves
        // on to the next one.
        if (PlayerManager.IsEditor && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Backslash))
        {
            TestEffects();
            index++;
        }
        // The check runs on the first frame where counter exceeds 1.28, so the interval is 1.28
        // seconds plus at most one frame. That frame's deltaTime is added after the reset and
        // counts toward the next interval.
        if (!(counter <= 1.28f))
        {
            counter = 0;
            CheckTriggerPDKs();
        }
        counter += UnityEngine.Time.deltaTime;
    }
    public virtual void CheckTriggerPDKs()
    {
        CullingDoorHandler[] cullingDoorHandlers;
        int i;
        int tmp2;
        StandardDoor[] standardDoors;
        int m;
        int tmp4;
        WallVent[] wallVents;
        int j;
        int tmp3;
        var env = default(MQEnvironmentEvent);
        var cullingDoorHandler = default(CullingDoorHandler);
        var animate_door = default(Animate_door);
        var standardDoor = default(StandardDoor);
        var standardDoor2 = default(StandardDoor);
        var wallVent = default(WallVent);
        var wallVent2 = default(WallVent);
        var shadowRenderCheck = default(ShadowRenderCheck);
        var shadowRenderCheck2 = default(ShadowRenderCheck);
        var shadowRenderCheck3 = default(ShadowRenderCheck);
        if (MQEnvironmentEvents != null && MQEnvironmentEvents.Length > 0)
        {
            int k = 0;
            MQEnvironmentEvent[] tmp = MQEnvironmentEvents;
            int l = tmp.Length;
            for (; k < l; k++)
            {
                env = tmp[k];
                // Completed events are skipped, so an event's effects run at most once per
                // completion flag. An unset trigger key reads as false.
                if (!env.IsCompleted() && gameDataManager.GetPlayerData(env.onTriggerPDK, false))
                {
                    // Both audio flags may be set at once. In that case the power-up sound is
                    // requested before the power-down sound.
                    if (env.powerUpFacilityAudio)
                    {
                        facilityPowerAudio.PlayPowerUpSound();
                    }
                    if (env.powerDownFacilityAudio)
                    {
                        facilityPowerAudio.PlayPowerDownSound();
                    }
                    if (env.openDoor != null && env.openDoor.Length > 0)
                    {
                        i = 0;
                        cullingDoorHandlers = env.openDoor;
                        tmp2 = cullingDoorHandlers.Length;
                        for (; i < tmp2; i++)
                        {
                            cullingDoorHandler = cullingDoorHandlers[i];
                            // The coroutines are started and not awaited, so all doors in one
                            // event begin moving together and the loop goes straight on to the
                            // next effect type.
                            StartCoroutine(OpenDoor(cullingDoorHandler));
                        }
                    }
                    if (env.lockDoor != null && env.lockDoor.Length > 0)
                    {
                        i = 0;
                        cullingDoorHandlers = env.lockDoor;
                        tmp2 = cullingDoorHandlers.Length;
                        for (; i < tmp2; i++)
                        {
                            cullingDoorHandler = cullingDoorHandlers[i];
                            StartCoroutine(LockDoor(cullingDoorHandler));
                        }
                    }
                    if (env.moveAnimateDoor != null && env.moveAnimateDoor.Length > 0)
                    {
                        i = 0;
                        var tmp5 = env.moveAnimateDoor;
                        int tmp6 = tmp5.Length;
                        for (; i < tmp6; i++)
                        {
                            animate_door = tmp5[i];
                            StartCoroutine(MoveAnimateDoor(animate_door));
                        }
                    }
                    if (env.openStandardDoor != null && env.openStandardDoor.Length > 0)
                    {
                        m = 0;
                        standardDoors = env.openStandardDoor;
                        tmp4 = standardDoors.Length;
                        for (; m < tmp4; m++)
                        {
                            standardDoor = standardDoors[m];
                            StartCoroutine(OpenStandardDoor(standardDoor));
                        }
                    }
                    if (env.closeStandardDoor != null && env.closeStandardDoor.Length > 0)
                    {
                        m = 0;
                        standardDoors = env.closeStandardDoor;
                        tmp4 = standardDoors.Length;
                        for (; m < tmp4; m++)
                        {
                            standardDoor2 = standardDoors[m];
                            StartCoroutine(CloseStandardDoor(standardDoor2));
                        }
                    }
                    if (env.turnOnVentSmoke != null && env.turnOnVentSmoke.Length > 0)
                    {
                        j = 0;
                        wallVents = env.turnOnVentSmoke;
                        tmp3 = wallVents.Length;
                        for (; j < tmp3; j++)
                        {
                            wallVent = wallVents[j];
                            // Vent smoke and the light on/off changes are direct calls, not
                            // coroutines, so they take effect within this check.
                            SmokeVent(wallVent);
                        }
                    }
                    if (env.turnOffVentSmoke != null && env.turnOffVentSmoke.Length > 0)
                    {
                        j = 0;
                        var tmp7 = env.turnOffVentSmoke;
                        int tmp8 = tmp7.Length;
                        for (; j < tmp8; j++)
                        {
                            wallVent2 = tmp7[j];
                            UnsmokeVent(wallVent2);
                        }
                    }
                    if (env.flickerLight != null && env.flickerLight.Length > 0)
                    {
                        var tmp9 = env.flickerLight;
                        int tmp10 = tmp9.Length;
                        for (var tmp11 = 0; tmp11 < tmp10; tmp11++)
                        {
                            shadowRenderCheck = tmp9[tmp11];
                            // Each light flickers for its own random length of time, between 2.6
                            // and 3.7 seconds.
                            StartCoroutine(FlickerLight(shadowRenderCheck));
                        }
                    }
                    if (env.turnOffLight != null && env.turnOffLight.Length > 0)
                    {
                        var tmp12 = env.turnOffLight;
                        int tmp13 = tmp12.Length;
                        for (var tmp14 = 0; tmp14 < tmp13; tmp14++)
                        {
                            shadowRenderCheck2 = tmp12[tmp14];
                            TurnOffLight(shadowRenderCheck2);
                        }
                    }
                    if (env.turnOnLight != null && env.turnOnLight.Length > 0)
                    {
                        var tmp15 = env.turnOnLight;
                        int tmp16 = tmp15.Length;
                        for (var tmp17 = 0; tmp17 < tmp16; tmp17++)
                        {
                            shadowRenderCheck3 = tmp15[tmp17];
                            TurnOnLight(shadowRenderCheck3);
                        }
                    }
                    // The event is marked completed in memory and in saved player data only after
                    // all its effects have been started. The saved flag is what Start reads on the
                    // next load.
                    env.SetCompleted();
                    gameDataManager.SetPlayerData(RuntimeServices.op_Addition(env.onTriggerPDK, "_mqee_commpleted"), true);
                }
            }
        }
    }
    /// <summary>
    /// Opens a culling door, waits a random 1 to 2 seconds, then closes and locks it. Each step
    /// waits for the previous coroutine to finish.
    /// </summary>
    public virtual System.Collections.IEnumerator HandleCullingDoors(CullingDoorHandler cdh)
    {
        yield return StartCoroutine(OpenDoor(cdh));
        yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
        yield return StartCoroutine(LockDoor(cdh));
    }

    /// <summary>
    /// Same open, pause, close sequence for a standard door, with a random 1 to 2 second pause.
    /// </summary>
    public virtual System.Collections.IEnumerator HandleStandardDoor(StandardDoor sd)
    {
        yield return StartCoroutine(OpenStandardDoor(sd));
        yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
        yield return StartCoroutine(CloseStandardDoor(sd));
    }

    /// <summary>
    /// Smoke shows for a fixed 5 seconds before the vent goes back to plain air.
    /// </summary>
    public virtual System.Collections.IEnumerator HandleWallVents(WallVent wv)
    {
        SmokeVent(wv);
        yield return new UnityEngine.WaitForSeconds(5f);
        UnsmokeVent(wv);
    }
    /// <summary>
    /// Runs the same move twice, with a random 1 to 2 second pause between the two moves.
    /// </summary>
    public virtual System.Collections.IEnumerator HandleAnimateDoor(Animate_door ad)
    {
        yield return StartCoroutine(MoveAnimateDoor(ad));
        yield return new UnityEngine.WaitForSeconds(UnityEngine.Random.Range(1f, 2f));
        yield return StartCoroutine(MoveAnimateDoor(ad));
    }
    /// <summary>
    /// Runs TestEffects for steps 0 through 6 in one call, which leaves index at 7.
    /// </summary>
    public virtual void DoEverythingAtOnce()
    {
        var i = default(int);
        for (i = 0; i < 7; i++)
        {
            TestEffects();
            index++;
        }
    }
    public virtual void TestEffects()
    {
        // This key is set on every call, so any configured event that uses it as its trigger fires
        // at the next periodic check.
        gameDataManager.SetPlayerData("mq_environment_turn_1", true);
        // Steps: 0 culling doors, 1 lights, 2 speakers, 3 standard doors, 4 vents, 5 animated
        // doors. Steps 6 and 7 do nothing, and any other value resets to 0 and runs every step at
        // once.
        int val = index;
        if (val == 0)
        {
            var cullingDoorHandlers = (object)UnityEngine.Object.FindObjectsOfType(typeof(CullingDoorHandler)) as CullingDoorHandler[];
            int i = 0;
            CullingDoorHandler[] tmp = cullingDoorHandlers;
            int tmp0 = tmp.Length;
            for (; i < tmp0; i++)
            {
                CullingDoorHandler cullingDoorHandler = tmp[i];
                // Only enabled culling doors that have no scene to load and have power startup
                // audio assigned are cycled.
                if ((bool)cullingDoorHandler && cullingDoorHandler.enabled && string.IsNullOrEmpty(cullingDoorHandler.LoadScene) && (bool)cullingDoorHandler.PowerStartupAudio)
                {
                    StartCoroutine(HandleCullingDoors(cullingDoorHandler));
                }
            }
        }
        else if (val == 1)
        {
            var shadowRenderChecks = (object)UnityEngine.Object.FindObjectsOfType(typeof(ShadowRenderCheck)) as ShadowRenderCheck[];
            int i = 0;
            ShadowRenderCheck[] tmp = shadowRenderChecks;
            int tmp0 = tmp.Length;
            for (; i < tmp0; i++)
            {
                ShadowRenderCheck shadowRenderCheck = tmp[i];
                if ((bool)shadowRenderCheck && shadowRenderCheck.enabled)
                {
                    StartCoroutine(FlickerLight(shadowRenderCheck));
                }
            }
        }
        else if (val == 2)
        {
            var speakerUnits = (object)UnityEngine.Object.FindObjectsOfType(typeof(SpeakerUnit)) as SpeakerUnit[];
            int j = 0;
            SpeakerUnit[] tmp1 = speakerUnits;
            int tmp2 = tmp1.Length;
            for (; j < tmp2; j++)
            {
                SpeakerUnit speakerUnit = tmp1[j];
                if ((bool)speakerUnit && speakerUnit.enabled)
                {
                    PlayMorseCode(speakerUnit);
                }
            }
        }
        else if (val == 3)
        {
            var standardDoors = (object)UnityEngine.Object.FindObjectsOfType(typeof(StandardDoor)) as StandardDoor[];
            int i = 0;
            StandardDoor[] tmp = standardDoors;
            int tmp0 = tmp.Length;
            for (; i < tmp0; i++)
            {
                StandardDoor standardDoor = tmp[i];
                // Doors that use a mag lock or start open are left alone.
                if ((bool)standardDoor && standardDoor.enabled && (!standardDoor.UsesMagLock && !standardDoor.DoStartOpen))
                {
                    StartCoroutine(HandleStandardDoor(standardDoor));
                }
            }
        }
        else if (val == 4)
        {
            var wallVents = (object)UnityEngine.Object.FindObjectsOfType(typeof(WallVent)) as WallVent[];
            int j = 0;
            WallVent[] tmp1 = wallVents;
            int tmp2 = tmp1.Length;
            for (; j < tmp2; j++)
            {
                WallVent wallVent = tmp1[j];
                if ((bool)wallVent && wallVent.enabled)
                {
                    StartCoroutine(HandleWallVents(wallVent));
                }
            }
        }
        else if (val == 5)
        {
            Animate_door[] animateDoors = (object)UnityEngine.Object.FindObjectsOfType(typeof(Animate_door)) as Animate_door[];
            int i = 0;
            Animate_door[] tmp = animateDoors;
            int tmp0 = tmp.Length;
            for (; i < tmp0; i++)
            {
                Animate_door animateDoor = tmp[i];
                if ((bool)animateDoor && animateDoor.enabled)
                {
                    StartCoroutine(HandleAnimateDoor(animateDoor));
                }
            }
        }
        else if (val != 6 && val != 7)
        {
            // Trace: index 8 is reset to 0, DoEverythingAtOnce leaves it at 7, and Update then
            // adds 1 to make it 8 again. From then on, every press replays all the steps.
            index = 0;
            DoEverythingAtOnce();
        }
    }
    public virtual System.Collections.IEnumerator LockDoor(CullingDoorHandler cdh)
    {
        // Skipped when the door is already closed or in motion. Otherwise the lock flag is set
        // before the doors close.
        if (cdh.GetDoorState() != DoorState.Closed && !cdh.IsBusy())
        {
            cdh.LockDoor = true;
            yield return StartCoroutine(cdh.CloseDoors());
        }
    }

    public virtual System.Collections.IEnumerator OpenDoor(CullingDoorHandler cdh)
    {
        // Clears the lock flag before opening so the door can move. Skipped when the door is
        // already open or busy.
        if (cdh.GetDoorState() != DoorState.Open && !cdh.IsBusy())
        {
            cdh.LockDoor = false;
            yield return StartCoroutine(cdh.OpenDoors());
        }
    }
    public virtual System.Collections.IEnumerator FlickerLight(ShadowRenderCheck src)
    {
        // A light that is already busy is left alone, so flickers do not overlap on the same
        // light.
        if (!src.IsBusy())
        {
            yield return StartCoroutine(src.StartFlicker(UnityEngine.Random.Range(2.6f, 3.7f)));
        }
    }
    public virtual void TurnOffLight(ShadowRenderCheck src)
    {
        src.TurnOff();
        src.LockLight();
    }
    public virtual void TurnOnLight(ShadowRenderCheck src)
    {
        src.TurnOn();
        src.UnlockLight();
    }

    public virtual void PlayMorseCode(SpeakerUnit su)
    {
        // Skips speakers that are inactive or whose audio source is already playing.
        if (su.IsActive() && !su.GetSpeakerAudio().isPlaying)
        {
            // Random.Range with integer bounds excludes the maximum, so with 4 clips the index
            // falls between 0 and 3.
            su.Play(MorseCodeClips[(int)UnityEngine.Random.Range(0, MorseCodeClips.Length)], 1.3f);
        }
    }
    public virtual System.Collections.IEnumerator OpenStandardDoor(StandardDoor sd)
    {
        // As with the other door helpers, a busy door ignores the request instead of queuing it.
        if (!sd.IsBusy())
        {
            yield return StartCoroutine(sd.OpenDoor());
        }
    }

    public virtual System.Collections.IEnumerator CloseStandardDoor(StandardDoor sd)
    {
        if (!sd.IsBusy())
        {
            yield return StartCoroutine(sd.CloseDoor());
        }
    }
    /// <summary>
    /// Both open and return moves go through this helper, with the same busy check.
    /// </summary>
    public virtual System.Collections.IEnumerator MoveAnimateDoor(Animate_door ad)
    {
        if (!ad.IsBusy())
        {
            yield return StartCoroutine(ad.MoveDoor());
        }
    }

    public virtual void SmokeVent(WallVent wv)
    {
        wv.ShowSmoke();
    }

    public virtual void UnsmokeVent(WallVent wv)
    {
        wv.ShowAir();
    }
    public virtual void UpdateRobotToAttack(SecurityBotOnNavMesh sb)
    {
    }
    public virtual void UpdateRobotToNotAttack(SecurityBotOnNavMesh sb)
    {
    }
    public virtual void ModifyPlayerHUDText()
    {
    }

    public virtual void Main()
    {
    }
}
