/*
 * Drives a physical lever that switches a group of linked scene devices on and off and saves that
 * state. Activate is the entry point: it checks an optional player-data prerequisite and an
 * optional battery, then HandleActivate reads this object's saved value and starts either TurnOn
 * or TurnOff. Those coroutines slide the lever between OffPosition and OnPosition over the length
 * of LeverSound. They then save the new state and push it to every assigned device through
 * UpdateConnectedDevices. Start restores the saved off state after a short delay, and the busy
 * flag blocks new activations while a move runs.
 */
using UnityEngine;
using System;
using System.Collections;
using Boo.Lang;

[Serializable]
public class LeverHandler : MonoBehaviour
{
    public String PrerequisitePDK;
    [Tooltip("Central AI statement in case a PrerequisitePDK is not met")]
    public String PrerequisiteWarningStatement;
    public bool StartOff;
    public AudioSource[] VentAudioSources;
    public ParticleSystem VentParticles;
    [Tooltip("Particle system to disable when this is on")]
    public ParticleSystem[] OppositeParticles;
    public Drill[] Drills;
    public SphereRotator[] SphereRotators;
    public CraterDevicePump[] Pumps;
    public WindVent[] WindVents;
    public WindForceArea[] WindForceAreas;
    public EnergyTransferHandle EnergyHandle;
    public AudioPlayback[] AudioFXPlaybackOn;
    public TextureOffset TextureOffsetUV;
    [Tooltip("If this lever relies on the power from a battery")]
    public BatteryInsert BatteryInsertObj;
    [Tooltip("Set a PDK to true/false depending on whether the lever is on/off")]
    public String PlayerDataKeyName;
    public Transform OnPosition;
    public Transform OffPosition;
    public AudioClip LeverSound;
    private Transform _transform;
    private GameDataManager gameDataManager;
    private AudioSource leverAudio;
    private DoorStatusLight statusLight;
    private ResourceManager resourceManager;
    private OutdoorStorm outdoorStorm;
    private PlayerVocalAudio playerVocalAudio;
    /// <summary>
    /// True for the whole of a TurnOn or TurnOff move, and Activate ignores calls while it is set.
    /// StartCoroutine runs the coroutine up to its first yield before returning, so the flag is
    /// already set when HandleActivate returns.
    /// </summary>
    private bool busy;

    /// <summary>
    /// Requires an object tagged PlayerDataManager that has a ResourceManager, and a parent
    /// transform. The status light is searched for among the parent's children and may be null.
    /// </summary>
    public virtual void Awake() {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        AudioManager audioManager = AudioManager.GetInstance();
        leverAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_lever");
        leverAudio.clip = LeverSound;
        leverAudio.priority = 15;
        statusLight = (DoorStatusLight)_transform.parent.GetComponentInChildren(typeof(DoorStatusLight));
    }

    public virtual IEnumerator Activate() {
        if (!busy) {
            // If the prerequisite key is missing or false, the warning is broadcast and nothing
            // moves. An empty PrerequisitePDK skips this check.
            if (!String.IsNullOrEmpty(PrerequisitePDK) && !gameDataManager.GetPlayerData(PrerequisitePDK, false)) {
                ResourceManager.BroadcastFacilityMessage(new FacilityBroadcastMessage(PrerequisiteWarningStatement));
                yield break;
            }
            // With a battery assigned, the lever acts only when the battery has power; otherwise
            // the call silently does nothing.
            if (BatteryInsertObj) {
                if (BatteryInsertObj.HasPower()) HandleActivate();
            }
            else HandleActivate();
        }
        yield return null;
    }

    public virtual void HandleActivate() {
        // With no saved value, the lever is taken to sit in its StartOff state, so StartOff true
        // means it is off and this press turns it on. Otherwise the saved value, where true means
        // on, picks the opposite move.
        if (!gameDataManager.HasData(gameDataManager.GetGUID(_transform.gameObject), false)) {
            if (StartOff) StartCoroutine(TurnOn());
            else StartCoroutine(TurnOff());
        }
        else {
            if (!gameDataManager.GetData(_transform.gameObject, false)) StartCoroutine(TurnOn());
            else StartCoroutine(TurnOff());
        }
    }

    public virtual IEnumerator Start() {
        yield return new WaitForSeconds(0.5f);
        // Only the off case needs work here: a lever that counts as on stays where the scene
        // placed it and its devices keep their scene state.
        if (!gameDataManager.HasData(gameDataManager.GetGUID(_transform.gameObject), false)) {
            if (StartOff) {
                _transform.position = OffPosition.position;
                UpdateConnectedDevices(false);
            }
        }
        else if (!gameDataManager.GetData(_transform.gameObject, false)) {
            _transform.position = OffPosition.position;
            UpdateConnectedDevices(false);
        }
        // After another second the status light is lit, but only if the lever is on and a powered
        // battery is attached. A lever without a BatteryInsertObj never lights it here.
        yield return new WaitForSeconds(1.0f);
        if (IsOn() && BatteryInsertObj && BatteryInsertObj.HasPower() && statusLight) statusLight.SetActive();
    }

