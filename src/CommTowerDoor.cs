/*
 * Swings a door between its starting rotation and a configured open rotation, persisting the open
 * state under the object's GUID. While the door is closed, it runs a blinking, spinning alarm.
 * Start restores the saved state, first forcing the door open when the auto-close key has never
 * been written. Update polls roughly every 0.94 s. The auto-open key opens the door for good and
 * saves a reopen flag that disables auto-close and alarm handling. The auto-close key otherwise
 * closes or reopens the door. The OpenDoor and CloseDoor coroutines hold busy while animating and
 * toggle the alarm when they finish.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[Serializable]
public class CommTowerDoor : MonoBehaviour
{
    /// <summary>
    /// Absolute Euler angles used as the open pose, not an offset from the closed pose.
    /// </summary>
    public Vector3 OpenRotationAngle = new Vector3(0, 45f, 0);

    public AudioClip OpenSound;

    [Tooltip("Automatically closes this door when this pdk is set to true. Opens it when it doesn't exist or is false.")]
    public string AutoClosePDK;

    [Tooltip("Automatically open this door when a PDK is set")]
    public string AutoOpenPDK;

    [Tooltip("Automatically trigger alarm when closed")]
    public Light AlarmLight;
    public Transform AlarmTransform;
    public AudioClip AlarmSound;
    public Vector3 AlarmRotation = new Vector3(0, 45f, 0);

    private UnityEngine.Transform _transform;

    private AudioSource doorAudio;

    private AudioSource alarmAudio;

    private GameDataManager gameDataManager;

    private GameDataSerializable gameDataSerializable;

    /// <summary>
    /// Captured in Awake, so the closed pose is whatever rotation the door starts with in the
    /// scene.
    /// </summary>
    private Vector3 closeRotation;

    private bool isOpen;

    /// <summary>
    /// True while a door coroutine runs; Update starts no new coroutine until it clears.
    /// </summary>
    private bool busy;

    private float counter;

    private bool doPlayAlarm = false;

    /// <summary>
    /// Once set and saved, the door stays open and Update skips all auto-close and alarm logic.
    /// </summary>
    private bool reopen = false;

    public virtual void Awake()
    {
        _transform = gameObject.transform;
        AudioManager audioManagerInstance = AudioManager.GetInstance();
        doorAudio = audioManagerInstance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dooraudio");
        doorAudio.clip = OpenSound;
        alarmAudio = audioManagerInstance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dooralarm");
        // Mixes 2D and 3D spatialisation evenly for the alarm.
        alarmAudio.spatialBlend = 0.5f;
        alarmAudio.volume = 0.6f;
        alarmAudio.clip = AlarmSound;
        closeRotation = _transform.eulerAngles;
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual bool IsBusy()
    {
        return busy;
    }

    public virtual bool IsOpen()
    {
        return isOpen;
    }

    public virtual void Start()
    {
        // When the auto-close key has never been written, the door is snapped open and that state
        // saved, so the read below returns true.
        if (!string.IsNullOrEmpty(AutoClosePDK) && !gameDataManager.HasPlayerDataKey(AutoClosePDK))
        {
            _transform.eulerAngles = OpenRotationAngle;
            isOpen = true;
            // save this door as opened
            gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_door_state"), isOpen);
        }

        // Read after the block above so any stored state takes over; a missing entry defaults to
        // closed.
        isOpen = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_door_state"), false);
        reopen = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_reopen"), false);

        // A saved reopen flag overrides the stored state: the door is snapped open and the alarm
        // silenced.
        if (reopen)
        {
            isOpen = true;
            _transform.eulerAngles = OpenRotationAngle;
            AlarmLight.enabled = false;
            alarmAudio.Stop();
            doPlayAlarm = false;
        }
    }

    public virtual void Update()
    {
        if (!(counter < 0.94f))
        {
            counter = 0;

            // Triggers once, while the door is closed and idle and HasPlayerDataValue reports the
            // auto-open key. Saving reopen makes every later poll skip both this and the
            // auto-close branch.
            if (!reopen && !IsBusy() && !string.IsNullOrEmpty(AutoOpenPDK) && !IsOpen() && gameDataManager.HasPlayerDataValue(AutoOpenPDK))
            {
                reopen = true;
                gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_reopen"), reopen);
                AlarmLight.enabled = false;
                alarmAudio.Stop();
                doPlayAlarm = false;
                StartCoroutine(OpenDoor());
            }

            if (!reopen)
            {
                if (!IsBusy())
                {
                    // With an auto-close key, its value closes an open door and its absence
                    // reopens a closed one.
                    if (!string.IsNullOrEmpty(AutoClosePDK))
                    {
                        if (gameDataManager.HasPlayerDataValue(AutoClosePDK))
                        {
                            if (IsOpen())
                            {
                                StartCoroutine(CloseDoor());
                            }
                        }
                        else
                        {
                            if (!IsOpen())
                            {
                                StartCoroutine(OpenDoor());
                            }
                        }
                    }
                }

                // trigger alarm
                if (doPlayAlarm && !alarmAudio.isPlaying)
                {
                    alarmAudio.Play();
                    AlarmLight.enabled = !AlarmLight.enabled;
                }
                else
                {
                    if (AlarmLight.enabled)
                    {
                        AlarmLight.enabled = false;
                    }
                }
            }
        }

        if (doPlayAlarm)
        {
            // Spins AlarmTransform at AlarmRotation degrees per second every frame while the alarm
            // is active.
            AlarmTransform.Rotate(AlarmRotation * Time.deltaTime);
        }
        counter += Time.deltaTime;
    }

    public virtual IEnumerator OpenDoor()
    {
        busy = true;
        doorAudio.Play();
        // The animation lasts as long as the door sound. A zero-length clip skips the loop, so the
        // state flips without any rotation.
        float openDuration = doorAudio.clip.length;
        float openStart = Time.time;
        float elapsed = Time.time - openStart;
        float progress = 0;
        Vector3 fromAngles = closeRotation;
        Vector3 toAngles = OpenRotationAngle;
        while (elapsed < openDuration)
        {
            elapsed = Time.time - openStart;
            progress = elapsed / openDuration;
            // Smootherstep easing (6t^5 - 15t^4 + 10t^3): t = 0.25 gives about 0.104 and t = 0.5
            // gives 0.5. Quaternion.Lerp clamps values above 1, so the last frame lands on the
            // target.
            progress = progress * progress * progress * (progress * (6f * progress - 15f) + 10f);
            _transform.rotation = Quaternion.Lerp(Quaternion.Euler(fromAngles), Quaternion.Euler(toAngles), progress);
            yield return null;
        }
        // The state is saved only after the animation completes; finishing an open also stops the
        // alarm.
        isOpen = true;
        gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_door_state"), isOpen);
        busy = false;
        doPlayAlarm = false;
    }

    /// <summary>
    /// Mirrors OpenDoor, from the open angle back to closeRotation; finishing a close starts the
    /// alarm.
    /// </summary>
    public virtual IEnumerator CloseDoor()
    {
        busy = true;
        doorAudio.Play();
        float closeDuration = doorAudio.clip.length;
        float closeStart = Time.time;
        float elapsed = Time.time - closeStart;
        float progress = 0;
        Vector3 fromAngles = OpenRotationAngle;
        Vector3 toAngles = closeRotation;
        while (elapsed < closeDuration)
        {
            elapsed = Time.time - closeStart;
            progress = elapsed / closeDuration;
            progress = progress * progress * progress * (progress * (6f * progress - 15f) + 10f);
            _transform.rotation = Quaternion.Lerp(Quaternion.Euler(fromAngles), Quaternion.Euler(toAngles), progress);
            yield return null;
        }
        isOpen = false;
        gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_door_state"), isOpen);
        busy = false;
        doPlayAlarm = true;
    }

    public virtual void Main()
    {
    }
}
