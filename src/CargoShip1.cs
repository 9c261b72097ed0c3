/*
 * Moves a cargo ship carrying an attached hull through a list of travel points, and drives its
 * engine sound and thrust particles, hull culling and a switchable crash state. Start records the
 * first engine's pitch and launches HandleCargoShip1, a per-frame loop that applies crash toggles
 * and sets hull culling and engine volume. When DoWorkOnStartup is set, WorkAtStart runs DoWork
 * over and over. DoWork starts the engines at each point, may call LiftOff, flies to the point,
 * may cycle the hull door and then waits out the landing time. StartEngines and StopEngines ramp
 * the pitch through HandleEnginePitch, and StopEngines keeps its coroutine so a later start can
 * cancel it.
 */
using System;
using System.Collections;
using UnityEngine;
[Serializable]
public class CargoShip1 : MonoBehaviour
{
    public bool Active;
    public AudioSource[] EngineAudio;
    public ParticleSystem[] EngineThrust;
    public CargoShip1Hull AttachedHull;
    public TravelPoint[] HullLocationTravelPoints;
    public AudioSource BeepingAudio;
    public AudioSource[] MetalCrashingAudio;
    public AudioSource[] WindAudio;
    public ParticleSystem WindParticles;
    public bool DoWorkOnStartup;
    public SpeakerUnit[] SpeakerUnits;
    /// <summary>
    /// One-shot request: set it true and HandleCargoShip1 flips doCrash on its next pass, then
    /// clears it, so each set causes exactly one toggle.
    /// </summary>
    public bool ToggleCrash;
    bool doCrash;
    float initialBloom;
    bool isCrashing;
    private Transform _transform;
    bool started;
    /// <summary>
    /// Records whether AttachedHull.Cull has run, so Cull and UnCull alternate and each runs once
    /// per change of state.
    /// </summary>
    bool isCulled;
    /// <summary>
    /// Read from EngineAudio[0] in Start; it is the target of the spin-up and the ceiling of the
    /// spin-down, so EngineAudio needs at least one source.
    /// </summary>
    float engineStartingPitch;
    /// <summary>
    /// Holds the spool-down started by StopEngines; without it StartEngines could not stop it, and
    /// both coroutines would change the pitch at once.
    /// </summary>
    Coroutine engineSpoolDown;
    public CargoShip1()
    {
    }
    public virtual void Awake()
    {
        _transform = transform;
        WindParticles.enableEmission = false;
    }
    public virtual void EnableCrashState()
    {
        isCrashing = true;
        BeepingAudio.Play();
        foreach (AudioSource metalCrashingAudio in MetalCrashingAudio)
        {
            metalCrashingAudio.Play();
        }
        foreach (AudioSource windAudio in WindAudio)
        {
            windAudio.Play();
        }
        // The hull's detach coroutine gets a 2f argument plus the wind particles and engine audio;
        // it runs on this component, and DisableCrashState does not stop it.
        StartCoroutine(AttachedHull.CrashDetachDoor(2f, WindParticles, EngineAudio));
    }
    public virtual void DisableCrashState()
    {
        WindParticles.enableEmission = false;
        BeepingAudio.Stop();
        foreach (AudioSource metalCrashingAudio in MetalCrashingAudio)
        {
            metalCrashingAudio.Stop();
        }
        foreach (AudioSource windAudio in WindAudio)
        {
            windAudio.Stop();
        }
        isCrashing = false;
    }
    public virtual void Start()
    {
        // This must run before any HandleEnginePitch call, because the spin-up loops until
        // EngineAudio[0] reaches this pitch.
        engineStartingPitch = EngineAudio[0].pitch;
        StartCoroutine(HandleCargoShip1());
        if (DoWorkOnStartup)
        {
            StartCoroutine(WorkAtStart());
        }
    }
    /// <summary>
    /// Each pass waits 5 s, waits for a full DoWork run and then waits 1 s, so one cycle takes the
    /// DoWork time plus 6 s.
    /// </summary>
    public virtual IEnumerator WorkAtStart()
    {
        while (true)
        {
            yield return new WaitForSeconds(5);
            yield return StartCoroutine(DoWork());
            yield return new WaitForSeconds(1);
        }
    }
    public virtual void StopWork()
    {
    }
    public virtual IEnumerator HandleCargoShip1()
    {
        // vols lives across frames, so any branch below that does not set it keeps the volume from
        // the previous frame.
        float vols = 1;
        bool isPlayerInside = false;
        bool isDoorOpen = false;
        while (true)
        {
            if (ToggleCrash)
            {
                doCrash = !doCrash;
                if (doCrash)
                {
                    EnableCrashState();
                }
                else
                {
                    DisableCrashState();
                }
                ToggleCrash = false;
            }
            if (AttachedHull)
            {
                isPlayerInside = AttachedHull.IsPlayerIndoors();
                isDoorOpen = AttachedHull.IsDoorOpen();
                // Door open: player inside gives 1, player outside uncovers a culled hull and
                // gives 1. Door closed: player inside gives 0.35, player outside culls the hull
                // and gives 1. An outside player with culling already in the right state leaves
                // vols unchanged.
                if (isDoorOpen)
                {
                    if (isPlayerInside)
                    {
                        vols = 1;
                    }
                    else if (isCulled)
                    {
                        // Awaiting here pauses this whole loop, crash toggling included, until the
                        // hull finishes uncovering; the Cull branch below does the same.
                        yield return StartCoroutine(AttachedHull.UnCull());
                        isCulled = false;
                        vols = 1;
                    }
                }
                else if (isPlayerInside)
                {
                    vols = 0.35f;
                }
                else if (!isCulled)
                {
                    yield return StartCoroutine(AttachedHull.Cull());
                    isCulled = true;
                    vols = 1;
                }
                foreach (AudioSource ea in EngineAudio)
                {
                    ea.volume = vols;
                }
            }
            yield return null;
        }
    }
    public virtual void StartCrashSequence()
    {
    }
    public virtual void AttachHull()
    {
    }
    public virtual CargoShip1Hull GetAttachedHull()
    {
        return AttachedHull;
    }
    /// <summary>
    /// Unparents the hull and hands it to physics; the hull must carry a Rigidbody, because its
    /// component is used without a null check.
    /// </summary>
    public virtual void DetachHull()
    {
        if (AttachedHull)
        {
            Transform hullTransform = AttachedHull.transform;
            Rigidbody hullRB = ((Rigidbody)hullTransform.GetComponent(typeof(Rigidbody)));
            hullTransform.parent = null;
            hullRB.useGravity = true;
            hullRB.isKinematic = false;
        }
    }
    /// <summary>
    /// An open door is activated first, items are locked if the player is inside, and after 1 s the
    /// ship climbs along its local up axis for 8 s.
    /// </summary>
    public virtual IEnumerator LiftOff(Transform t)
    {
        if (AttachedHull)
        {
            if (AttachedHull.Door.IsOpen())
            {
                StartCoroutine(AttachedHull.Door.Activate());
            }
            if (AttachedHull.IsPlayerIndoors())
            {
                AttachedHull.LockItems();
            }
            yield return new WaitForSeconds(1);
        }
        float counter = 0;
        // The heading is computed once, here, and then flattened; it is not recomputed as the ship
        // rises.
        Vector3 dir = t.position - _transform.position;
        float speed = 1;
        Quaternion rot;
        while (counter < 8)
        {
            _transform.Translate(Vector3.up * Time.deltaTime * speed);
            dir.y = 0;
            if (counter > 0.5f)
            {
                Quaternion localRot = _transform.localRotation;
                // After 0.5 s, raw quaternion components are nudged by up to ±0.001 along
                // sin(counter), which gives a slow sway.
                localRot.y = (float)(localRot.y + Math.Sin(counter) * 0.001f);
                _transform.localRotation = localRot;
                localRot = _transform.localRotation;
                localRot.x = (float)(localRot.x + Math.Sin(counter) * 0.001f);
                _transform.localRotation = localRot;
                localRot = _transform.localRotation;
                localRot.z = (float)(localRot.z + Math.Sin(counter) * 0.001f);
                _transform.localRotation = localRot;
            }
            if (counter > 3)
            {
                rot = Quaternion.LookRotation(dir);
                // From 3 s on, the ship eases toward the flattened heading at a slerp rate of half
                // the frame time.
                _transform.rotation = Quaternion.Slerp(_transform.rotation, rot, Time.deltaTime * 0.5f);
            }
            counter += Time.deltaTime;
            // Speed starts at 1 and gains 1 per second, so it reaches about 9 by the 8 s end and
            // never hits the cap of 15.
            speed = Mathf.Clamp(speed + Time.deltaTime, 0, 15);
            yield return null;
        }
    }
    /// <summary>
    /// Legs run in array order. For each one: spin up engines, wait 5 s, lift off if the point asks
    /// for it, fly, then land.
    /// </summary>
    public virtual IEnumerator DoWork()
    {
        float counter = 0;
        float speed = 2;
        Vector3 lastPosition = default(Vector3);
        bool moving = true;
        bool doMove = true;
        foreach (TravelPoint tp in HullLocationTravelPoints)
        {
            StartEngines();
            yield return new WaitForSeconds(5);
            if (tp.RequiresLiftOff)
            {
                yield return StartCoroutine(LiftOff(tp.LocationTransform));
            }
            counter = 0;
            speed = 0;
            moving = true;
            doMove = true;
            // This first step covers at most Time.deltaTime. lastPosition is not reset per point,
            // so it still holds where the previous leg ended.
            _transform.position = Vector3.MoveTowards(_transform.position, tp.LocationTransform.position, Time.deltaTime);
            while (moving)
            {
                // Speed restarts from 0 on each leg and gains 1 per second up to 35, so every leg
                // accelerates gently.
                speed = Mathf.Clamp(speed + Time.deltaTime, 0, 35);
                if (doMove)
                {
                    _transform.position = Vector3.MoveTowards(_transform.position, tp.LocationTransform.position, Time.deltaTime * speed);
                    Quaternion localRot = _transform.localRotation;
                    localRot.y = (float)(localRot.y + Math.Sin(counter) * 0.001f);
                    _transform.localRotation = localRot;
                    if (!tp.OpenDoor)
                    {
                        localRot = _transform.localRotation;
                        localRot.x = (float)(localRot.x + Math.Sin(counter) * 0.001f);
                        _transform.localRotation = localRot;
                        localRot = _transform.localRotation;
                        localRot.z = (float)(localRot.z + Math.Sin(counter) * 0.001f);
                        _transform.localRotation = localRot;
                    }
                    else
                    {
                        localRot = _transform.localRotation;
                        localRot.x = Mathf.MoveTowards(localRot.x, 0, Time.deltaTime * 0.015f);
                        _transform.localRotation = localRot;
                        localRot = _transform.localRotation;
                        localRot.z = Mathf.MoveTowards(localRot.z, 0, Time.deltaTime * 0.015f);
                        _transform.localRotation = localRot;
                    }
                }
                // Arrival means the position stopped changing between frames (Vector3 equality is
                // approximate), not closeness to the target, so a stalled move also counts.
                if (_transform.position == lastPosition)
                {
                    speed = 0;
                    // Since doMove is cleared right after, this door sequence runs once per point:
                    // a closed door is opened and the engines stop; if the door reports open a
                    // second later, it is activated again.
                    if (tp.OpenDoor && doMove)
                    {
                        yield return new WaitForSeconds(1);
                        AttachedHull.UnlockItems();
                        if (AttachedHull)
                        {
                            if (!(AttachedHull.Door.IsOpen()))
                            {
                                yield return new WaitForSeconds(1);
                                StartCoroutine(AttachedHull.Door.Activate());
                                StopEngines();
                            }
                            yield return new WaitForSeconds(1);
                            if (AttachedHull.Door.IsOpen())
                            {
                                yield return new WaitForSeconds(1);
                                StartCoroutine(AttachedHull.Door.Activate());
                            }
                        }
                        yield return new WaitForSeconds(1);
                    }
                    doMove = false;
                    // counter runs from the start of the leg and skips the WaitForSeconds pauses.
                    // A 12 s flight with LandDuration 10 leaves on the frame of arrival; a 4 s
                    // flight stays about 6 s more.
                    if (!(counter < tp.LandDuration))
                    {
                        moving = false;
                    }
                }
                lastPosition = _transform.position;
                counter += Time.deltaTime;
                yield return null;
            }
        }
        // After the last point the engines spool down and the hull's items are released; with an
        // empty array this runs at once.
        StopEngines();
        AttachedHull.UnlockItems();
    }
    /// <summary>
    /// Spin-up sets every source to pitch 0 and raises source i by randomPitches[i] per second,
    /// capped at the start pitch plus that value, until source 0 reaches the start pitch. With a
    /// start pitch of 1 that takes 10 s, and source 1 settles at 1.12. Because only five rates
    /// exist, spin-up supports at most five sources.
    /// </summary>
    public virtual IEnumerator HandleEnginePitch(bool turnOn)
    {
        AudioSource ea;
        BeepingAudio.Play();
        float[] randomPitches = { 0.1f, 0.12f, 0.13f, 0.14f, 0.15f };
        if (turnOn)
        {
            foreach (AudioSource ea2 in EngineAudio)
            {
                ea2.pitch = 0;
                ea2.Play();
            }
            while (EngineAudio[0].pitch < engineStartingPitch)
            {
                for (int i = 0; i < EngineAudio.Length; i++)
                {
                    ea = EngineAudio[i];
                    ea.pitch = Mathf.Clamp(ea.pitch + Time.deltaTime * randomPitches[i], 0, engineStartingPitch + randomPitches[i]);
                }
                yield return null;
            }
        }
        else
        {
            // Spin-down lowers every source by 0.1 per second until source 0 reaches 0, then stops
            // them all; the beeping plays for the whole ramp.
            while (EngineAudio[0].pitch > 0)
            {
                foreach (AudioSource ea_2 in EngineAudio)
                {
                    ea = ea_2;
                    ea.pitch = Mathf.Clamp(ea.pitch - Time.deltaTime * 0.1f, 0, engineStartingPitch);
                }
                yield return null;
            }
            foreach (AudioSource ea_3 in EngineAudio)
            {
                ea_3.Stop();
            }
        }
        BeepingAudio.Stop();
    }
    public virtual void StartEngines()
    {
        // A spool-down still running is cancelled before the spin-up starts, so the two ramps
        // never run together.
        if (engineSpoolDown != null)
        {
            StopCoroutine(engineSpoolDown);
            engineSpoolDown = null;
        }
        StartCoroutine(HandleEnginePitch(true));
        foreach (ParticleSystem et in EngineThrust)
        {
            et.enableEmission = true;
        }
    }
    /// <summary>
    /// Plays the engines at their current pitch with no ramp and no beeping, and leaves
    /// engineSpoolDown alone.
    /// </summary>
    public virtual void ImmediateStartEngines()
    {
        foreach (AudioSource ea in EngineAudio)
        {
            ea.Play();
        }
        foreach (ParticleSystem et in EngineThrust)
        {
            et.enableEmission = true;
        }
    }
    public virtual void ImmediateStopEngines()
    {
        foreach (AudioSource ea in EngineAudio)
        {
            ea.Stop();
        }
        foreach (ParticleSystem et in EngineThrust)
        {
            et.enableEmission = false;
        }
    }
    public virtual void StopEngines()
    {
        // The handle is kept so StartEngines can stop this ramp; thrust particles turn off at
        // once, while the sound fades.
        engineSpoolDown = StartCoroutine(HandleEnginePitch(false));
        foreach (ParticleSystem et in EngineThrust)
        {
            et.enableEmission = false;
        }
    }
    public virtual void Main()
    {
    }
}
