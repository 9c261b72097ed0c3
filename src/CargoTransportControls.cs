/*
 * Runs the control panel for riding a cargo transport. Activating it while the player is inside
 * the monitored volume starts the ride and parents the player to the vehicle, or, if the transport
 * is already running, stops it and frees the player. Start registers a CargoPlayerMonitor, so the
 * player leaving the volume also calls StopTransport. Without the insurance flag it plays an error
 * sound and, at most once per 10 seconds, a robot prompt whose time is stored in game data under
 * the object's GUID. OpenHatch and CloseHatch turn the hatch with eased motion over the length of
 * the hatch clip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class CargoTransportControls : MonoBehaviour
{
    public DoorStatusLight StatusLight;

    public CargoTransport Transport;

    public CargoTransportPlayerMonitor PlayerMonitor;

    public UnityEngine.Transform Hatch;

    public UnityEngine.AudioClip HatchSound;

    private GameDataManager gameDataManager;

    private UnityEngine.AudioSource hatchAudio;

    private UnityEngine.Transform _transform;

    private PhysicsFPSWalker physicsFPSWalker;

    private PlayerCamera playerCamera;

    private PlayerInteractiveRobot playerInteractiveRobot;

    private UnityEngine.Transform player;

    private GameDataSerializable gameDataSerializable;

    private Activatable _activatable;

    /// <summary>
    /// Time of the last insurance prompt; -1 means none has been played yet.
    /// </summary>
    private float lastCargoInsuranceMessage = -1;

    /// <summary>
    /// Created here, not found in the scene; its controls field is set in Start before it is
    /// registered.
    /// </summary>
    private CargoPlayerMonitor monitor = new CargoPlayerMonitor();

    private bool isMovingPlayer;

    private bool busy;

    public virtual void Awake()
    {
        _transform = gameObject.transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = ((UnityEngine.Component)_transform).GetComponent(typeof(GameDataSerializable)) as GameDataSerializable;
        _activatable = ((UnityEngine.Component)_transform).GetComponent(typeof(Activatable)) as Activatable;
        player = GameObject.FindWithTag("Player").transform;
        physicsFPSWalker = ((UnityEngine.Component)player).GetComponent(typeof(PhysicsFPSWalker)) as PhysicsFPSWalker;
        UnityEngine.Transform cameraTransform = ((UnityEngine.Component)player.Find("Neck/PlayerCamera")).transform;
        playerCamera = ((UnityEngine.Component)cameraTransform.Find("HelmetPhotographGallery")).GetComponent(typeof(PlayerCamera)) as PlayerCamera;
        playerInteractiveRobot = ((UnityEngine.Component)player).GetComponent(typeof(PlayerInteractiveRobot)) as PlayerInteractiveRobot;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Start()
    {
        monitor.controls = this;
        PlayerMonitor.SetPlayerMonitorWatcher(monitor);
        StatusLight.SetInvalid();
        // Restores the saved prompt time, passing the current -1 as the fallback value.
        lastCargoInsuranceMessage = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_last_message"), lastCargoInsuranceMessage);
    }

    public virtual IEnumerator Activate()
    {
        if (!busy)
        {
            if (PlayerMonitor.IsPlayerInCollider())
            {
                if (Transport.IsActivated())
                {
                    StopTransport();
                    physicsFPSWalker.SetControllable(true);
                    // Undoes MovePlayer: the player gets control and physics back and is
                    // unparented from the vehicle.
                    physicsFPSWalker.GetRigidbody().isKinematic = false;
                    ((UnityEngine.Component)physicsFPSWalker).transform.parent = null;
                }
                else
                {
                    if (gameDataManager.HasPlayerDataValue("purchased_cargo_insurance"))
                    {
                        // Stops a second MovePlayer from starting while one is still waiting out
                        // its frame.
                        if (!isMovingPlayer)
                        {
                            StartCoroutine(MovePlayer());
                        }
                        StatusLight.SetOpening();
                        Transport.StartTransport();
                        _activatable.SetActivated(true);
                        // Saves the activated state in game data, keyed by this game object.
                        gameDataManager.SetData(((UnityEngine.Component)_transform).gameObject, true);
                    }
                    else
                    {
                        // If the last prompt was at 100 s, a press at 105 s gives 5 <= 10 and is
                        // silent, while one at 111 s gives 11 > 10 and prompts again; the error
                        // sound below plays either way.
                        if (lastCargoInsuranceMessage < 0 || !(Time.time - lastCargoInsuranceMessage <= 10f))
                        {
                            StartCoroutine(playerInteractiveRobot.WaitPlayMQAudioClip("BuyCargoInsurance"));
                            lastCargoInsuranceMessage = Time.time;
                            gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_last_message"), lastCargoInsuranceMessage);
                        }
                        playerCamera.PlayErrorSound();
                    }
                }
            }
            else
            {
                // A press from outside the volume only stops the transport.
                StopTransport();
            }
        }
        yield return null;
    }

    private IEnumerator MovePlayer()
    {
        isMovingPlayer = true;
        physicsFPSWalker.SetControllable(false);
        physicsFPSWalker.GetRigidbody().isKinematic = true;
        // Parenting waits one frame after the body becomes kinematic; isMovingPlayer covers that
        // frame.
        yield return null;
        ((UnityEngine.Component)physicsFPSWalker).transform.parent = ((UnityEngine.Component)Transport).transform;
        isMovingPlayer = false;
    }

    public virtual IEnumerator OpenHatch()
    {
        busy = true;
        hatchAudio.Play();
        float duration = hatchAudio.clip.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 startRotation = Hatch.localEulerAngles;
        // Hatch angle when open; CloseHatch differs only in its target angle.
        Vector3 endRotation = new Vector3(180, 0, 0);
        // On the last pass timeDiff reaches duration and SmoothStep clamps to 1, so the hatch ends
        // exactly on endRotation.
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep 6t^5-15t^4+10t^3, then SmoothStep again: at a quarter of the clip
            // t=0.25 gives 0.104, then about 0.03, so the hatch starts very slowly.
            amount = amount * amount * amount * (amount * (6 * amount - 15) + 10);
            Hatch.localEulerAngles = Vector3.Lerp(startRotation, endRotation, Mathf.SmoothStep(0, 1, amount));
            yield return new WaitForFixedUpdate();
        }
        busy = false;
    }

    public virtual IEnumerator CloseHatch()
    {
        busy = true;
        hatchAudio.Play();
        float duration = hatchAudio.clip.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 startRotation = Hatch.localEulerAngles;
        // Hatch angle when closed.
        Vector3 endRotation = new Vector3(270, 0, 0);
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6 * amount - 15) + 10);
            Hatch.localEulerAngles = Vector3.Lerp(startRotation, endRotation, Mathf.SmoothStep(0, 1, amount));
            yield return new WaitForFixedUpdate();
        }
        busy = false;
    }

    /// <summary>
    /// Reached from Activate and from the monitor when the player leaves; it returns the status
    /// light to the invalid state that Start sets.
    /// </summary>
    public virtual void StopTransport()
    {
        busy = true;
        StatusLight.SetInvalid();
        Transport.StopTransport();
        _activatable.SetActivated(false);
        // Clears the same game-data entry that Activate sets to true.
        gameDataManager.SetData(((UnityEngine.Component)_transform).gameObject, false);
        busy = false;
    }

    public virtual void Main()
    {
    }
}
