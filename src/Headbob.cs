/*
 * Drives a first-person camera transform's bob, jolts, shakes and short tilts from the player's
 * movement state. Each frame, Update reads input strength from the walker. When head bob is
 * allowed and no bob step is pending, it picks the next target pose from a small cycle of marker
 * transforms for the current movement kind and starts HandleBob, which waits a randomized,
 * input-scaled time before publishing that pose as nextLocalPosition and nextLocalRotation. Update
 * then eases the transform toward those targets every frame. HandleMovement sets which cycle is
 * used, and the jump, wall and throw handlers override it for a while through forcePosition.
 * Shake, ShakeItemSwing, HandleHeadMovement and ResetToStartPosition are coroutines that move the
 * same transform and coordinate through shared busy flags.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class Headbob : MonoBehaviour
{
    /// <summary>
    /// Scales the per-frame easing step in Update. With 3, full input and 60 fps, distance is 3 × 1
    /// / 60 = 0.05, so each frame closes 5% of the remaining position gap and rotates at most 0.05
    /// degrees.
    /// </summary>
    public float HeadbobModifier = 3f;
    /// <summary>
    /// Marker transforms whose local position and rotation are used as bob targets. Each movement
    /// kind alternates between the start pose and its First and/or Second marker. The Prone markers
    /// are also reused as jolt targets for wall collisions and throws, and JumpSecondPosition is
    /// the landing target.
    /// </summary>
    public Transform RunFirstPosition;
    public Transform RunSecondPosition;
    public Transform WalkFirstPosition;
    public Transform WalkSecondPosition;
    public Transform CrouchFirstPosition;
    public Transform CrouchSecondPosition;
    public Transform ProneFirstPosition;
    public Transform ProneSecondPosition;
    public Transform JumpFirstPosition;
    public Transform JumpSecondPosition;
    /// <summary>
    /// Neutral pose. Awake records its local position and rotation as the defaults, and
    /// ResetToStartPosition blends back to its position.
    /// </summary>
    public Transform StartPosition;
    /// <summary>
    /// Runtime copy of StartPosition made in Awake. Because it is a different object with the same
    /// pose, the four-step vertical cycles can tell the midpoint apart from the start when
    /// comparing by reference.
    /// </summary>
    private Transform StartPosition2;
    public Transform BottomHelmetPosition;

    /// <summary>
    /// Euler offset in degrees that HandleHeadMovement adds and then removes on landing. Each half
    /// takes JumpLandDurPerRotation, so 0.24 gives about 0.48 s in total.
    /// </summary>
    [Space(5)]
    [Tooltip("All the subtle rotations that should happen when a player lands from a jump or fall")]
    public Vector3 JumpLandRotation = new Vector3(3.5f, 0f, 0f);
    [Tooltip("How long each rotation should take")]
    public float JumpLandDurPerRotation = 0.24f;

    /// <summary>
    /// Euler offset in degrees that HandleHeadMovement adds and then removes, with
    /// OrientItemDurPerRotation used for each half.
    /// </summary>
    [Tooltip("All the subtle rotations that should happen when a player equips an item tool or shooter")]
    public Vector3 OrientItemRotation = new Vector3(1.3f, 1.2f, 0f);
    [Tooltip("How long each rotation should take")]
    public float OrientItemDurPerRotation = 0.3f;

    public PlayerHelmet PlayrHelmet;

    /// <summary>
    /// Damping envelope sampled by shake progress from 0 to 1. The default eases from 1 down to 0,
    /// so a shake starts at full strength and fades out.
    /// </summary>
    public AnimationCurve ShakeCurve = AnimationCurve.EaseInOut(0, 1, 1, 0);
    private Transform _transform;
    public bool canControl = true;
    private float defaultLocalPositionY;
    private bool isHelmetBusy;
    private bool isTransformBusy;
    /// <summary>
    /// Player references filled by Initialize at Start and again on qualifying scene loads. Update
    /// and the shakes dereference them, so Initialize must have run first.
    /// </summary>
    private PlayerHelmet playerHelmet;
    private PlayerManager playerManager;
    private PlayerAudio playerAudio;
    private bool doShake;
    private bool isShaking;
    private PhysicsFPSWalker physicsFPSWalker;
    private Vector3 defaultLocalPosition;
    private Quaternion defaultLocalRotation;
    /// <summary>
    /// Each pair is the [min, max] range passed to Random.Range when choosing how long one bob step
    /// waits. Running steps (0.12–0.15 s) therefore come about half again as often as walking ones
    /// (0.19–0.22 s).
    /// </summary>
    private float[] durationStillArray = { 0.2f, 0.3f };
    private float[] durationProneArray = { 0.4f, 0.5f };
    private float[] durationCrouchArray = { 0.3f, 0.4f };
    private float[] durationWalkArray = { 0.19f, 0.22f };
    private float[] durationRunArray = { 0.12f, 0.15f };
    /// <summary>
    /// Marker the cycle moved to last. It is compared by reference to choose the next marker.
    /// </summary>
    private Transform currentPosition;
    /// <summary>
    /// Pose chosen for the step about to start. It is passed to HandleBob, which publishes it
    /// later.
    /// </summary>
    private Vector3 currentLocationPosition;
    /// <summary>
    /// Rotation target published by HandleBob, which Update rotates toward every frame.
    /// </summary>
    private Quaternion nextLocalRotation;
    private Quaternion currentLocalRotation;
    /// <summary>
    /// Larger absolute input axis, refreshed at the top of each Update. It scales both the easing
    /// speed and how fast a HandleBob wait elapses.
    /// </summary>
    private float controlModifier;
    /// <summary>
    /// Flipped by HandleBob at the end of each completed bob step.
    /// </summary>
    private bool doBobForward;
    /// <summary>
    /// Position target published by HandleBob, which Update lerps toward every frame.
    /// </summary>
    private Vector3 nextLocalPosition;
    /// <summary>
    /// True while a HandleBob coroutine is waiting. Update starts a new step only when this is
    /// false, and HandleBob sets it before its first yield, so at most one step is pending at a
    /// time.
    /// </summary>
    private bool isHandlingHeadbob;
    [Tooltip("The base shake intensity that the set intensity is multiplied by")]
    public float BaseShakeIntensity = 1.5f;
    /// <summary>
    /// Set by SetShakeIntensity. Update also multiplies a forced marker's position by it.
    /// </summary>
    private float intensity = 1.0f;
    /// <summary>
    /// Guard shared by Shake and ShakeItemSwing. While it is set, a new call to either returns at
    /// once, so only one runs at a time.
    /// </summary>
    private bool isCamShaking;
    /// <summary>
    /// Movement kind chosen by HandleMovement. It selects the branch of Update's switch.
    /// </summary>
    private PlayerHeadbobMovement playerHeadbobMovement = PlayerHeadbobMovement.Still;
    private bool movingV;
    private bool movingH;
    /// <summary>
    /// Set for the whole of HandleHeadMovement. It blocks new landing and orient tilts.
    /// </summary>
    private bool isHandlingHeadMovement;
    private bool allowHeadbob = true;
    /// <summary>
    /// When not null, Update targets this marker instead of the movement cycle.
    /// WaitResetForcePosition clears it after a delay.
    /// </summary>
    private Transform forcePosition;
    private float bobDuration;
    /// <summary>
    /// Set during ResetToStartPosition. DoHeadbob returns false meanwhile, so bob easing stops
    /// while the reset blend runs.
    /// </summary>
    private bool isResettingToStartPosition;

    #region MonoBehaviour
    /// <summary>
    /// Caches the transform, builds the StartPosition copy and records the start pose as the
    /// defaults. It runs before Start, so these values exist before Initialize or Update read them.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;
        //Create a pointTransform as container of current (end) position
        StartPosition2 = new GameObject().transform;
        // Same parent plus copied local values gives the copy the same pose in the same space, so
        // comparing localPosition targets across markers is consistent.
        StartPosition2.parent = StartPosition.parent;
        StartPosition2.localPosition = StartPosition.localPosition;
        StartPosition2.localRotation = StartPosition.localRotation;
        // Starting the cycle at StartPosition means the first moving step goes to a First or
        // Second marker.
        currentPosition = StartPosition;
        defaultLocalPosition = currentPosition.localPosition;
        defaultLocalRotation = currentPosition.localRotation;
        defaultLocalPositionY = currentPosition.localPosition.y;
        // Matched by the unsubscribe in OnSceneLoaded for the three listed scenes.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {

    }

    public virtual void Start() => Initialize();
    public virtual void Reset()
    {

    }

    /// <summary>
    /// Requires an object tagged Player that carries a PlayerManager, since both lookups are
    /// dereferenced directly. The walker, audio and helmet it fetches are used by nearly every
    /// other method.
    /// </summary>
    public virtual void Initialize()
    {
        Transform playerT = GameObject.FindWithTag("Player").transform;

        playerManager = (PlayerManager)playerT.GetComponent(typeof(PlayerManager));
        playerHelmet = playerManager.GetPlayerHelmet();
        playerAudio = playerManager.GetPlayerAudio();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
    }

    /// <summary>
    /// On the three listed scenes it unsubscribes, so later loads no longer reach this handler. On
    /// any scene other than those and Introduction, it refetches the player references and snaps
    /// the camera to the default pose. On Introduction it does neither.
    /// </summary>
    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
            SceneManager.sceneLoaded -= OnSceneLoaded;

        if ((loadedScene.name != "Death") && (loadedScene.name != "ExitGame") && (loadedScene.name != "Introduction") && (loadedScene.name != "EscapeLoadGame"))
        {
            Initialize();
            Reset();
            _transform.localPosition = defaultLocalPosition;
            _transform.localRotation = defaultLocalRotation;
        }
    }

    /// <summary>
    /// Only the height is limited, to within 0.5 units of the default, while x and z pass through.
    /// With a default y of 1.6, a forced y of 2.4 becomes 2.1 and 1.0 becomes 1.1.
    /// </summary>
    public virtual Vector3 ClampHeadPosition(Vector3 pos) => new Vector3(pos.x, Mathf.Clamp(pos.y, defaultLocalPosition.y - 0.5f, defaultLocalPosition.y + 0.5f), pos.z);

    /// <summary>
    /// Called from the cycle steps that return to a start pose, so footsteps line up with the bob.
    /// A sound plays only if audio allows footsteps and the walker is walking or stepping over an
    /// obstacle.
    /// </summary>
    public virtual void HandleFootstepSound()
    {
        if (!playerAudio.DoPlayFootsteps()) return;

        if (physicsFPSWalker.IsWalking() || physicsFPSWalker.GetPlayerDirection().IsSteppingOverObstacle())
            playerAudio.PlayFootstep();
    }

    public virtual void Update()
    {
        // Refreshed first because both the bob step chosen below and the easing after it read this
        // value.
        controlModifier = GetPhysicsFPSWalkerModifier();
        float distance = 0f;

        if (DoHeadbob())
        {
            // A forced marker takes priority over the movement cycle. Its position is scaled by
            // intensity and height-clamped, and it takes effect after a 0.25 s input-scaled wait.
            if (forcePosition != null)
            {
                if (isHandlingHeadbob == false)
                    StartCoroutine(HandleBob(ClampHeadPosition(forcePosition.localPosition * intensity), forcePosition.localRotation, 0.25f));
            }
            else
            {
                //And transform position
                if (isHandlingHeadbob == false)
                {
                    //Make setting
                    float duration = 0f;

                    // Each moving case advances currentPosition one marker around its cycle and
                    // reads that marker's pose. Walking forward from rest goes Start → WalkFirst →
                    // StartPosition2 (footstep) → WalkSecond → Start (footstep), so a footstep
                    // plays on every second step.
                    switch (playerHeadbobMovement)
                    {
                        // Targets the defaults directly and leaves currentPosition unchanged, so
                        // the next moving step continues from whichever marker was last used.
                        case PlayerHeadbobMovement.Still:
                            duration = UnityEngine.Random.Range(durationStillArray[0], durationStillArray[1]);
                            currentLocationPosition = defaultLocalPosition;
                            currentLocalRotation = defaultLocalRotation;
                            break;
                        //Prone
                        case PlayerHeadbobMovement.ProneVertical:
                            duration = UnityEngine.Random.Range(durationProneArray[0], durationProneArray[1]);

                            if (currentPosition == StartPosition)
                            {
                                currentPosition = ProneFirstPosition;
                            }
                            else if (currentPosition == ProneFirstPosition)
                            {
                                currentPosition = StartPosition2;
                                HandleFootstepSound();
                            }
                            else if (currentPosition == StartPosition2)
                            {
                                currentPosition = ProneSecondPosition;
                            }
                            else if (currentPosition == ProneSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        // Horizontal cycles use a single side marker. Left alternates Start and
                        // First, right alternates Start and Second, and a footstep plays on each
                        // return to Start. StartPosition2 falls to the else branch here, so
                        // leaving a vertical cycle midway jumps back to Start.
                        case PlayerHeadbobMovement.ProneHorizontalLeft:
                            duration = UnityEngine.Random.Range(durationProneArray[0], durationProneArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = ProneFirstPosition;
                            else if (currentPosition == ProneFirstPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        // Mirror of the left case, using the Second marker.
                        case PlayerHeadbobMovement.ProneHorizontalRight:
                            duration = UnityEngine.Random.Range(durationProneArray[0], durationProneArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = ProneSecondPosition;
                            else if (currentPosition == ProneSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        //Crouch
                        case PlayerHeadbobMovement.CrouchVertical:
                            duration = UnityEngine.Random.Range(durationCrouchArray[0], durationCrouchArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = CrouchFirstPosition;
                            else if (currentPosition == CrouchFirstPosition)
                            {
                                currentPosition = StartPosition2;
                                HandleFootstepSound();
                            }
                            else if (currentPosition == StartPosition2)
                                currentPosition = CrouchSecondPosition;
                            else if (currentPosition == CrouchSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;

                        case PlayerHeadbobMovement.CrouchHorizontalLeft:
                            duration = UnityEngine.Random.Range(durationCrouchArray[0], durationCrouchArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = CrouchFirstPosition;
                            else if (currentPosition == CrouchFirstPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        case PlayerHeadbobMovement.CrouchHorizontalRight:
                            duration = UnityEngine.Random.Range(durationCrouchArray[0], durationCrouchArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = CrouchSecondPosition;
                            else if (currentPosition == CrouchSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;

                        //Run
                        case PlayerHeadbobMovement.RunVertical:
                            duration = UnityEngine.Random.Range(durationRunArray[0], durationRunArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = RunFirstPosition;
                            else if (currentPosition == RunFirstPosition)
                            {
                                currentPosition = StartPosition2;
                                HandleFootstepSound();
                            }
                            else if (currentPosition == StartPosition2)
                                currentPosition = RunSecondPosition;
                            else if (currentPosition == RunSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        case PlayerHeadbobMovement.RunHorizontalLeft:
                            duration = UnityEngine.Random.Range(durationRunArray[0], durationRunArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = RunFirstPosition;
                            else if (currentPosition == RunFirstPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        case PlayerHeadbobMovement.RunHorizontalRight:
                            duration = UnityEngine.Random.Range(durationRunArray[0], durationRunArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = RunSecondPosition;
                            else if (currentPosition == RunSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;

                        // Same four-step cycle, with the walk markers and walk durations.
                        case PlayerHeadbobMovement.WalkVertical:
                            duration = UnityEngine.Random.Range(durationWalkArray[0], durationWalkArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = WalkFirstPosition;
                            else if (currentPosition == WalkFirstPosition)
                            {
                                currentPosition = StartPosition2;
                                HandleFootstepSound();
                            }
                            else if (currentPosition == StartPosition2)
                                currentPosition = WalkSecondPosition;
                            else if (currentPosition == WalkSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        case PlayerHeadbobMovement.WalkHorizontalLeft:
                            duration = UnityEngine.Random.Range(durationWalkArray[0], durationWalkArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = WalkFirstPosition;
                            else if (currentPosition == WalkFirstPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        case PlayerHeadbobMovement.WalkHorizontalRight:
                            duration = UnityEngine.Random.Range(durationWalkArray[0], durationWalkArray[1]);

                            if (currentPosition == StartPosition)
                                currentPosition = WalkSecondPosition;
                            else if (currentPosition == WalkSecondPosition)
                            {
                                currentPosition = StartPosition;
                                HandleFootstepSound();
                            }
                            else
                                currentPosition = StartPosition;

                            currentLocationPosition = currentPosition.localPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                        // Any other enum value uses the default position but keeps the current
                        // marker's rotation.
                        default:
                            duration = UnityEngine.Random.Range(durationStillArray[0], durationStillArray[1]);
                            currentLocationPosition = defaultLocalPosition;
                            currentLocalRotation = currentPosition.localRotation;
                            break;
                    }

                    // The chosen pose only takes effect when HandleBob finishes, so Update keeps
                    // easing toward the previous targets during the wait.
                    StartCoroutine(HandleBob(currentLocationPosition, currentLocalRotation, duration));
                }
            }

            //Rotation
            distance = Time.deltaTime * (HeadbobModifier) * controlModifier;
            // distance is deltaTime × HeadbobModifier × input strength, for example 0.05 at 60 fps
            // with modifier 3 and full input. With zero input it is 0, so the head holds its
            // place, such as while climbing a ladder with no axis input.
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, nextLocalPosition, distance);

            if ((isCamShaking == false) || (isHandlingHeadMovement == false) || (isHandlingHeadbob == false) || (isResettingToStartPosition == false))
                _transform.localRotation = Quaternion.RotateTowards(_transform.localRotation, nextLocalRotation, distance);
        }
        else
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, defaultLocalPosition, distance);
    }
    #endregion

    /// <summary>
    /// Returns the stronger input axis regardless of sign. Input (-0.7, 0.4) gives 0.7, and no
    /// input gives 0.
    /// </summary>
    private float GetPhysicsFPSWalkerModifier()
    {
        float v = physicsFPSWalker.GetVertical();
        float h = physicsFPSWalker.GetHorizontal();

        if (v < 0)
            v *= -1;

        if (h < 0)
            h *= -1;

        return Mathf.Max(v, h);
    }

    /// <summary>
    /// Alternates after each completed bob step, so callers can tell odd steps from even ones.
    /// </summary>
    public virtual bool DoBobForward() => doBobForward;

    public virtual bool IsHandlingHeadbob() => isHandlingHeadbob;

    /// <summary>
    /// Waits until an input-scaled counter reaches duration, then publishes both targets in one
    /// frame and leaves Update's easing to smooth the jump. At half input, a 0.2 s duration takes
    /// about 0.4 s of real time.
    /// </summary>
    private IEnumerator HandleBob(Vector3 end, Quaternion endRot, float duration)
    {
        isHandlingHeadbob = true;
        float counter = 0f;

        while (counter < duration)
        {
            counter += Time.deltaTime * controlModifier;
            yield return null;
        }

        nextLocalPosition = end;
        nextLocalRotation = endRot;
        doBobForward = !doBobForward;
        isHandlingHeadbob = false;
    }

    /// <summary>
    /// Ends the main loop of a running Shake or ShakeItemSwing early. The rotation return phase
    /// still runs afterwards.
    /// </summary>
    public virtual void StopShaking() => doShake = false;

    public virtual bool IsShaking() => isShaking;

    /// <summary>
    /// Clamps the input to [1, 5] and then multiplies by the base. With a base of 1.5, 4 gives 6,
    /// 10 gives 7.5 and 0 gives 1.5.
    /// </summary>
    public virtual void SetShakeIntensity(float i) => intensity = Mathf.Clamp(i, 1, 5) * BaseShakeIntensity;

    public virtual float GetShakeIntensity() => intensity;

    /// <summary>
    /// Fills in a random rotation damper of 1.8–2.2 and a distance force of 45–52, passing i as the
    /// magnitude. Yielding on the inner coroutine makes callers wait for the full shake.
    /// </summary>
    public virtual IEnumerator Shake(float length, float speed, float i)
    {
        yield return StartCoroutine(Shake(length, speed, i, UnityEngine.Random.Range(1.8f, 2.2f), UnityEngine.Random.Range(45f, 52f)));
    }

    //If speed not set then use default
    public virtual IEnumerator Shake(float length, float i)
    {
        // Same as the overload above, but it also picks a speed between 18 and 22.
        yield return StartCoroutine(Shake(length, UnityEngine.Random.Range(18f, 22f), i, UnityEngine.Random.Range(1.8f, 2.2f), UnityEngine.Random.Range(45f, 52f)));
    }

    //Shake the CameraT, which this script is attached to.
    //duration is a multiplier, speed is speed, magnitude of 1 is a 1 unit vertical plane on screen.
    public virtual IEnumerator Shake(float duration, float speed, float magnitude, float rotationDamper, float distanceForce)
    {
        // Returns at once if a shake is already running. Otherwise it runs two phases: for 85% of
        // duration it oscillates position and rotation while doShake stays set, then for the last
        // 15% it eases rotation back to the pose captured at the start. With a duration of 1, that
        // is 0.85 s of shake followed by 0.15 s of return.
        if (isCamShaking)
            yield break;

        isCamShaking = true;
        isShaking = true;
        doShake = true;

        // Starts controller vibration only if none is active. StopJoystickVibration is called at
        // the end either way.
        if (playerManager.IsJoystickVibrating() == false)
            StartCoroutine(playerManager.StartJoystickVibration(duration, magnitude));

        float elapsed = 0;   //total time elapsed
        Transform camT = _transform;
        Vector3 originalCamRotation = camT.localRotation.eulerAngles;
        Quaternion startCamRotation = camT.localRotation;
        Vector3 direction = ((_transform.forward * 5) - camT.position).normalized;
        float time = 0;
        float randomStart = UnityEngine.Random.Range(-1000f, 1000f);    //Random perlin start for rotation

        // camT is this same transform, so the measured distance is 0 and the damper is 1 for any
        // positive distanceForce.
        float distanceDamper = 1 - Mathf.Clamp01((camT.position - transform.position).magnitude / distanceForce);    //1 if right at shake point, 0 if exactly distanceForce units away
        Vector3 oldRotation = Vector3.zero;

        float startDuration = duration * 0.85f;
        float endDuration = duration * 0.15f;

        while (elapsed < startDuration && doShake)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / startDuration;

            // Strength for this frame is the curve at the current progress times the distance
            // damper. With the default curve, it is 1 at the start and 0 at the end.
            float damper = ShakeCurve.Evaluate(percentComplete) * distanceDamper;

            // Advancing time by damped steps slows the sine's phase as the shake fades.
            time += Time.deltaTime * damper;

            //CAMERA TRANSLATION
            camT.position -= direction * Time.deltaTime * Mathf.Sin(time * speed) * damper * magnitude / 2;

            //CAMERA ROTATION
            float alpha = randomStart + (speed * percentComplete) / 10;
            // Perlin samples at three separated coordinates give per-axis noise, mapped from about
            // 0..1 to about -1..1. alpha moves by speed/10 over the whole shake, so a speed of 20
            // sweeps 2 noise units.
            float x = Mathf.PerlinNoise(alpha, 0) * 2 - 1;
            float y = Mathf.PerlinNoise(1000 + alpha, alpha + 1000) * 2 - 1;
            float z = Mathf.PerlinNoise(0, alpha) * 2 - 1;

            // If something else rotated the camera since the last frame, the pose no longer equals
            // base plus the last offset. The new rotation then becomes the base, so the shake
            // layers on top of other motion instead of undoing it.
            if (Quaternion.Euler(originalCamRotation + oldRotation) != camT.localRotation)
                originalCamRotation = camT.localRotation.eulerAngles;

            // Offset = sin(time × speed) × damper × magnitude × noise × rotationDamper. The +0.5
            // and +0.3 biases keep each component mostly on one side, with x (pitch) the
            // strongest.
            oldRotation = Mathf.Sin(time * speed) * damper * magnitude * new Vector3(0.5f + y, 0.3f + x, 0.3f + z) * rotationDamper;
            camT.localRotation = Quaternion.Euler(originalCamRotation + oldRotation);

            yield return null;
        }
        //Just to make sure it returns back
        float startTime = Time.time;
        // Return phase, timed with Time.time from the end of the main loop.
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Quaternion start = camT.localRotation;
        Quaternion end = startCamRotation;

        while (timeDiff < endDuration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / endDuration;
            // Smootherstep, 6t⁵ − 15t⁴ + 10t³. For example, t = 0.25 gives about 0.104, t = 0.5
            // gives 0.5 and t = 1 gives 1.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            camT.localRotation = Quaternion.RotateTowards(start, end, amount);

            yield return null;
        }

        playerManager.StopJoystickVibration();
        // Both flags clear only after the return phase, so another shake cannot start until the
        // previous one fully ends.
        isShaking = false;
        isCamShaking = false;
    }

    /// <summary>
    /// Same two phases, guards and vibration as Shake, and it shares isCamShaking, so the two
    /// exclude each other.
    /// </summary>
    public virtual IEnumerator ShakeItemSwing(float duration, float speed, float magnitude, float rotationDamper, float distanceForce)
    {
        if (isCamShaking)
            yield break;

        isCamShaking = true;
        isShaking = true;
        doShake = true;

        if (playerManager.IsJoystickVibrating() == false)
            StartCoroutine(playerManager.StartJoystickVibration(duration, magnitude));

        float elapsed = 0;   //total time elapsed
        Transform camT = _transform;
        Vector3 originalCamRotation = camT.localRotation.eulerAngles;
        Quaternion startCamRotation = camT.localRotation;
        Vector3 direction = ((_transform.forward * 5) - camT.position).normalized;
        float time = 0;
        float randomStart = UnityEngine.Random.Range(-1000f, 1000f);    //Random perlin start for rotation

        float distanceDamper = 1 - Mathf.Clamp01((camT.position - transform.position).magnitude / distanceForce);    //1 if right at shake point, 0 if exactly distanceForce units away
        Vector3 oldRotation = Vector3.zero;

        float startDuration = duration * 0.85f;
        float endDuration = duration * 0.15f;

        while (elapsed < startDuration && doShake)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / startDuration;

            float damper = ShakeCurve.Evaluate(percentComplete) * distanceDamper;

            time += Time.deltaTime * damper;

            //CAMERA TRANSLATION
            camT.position -= direction * Time.deltaTime * Mathf.Sin(time * speed) * damper * magnitude / 2;

            //CAMERA ROTATION
            float alpha = randomStart + (speed * percentComplete) / 10;
            float x = Mathf.PerlinNoise(alpha, 0) * 2 - 1;
            float y = Mathf.PerlinNoise(1000 + alpha, alpha + 1000) * 2 - 1;
            float z = Mathf.PerlinNoise(0, alpha) * 2 - 1;

            if (Quaternion.Euler(originalCamRotation + oldRotation) != camT.localRotation)
                originalCamRotation = camT.localRotation.eulerAngles;

            // Unlike Shake, only the pitch component receives an offset.
            oldRotation = Mathf.Sin(time * speed) * damper * magnitude * new Vector3(0.5f + y, 0, 0) * rotationDamper;
            camT.localRotation = Quaternion.Euler(originalCamRotation + oldRotation);

            yield return null;
        }
        //Just to make sure it returns back
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Quaternion start = camT.localRotation;
        Quaternion end = startCamRotation;

        while (timeDiff < endDuration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / endDuration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            camT.localRotation = Quaternion.RotateTowards(start, end, amount);

            yield return null;
        }

        playerManager.StopJoystickVibration();
        isShaking = false;
        isCamShaking = false;
    }

    //Run, crouch, prone movements
    public virtual void HandleMovement(float vertical, float horizontal, bool isRunning, bool isCrouching, bool isProne)
    {
        // Maps input and stance to a movement kind. Precedence is still, then prone, crouch, run
        // and walk. Forward or back input beats sideways input, and positive horizontal means
        // right. For example, vertical 0, horizontal -0.6 while crouching gives
        // CrouchHorizontalLeft.
        movingV = !Mathf.Approximately(vertical, 0);
        movingH = !Mathf.Approximately(horizontal, 0);

        // Approximately makes values within float tolerance of zero count as no input.
        if ((movingV == false) && (movingH == false))
            playerHeadbobMovement = PlayerHeadbobMovement.Still;
        else if (isProne)
        {
            if (movingV)
                playerHeadbobMovement = PlayerHeadbobMovement.ProneVertical;
            else if (movingH)
            {
                if (horizontal > 0)
                    playerHeadbobMovement = PlayerHeadbobMovement.ProneHorizontalRight;
                else
                    playerHeadbobMovement = PlayerHeadbobMovement.ProneHorizontalLeft;
            }
            else
                playerHeadbobMovement = PlayerHeadbobMovement.Still;
        }
        else if (isCrouching)
        {
            if (movingV)
                playerHeadbobMovement = PlayerHeadbobMovement.CrouchVertical;
            else if (movingH)
            {
                if (horizontal > 0)
                    playerHeadbobMovement = PlayerHeadbobMovement.CrouchHorizontalRight;
                else
                    playerHeadbobMovement = PlayerHeadbobMovement.CrouchHorizontalLeft;
            }
            else
                playerHeadbobMovement = PlayerHeadbobMovement.Still;
        }
        else if (isRunning)
        {
            if (movingV)
                playerHeadbobMovement = PlayerHeadbobMovement.RunVertical;
            else if (movingH)
            {
                if (horizontal > 0)
                    playerHeadbobMovement = PlayerHeadbobMovement.RunHorizontalRight;
                else
                    playerHeadbobMovement = PlayerHeadbobMovement.RunHorizontalLeft;
            }
            else
                playerHeadbobMovement = PlayerHeadbobMovement.Still;
        }
        else
        {
            if (movingV)
                playerHeadbobMovement = PlayerHeadbobMovement.WalkVertical;
            else if (movingH)
            {
                if (horizontal > 0)
                    playerHeadbobMovement = PlayerHeadbobMovement.WalkHorizontalRight;
                else
                    playerHeadbobMovement = PlayerHeadbobMovement.WalkHorizontalLeft;
            }
            else
                playerHeadbobMovement = PlayerHeadbobMovement.Still;
        }
    }

    /// <summary>
    /// Jump and apex force the neutral marker but schedule no clearing. In this class, only the
    /// landing, wall and throw handlers start WaitResetForcePosition.
    /// </summary>
    public virtual void HandleJump() => forcePosition = StartPosition;
    public virtual void HandleJumpApex() => forcePosition = StartPosition;

    /// <summary>
    /// Forces the landing marker for 0.5 s, after which the movement cycle resumes. The landing
    /// tilt starts only when neither a shake nor another tilt is running.
    /// </summary>
    public virtual void HandleJumpLand()
    {
        //Handle position
        forcePosition = JumpSecondPosition;
        StartCoroutine(WaitResetForcePosition(0.5f));

        //Handle rotation
        if ((isShaking == false) && (isHandlingHeadMovement == false))
            StartCoroutine(HandleHeadMovement(JumpLandRotation, JumpLandDurPerRotation));
    }

    /// <summary>
    /// Adds a short tilt on equip, skipped while a shake or another tilt is running.
    /// </summary>
    public virtual void HandleOrientItem()
    {
        if ((isShaking == false) && (isHandlingHeadMovement == false))
            StartCoroutine(HandleHeadMovement(OrientItemRotation, OrientItemDurPerRotation));
    }

    public virtual bool IsHandlingHeadMovement() => isHandlingHeadMovement;

    /// <summary>
    /// Runs two equal phases with smootherstep: tilt by the offset over duration, then go back to
    /// the Euler angles recorded at the start. With (3.5, 0, 0) and 0.24 s, pitch rises 3.5 degrees
    /// over 0.24 s and returns over the next 0.24 s.
    /// </summary>
    public virtual IEnumerator HandleHeadMovement(Vector3 rotation, float duration)
    {
        isHandlingHeadMovement = true;

        //First rotation
        Vector3 originalStart = _transform.localRotation.eulerAngles; //Use this to get back to original starting position
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 startRot = _transform.localRotation.eulerAngles;
        Vector3 endRot = _transform.localRotation.eulerAngles + rotation;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // Reads the current rotation and replaces its Euler angles each frame with the
            // interpolated value.
            Quaternion localRot = _transform.localRotation;
            localRot.eulerAngles = Vector3.Lerp(startRot, endRot, amount);
            _transform.localRotation = localRot;

            yield return null;
        }

        //Second rotation
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            Quaternion localRot = _transform.localRotation;
            // The second phase blends from the tilted angles back to the recorded start angles
            // instead of subtracting the offset, so it ends exactly on the starting pose.
            localRot.eulerAngles = Vector3.Lerp(endRot, originalStart, amount);
            _transform.localRotation = localRot;

            yield return null;
        }

        isHandlingHeadMovement = false;
    }

    //Jolt the players head when hitting a wall
    public virtual void HandleWallCollision()
    {
        // Reuses the prone Second marker as a 0.5 s jolt target.
        forcePosition = ProneSecondPosition;
        StartCoroutine(WaitResetForcePosition(0.5f));
    }

    //Jolt the players head when being thrown
    public virtual void HandlePlayerThrow()
    {
        // Reuses the prone First marker as a 0.5 s jolt target.
        forcePosition = ProneFirstPosition;
        StartCoroutine(WaitResetForcePosition(0.5f));
    }

    /// <summary>
    /// Counts scaled game time and then clears forcePosition, whichever marker is forced at that
    /// moment.
    /// </summary>
    public virtual IEnumerator WaitResetForcePosition(float duration)
    {
        float counter = 0;

        while (counter < duration)
        {
            counter += Time.deltaTime;
            yield return null;
        }

        forcePosition = null;
    }

    /// <summary>
    /// Ladder climbing counts as moving even with no axis input.
    /// </summary>
    public virtual bool IsMoving() => movingV || movingH || physicsFPSWalker.IsClimbingLadder();

    /// <summary>
    /// Ends after secs seconds or as soon as movement stops, whichever comes first. The check comes
    /// before counting, so it ends on its first step if the player is already still.
    /// </summary>
    public virtual IEnumerator Wait(float secs)
    {
        float count = 0;

        while (count < secs)
        {
            if (IsMoving() == false)
                break;

            count += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Turns the bob on or off through DoHeadbob without affecting shakes or tilts.
    /// </summary>
    public virtual void SetDoHeadbob(bool b) => allowHeadbob = b;

    /// <summary>
    /// Bob runs only while moving, outside zero gravity, menus, the examine view and terminal focus
    /// or its transition, not during a reset, and only while SetDoHeadbob allows it.
    /// </summary>
    public virtual bool DoHeadbob() => IsMoving() && !playerManager.InZeroG() && !playerManager.IsPlayerInMenu() && !playerManager.IsShowingExamineCamera() && !playerManager.IsFocussedOnTerminal() && !playerManager.IsBusyFocussingOnTerminal() && !isResettingToStartPosition && allowHeadbob;

    public virtual Transform GetTransform() => _transform;

    //Reset to point before main
    public virtual IEnumerator ResetToStartPosition()
    {
        // Blends position and rotation over 0.25 s with smootherstep. While the flag is set,
        // DoHeadbob is false, so Update's bob easing does not fight the blend.
        isResettingToStartPosition = true;
        float duration = 0.25f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 start = _transform.localPosition;
        // The position target reads StartPosition's current local position, while the rotation
        // target is the default recorded in Awake.
        Vector3 end = StartPosition.localPosition;
        Quaternion startRot = _transform.localRotation;
        Quaternion endRot = defaultLocalRotation;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            _transform.localPosition = Vector3.Lerp(start, end, amount);
            _transform.localRotation = Quaternion.Slerp(startRot, endRot, amount);

            yield return null;
        }

        isResettingToStartPosition = false;
    }

    public virtual void Main()
    {

    }
}
