/*
 * Sends a cargo transport vehicle toward its target and blinks a beacon while the player waits,
 * but only if the player data shows cargo insurance was bought; otherwise it plays an error sound
 * and a robot prompt. Awake caches the player, the helmet camera component and the robot
 * companion. Start launches a half-second loop that hides the renderer and beacon when the player
 * is far away. Activate and RunBeaconLight share busy and waitingForTransport to start and stop
 * the blinking. CargoPlayerMonitor forwards the player leaving a monitored area to a
 * CargoTransportControls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class CargoTransportActivator : MonoBehaviour
{
    private UnityEngine.Transform _transform;

    private UnityEngine.Transform player;

    /// <summary>
    /// Compared against a squared distance, so the default of 50000 is a range of about 224 units.
    /// </summary>
    public float PlayerDistanceCheck = 50000;

    public CargoTransport TransportVehicle;

    public UnityEngine.Light BeaconLight;

    public CargoTransportTarget CargoTransportTarget;

    /// <summary>
    /// Flipped by Activate; RunBeaconLight keeps blinking while it is true.
    /// </summary>
    private bool waitingForTransport;

    /// <summary>
    /// True for the whole life of a RunBeaconLight loop, so a second Activate stops the blinking
    /// instead of starting another loop.
    /// </summary>
    private bool busy;

    private UnityEngine.Renderer _renderer;

    private PlayerCamera playerCamera;

    private PlayerInteractiveRobot playerInteractiveRobot;

    private GameDataManager gameDataManager;

    public virtual void Awake()
    {
        _transform = gameObject.transform;
        _renderer = ((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Renderer)) as UnityEngine.Renderer;
        player = UnityEngine.GameObject.FindGameObjectWithTag("Player").transform;
        UnityEngine.Transform cameraTransform = ((UnityEngine.Component)player.Find("Neck/PlayerCamera")).transform;
        playerCamera = ((UnityEngine.Component)cameraTransform.Find("HelmetPhotographGallery")).GetComponent(typeof(PlayerCamera)) as PlayerCamera;
        playerInteractiveRobot = ((UnityEngine.Component)player).GetComponent(typeof(PlayerInteractiveRobot)) as PlayerInteractiveRobot;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Start()
    {
        StartCoroutine(WatchForPlayer());
    }

    public virtual IEnumerator WatchForPlayer()
    {
        while (true)
        {
            // With a player 300 units away, sqrMagnitude is 90000, which is above 50000, so the
            // object is hidden.
            if ((_transform.position - player.position).sqrMagnitude > this.PlayerDistanceCheck)
            {
                _renderer.enabled = false;
                // The beacon is only forced off here; in range it is left to RunBeaconLight.
                BeaconLight.enabled = false;
            }
            else
            {
                _renderer.enabled = true;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    public virtual IEnumerator Activate()
    {
        if (!busy)
        {
            if (gameDataManager.GetPlayerData("purchased_cargo_insurance", false))
            {
                CargoTransportTarget.NextStop = true;
                TransportVehicle.StartTransport();
                // RunBeaconLight only ends once this flag is false, so it is false whenever busy
                // is false and this flip sets it to true.
                waitingForTransport = !waitingForTransport;
                // RunBeaconLight sets busy before its first yield, so busy is already true when
                // this call returns.
                StartCoroutine(RunBeaconLight());
            }
            else
            {
                playerCamera.PlayErrorSound();
                StartCoroutine(StartPlayingCargoInsuranceAudio());
            }
        }
        else
        {
            // The loop sees this within 0.5 s and exits, leaving the light in whichever state it
            // last toggled to.
            waitingForTransport = false;
        }
        yield return null;
    }

    public virtual IEnumerator StartPlayingCargoInsuranceAudio()
    {
        // Waits for the robot to stop listening before queuing the purchase prompt.
        yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotListening());
        StartCoroutine(playerInteractiveRobot.PlayAudioClip("BuyCargoInsurance", playerInteractiveRobot.GetMQInteractiveRobot()));
    }

    public virtual IEnumerator RunBeaconLight()
    {
        // While busy, Activate only clears waitingForTransport; busy clears once this loop sees
        // it go false.
        busy = true;
        while (waitingForTransport)
        {
            BeaconLight.enabled = !BeaconLight.enabled;
            yield return new WaitForSeconds(0.5f);
        }
        busy = false;
    }

    public virtual void Main()
    {
    }
}

[Serializable]
public class CargoPlayerMonitor : PlayerMonitorWatcher
{
    public CargoTransportControls controls;

    public virtual void HandlePlayerInside()
    {
    }

    public virtual void HandlePlayerOutside()
    {
        // Leaving the monitored area ends the ride.
        controls.StopTransport();
    }
}
