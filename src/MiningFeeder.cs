/*
 * Drives a feeder machine with a door that swings between a closed and an open rotation, and a
 * drum that spins while rocks are processed. Start restores the saved door state, and Activate
 * toggles the door unless a move is already running. Each door move goes through MoveDoor, which
 * animates the door, then flips and saves isOpen. When the door closes on rocks, MoveDoor locks
 * the container and, if powered, runs RotateDrum alongside the container's ProcessMiningRocks
 * before unlocking. The single miningAudio source carries door, drum and error sounds, so each new
 * clip replaces the one before.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[RequireComponent (typeof (Activatable))]
public class MiningFeeder : MonoBehaviour
{
    public Transform Door;

    public Transform Drum;
    public float DrumSpeed;
    
    public Vector3 DoorDirection;
    public ParticleSystem Smoke;

    public AudioClip DoorOpenSound;
    public AudioClip DoorCloseSound;
    public AudioClip FeederSound;
    public AudioClip ErrorSound;

    public bool DoDebug;

    private Transform _transform;
    private MiningFeederContainer container;
    private AudioSource miningAudio;
    private Activatable activatable;
    private Quaternion closedRotation;
    private Quaternion openRotation;
    private ResourceManager resourceManager;
    private PowerConsumer powerConsumer;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;

    /// <summary>
    /// True from the start of MoveDoor to its end, including any rock processing, so Activate
    /// ignores presses for that whole time.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Holds the state before a move until MoveDoor finishes, and is persisted under the GUID plus
    /// "_door_open".
    /// </summary>
    private bool isOpen;

    public MiningFeeder ()
    {
        DrumSpeed = 42.0F;
    }

    public void Awake ()
    {
        _transform = transform;
        container = (MiningFeederContainer)_transform.Find("MiningFeederContainer").GetComponent(typeof(MiningFeederContainer));
        powerConsumer = (PowerConsumer) _transform.GetComponent(typeof(PowerConsumer));
        closedRotation = Door.rotation;
        // Applies the inverse look rotation of the reversed DoorDirection in the door's local
        // frame. For example, a DoorDirection of (1,0,0) gives LookRotation a yaw of -90 degrees,
        // so the open pose is the closed pose turned +90 degrees about local up.
        openRotation = Door.rotation * Quaternion.Inverse(Quaternion.LookRotation(DoorDirection * -1.0F, Vector3.up));
        activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));

        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

        AudioManager audioManager = AudioManager.GetInstance();
        miningAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_mining");
        Transform audioTransform = (Transform)miningAudio.GetComponent(typeof(Transform));
        audioTransform.position = audioTransform.position + Vector3.up;
        miningAudio.priority = 50;
        miningAudio.volume = 1.5F;
        miningAudio.minDistance = 4.5F;

        Smoke.Stop();
    }

    public void Start ()
    {
        isOpen = gameDataManager.GetData(gameDataSerializable.GUID + "_door_open", false);
        if (DoDebug) {
            DebugLogging.Log("MiningFeeder: door is starting " + isOpen, DebugLevel.Info);
        }
        activatable.SetActivated(isOpen); // make sure activated is true if the door is open
        
        // this overrides the default open / closed of the door rotation
        if (isOpen) {
            // Start plays a full door move into the stored state, so the door visibly settles into
            // its saved pose on load.
            isOpen = false;
            StartCoroutine(OpenDoor());
        } else {
            isOpen = true;
            StartCoroutine(CloseDoor());
        }
    }

    public IEnumerator Activate ()
    {
        if (busy) {
            yield break;
        }

        if (!isOpen)
        {
            // Yielding on the nested coroutine makes Activate finish only after the whole move,
            // and any processing, is done.
            yield return StartCoroutine(OpenDoor());
        }
        else
        {
            // Analytics are posted only when the door is being closed.
            StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Interaction, "mining", "true"));
            yield return StartCoroutine(CloseDoor());
        }
    }

    public IEnumerator MoveDoor (AudioClip doorSound)
    {
        busy = true;
        if (DoDebug) {
            DebugLogging.Log("MiningFeeder: moving door with sound " + doorSound, DebugLevel.Info);
        }
        miningAudio.clip = doorSound;
        miningAudio.loop = false;

        // The animation runs for 70% of the clip length, so a 2-second clip gives a 1.4-second
        // swing and the sound trails past the door stopping.
        float duration = doorSound.length * 0.7F;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        // set open or closed
        Quaternion doorStartRot = default(Quaternion);
        Quaternion endRot = default(Quaternion);
        // isOpen here is the state before the move: a closed door animates from closed to open.
        if (!isOpen) {
            doorStartRot = closedRotation;
            endRot = openRotation;
        } else {
            doorStartRot = openRotation;
            endRot = closedRotation;
        }

        bool played = false;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep curve 6t^5-15t^4+10t^3. On the last pass t can exceed 1: t=1.1 gives
            // about 1.012, but SmoothStep clamps it to 1, so the door lands exactly on endRot.
            amount = amount * amount * amount * (amount * (6.0F * amount - 15.0F) + 10.0F);

            Door.rotation = Quaternion.Lerp(doorStartRot, endRot, Mathf.SmoothStep(0.0F, 1.0F, amount));
            // The loop advances once per physics step. The sound starts after the first step.
            yield return new WaitForFixedUpdate();
            
            if (!played) {
                miningAudio.clip = doorSound;
                miningAudio.loop = false;
                miningAudio.Play();
                played = true;
            }
        }

        // set new open state
        isOpen = !isOpen;
        // Saved under the same key Start reads, so the door reloads in this pose.
        gameDataManager.SetData(gameDataSerializable.GUID + "_door_open", isOpen);

        // Processing happens only on a close with rocks inside. Opening never processes.
        if (!isOpen && container.HasMiningRocks()) {
            // Locking freezes the rock list against trigger enter and exit while processing runs.
            container.LockContainer();

            if (powerConsumer.HasPower()) {
                // Not yielded, so the drum runs beside processing. Its 1-second delay falls inside
                // the container's roughly 10 seconds of processing, so IsProcessing is already
                // true when the drum's loop starts.
                StartCoroutine(RotateDrum());
                yield return StartCoroutine(container.ProcessMiningRocks());
                ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage("MineralDepositIncreased", FacilityBroadcastMessageType.Speakers));
                yield return new WaitForSeconds(0.5F);
            } else {
                // With no power, the rocks stay listed and are processed on a later powered close.
                miningAudio.clip = ErrorSound;
                miningAudio.loop = false;
                miningAudio.Play();
            }
            
            container.UnlockContainer();
        }
        busy = false;
    }

    public IEnumerator OpenDoor ()
    {
        if (DoDebug) {
            DebugLogging.Log("MiningFeeder: door is open", DebugLevel.Info);
        }
        yield return StartCoroutine(MoveDoor(DoorOpenSound));
    }

    public IEnumerator CloseDoor ()
    {
        if (DoDebug) {
            DebugLogging.Log("MiningFeeder: door is closed", DebugLevel.Info);
        }
        yield return StartCoroutine(MoveDoor(DoorCloseSound));
    }

    public IEnumerator RotateDrum ()
    {
        yield return new WaitForSeconds(1.0F);
        
        Smoke.Play();
        miningAudio.clip = FeederSound;
        miningAudio.loop = true;
        miningAudio.Play();

        float counter = 0;
        while (container.IsProcessing()) {
            Drum.Rotate(new Vector3(DrumSpeed, 0.0F, 0.0F) * Time.deltaTime, Space.Self);
            // Power is drawn about once per second of spinning. Resetting to 0 drops the
            // fractional overshoot.
            if (counter >= 1.0F) {
                if (powerConsumer.HasPower()) {
                    powerConsumer.UsePowerPerSecond();
                }
                counter = 0;
            }
            counter += Time.deltaTime;
            yield return null;
        }

        // This count rises by one per processing run, not per rock. The 3, 5 and 10 flags are each
        // set once, the first time the count reaches them.
        int numRocks = gameDataManager.GetPlayerData("mined_rocks_count", 0);
        numRocks += 1;
        gameDataManager.SetPlayerData("mined_rocks_count", numRocks);
        if (numRocks >= 3 && (!gameDataManager.HasPlayerDataKey("mined_3_soviten"))) {
            gameDataManager.SetPlayerData("mined_3_soviten", 1);
        }
        if (numRocks >= 5 && (!gameDataManager.HasPlayerDataKey("mined_5_soviten"))) {
            gameDataManager.SetPlayerData("mined_5_soviten", 1);
        }
        if (numRocks >= 10 && (!gameDataManager.HasPlayerDataKey("mined_10_soviten"))) {
            gameDataManager.SetPlayerData("mined_10_soviten", 1);
        }
        
        miningAudio.Stop();
        Smoke.Stop();
    }
}