    /// <summary>
    /// Applies one on/off state to every assigned device; null arrays and null entries are skipped.
    /// </summary>
    public virtual void UpdateConnectedDevices(bool isOn) {
        if (VentAudioSources != null && VentAudioSources.Length > 0)
        {
            if (isOn) {
                foreach (AudioSource source in VentAudioSources) {
                    if (source && !source.isPlaying) {
                        source.volume = 1;
                        source.Play();
                    }
                }
            }
            else {
                foreach (AudioSource source in VentAudioSources) {
                    if (source && source.isPlaying) {
                        source.volume = 0;
                        source.Stop();
                    }
                }
            }
        }
        // Vent particles are inverted: they stop when the lever is on and play when it is off,
        // just like OppositeParticles.
        if (VentParticles) {
            if (isOn) VentParticles.Stop();
            else VentParticles.Play();
        }
        if (OppositeParticles != null && OppositeParticles.Length > 0)
        {
            foreach (ParticleSystem particle in OppositeParticles) {
                if (particle) {
                    if (isOn) particle.Stop();
                    else particle.Play();
                }
            }
        }
        if (WindVents != null && WindVents.Length > 0)
        {
            foreach (WindVent vent in WindVents) {
                if (vent) {
                    if (isOn) vent.TurnOn();
                    else vent.TurnOff();
                }
            }
        }
        if (WindForceAreas != null && WindForceAreas.Length > 0)
        {
            foreach (WindForceArea behavior in WindForceAreas) {
                if (behavior) {
                    if (isOn) behavior.IsEnabled = true;
                    else behavior.IsEnabled = false;
                }
            }
        }
        // Drills, rotators and pumps have Activate started whatever isOn is, so what the call does
        // is left to their own code.
        if (Drills != null && Drills.Length > 0)
        {
            foreach (Drill drill in Drills) {
                if (drill) StartCoroutine(drill.Activate());
            }
        }
        if (SphereRotators != null && SphereRotators.Length > 0)
        {
            foreach (SphereRotator rotator in SphereRotators) {
                if (rotator) StartCoroutine(rotator.Activate());
            }
        }
        if (Pumps != null && Pumps.Length > 0)
        {
            foreach (CraterDevicePump pump in Pumps) {
                if (pump) StartCoroutine(pump.Activate());
            }
        }
        // The handle is flipped on every call rather than set from isOn: Receive becomes Send, and
        // any other state becomes Receive. Two calls in a row therefore leave it where it started.
        if (EnergyHandle) {
            if (EnergyHandle.FlowState == EnergyFlowState.Receive) EnergyHandle.FlowState = EnergyFlowState.Send;
            else EnergyHandle.FlowState = EnergyFlowState.Receive;
        }
    }

    public virtual bool IsOn() {
        return gameDataManager.GetData(_transform.gameObject, false);
    }

    public virtual IEnumerator TurnOn() {
        busy = true;
        // These on-only extras (AudioFXPlaybackOn and the texture offset) run before the move, and
        // TurnOff has no counterpart for them.
        if (AudioFXPlaybackOn != null && AudioFXPlaybackOn.Length > 0) {
            foreach (AudioPlayback playback in AudioFXPlaybackOn) playback.DoPlay();
        }
        if (TextureOffsetUV) TextureOffsetUV.SetDoOffset(true);
        // The move takes as long as the LeverSound clip, so LeverSound must be assigned. With a
        // zero-length clip the loop is skipped and the lever stays put, but the state is still
        // saved.
        float duration = LeverSound.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        leverAudio.Play();
        Vector3 startPosition = _transform.position;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Eases progress with 6t^5 - 15t^4 + 10t^3, and SmoothStep then eases it a second
            // time. At a quarter of the duration, t = 0.25 gives about 0.104, and SmoothStep turns
            // that into about 0.030; at the halfway point both stay 0.5. On the last frame t can
            // exceed 1, but SmoothStep clamps it, so the lever ends exactly on OnPosition.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            _transform.position = Vector3.Lerp(startPosition, OnPosition.position, Mathf.SmoothStep(0f, 1f, amount));
            yield return null;
        }
        // The state is saved and devices are updated only after the move completes.
        gameDataManager.SetData(_transform.gameObject, true);
        UpdateConnectedDevices(true);
        if (!String.IsNullOrEmpty(PlayerDataKeyName)) gameDataManager.SetPlayerData(PlayerDataKeyName, true);
        if (BatteryInsertObj) {
            // The light is turned on only when a powered battery is attached; TurnOff never
            // switches it back off.
            if (BatteryInsertObj.HasPower() && statusLight) statusLight.SetActive();
        }
        busy = false;
    }

    public virtual IEnumerator TurnOff() {
        busy = true;
        // Uses the same timing and double easing as TurnOn, toward OffPosition.
        float duration = LeverSound.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        leverAudio.Play();
        Vector3 startPosition = _transform.position;
        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            _transform.position = Vector3.Lerp(startPosition, OffPosition.position, Mathf.SmoothStep(0f, 1f, amount));
            yield return null;
        }
        gameDataManager.SetData(_transform.gameObject, false);
        UpdateConnectedDevices(false);
        if (!String.IsNullOrEmpty(PlayerDataKeyName)) gameDataManager.SetPlayerData(PlayerDataKeyName, false);
        busy = false;
    }
}
