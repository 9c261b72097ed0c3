/*
 * Drives a held first-person tool. Awake caches the tool's default pose, its child renderers and
 * particle systems, and the player subsystems found through the object tagged "Player"; it also
 * sets type flags from the object's name. Use runs HandleAttack as a coroutine: an optional
 * activatable step, then an optional wind-up, then a swing of the parent transform that ends early
 * once HandleCollision records a hit, then a linear return and a stamina cost. HandleColliders
 * switches the tool between held and dropped states, and Update tilts or aims the tool only while
 * it is held. MonitorForwardCollision samples a forward sphere cast every 0.1 s for as long as
 * monitoring stays on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Rendering;

[Serializable]
public class ItemTool : MonoBehaviour
{
    /// <summary>
    /// HandleColliders turns these colliders off while the tool is held and back on when it is
    /// dropped; null entries are skipped.
    /// </summary>
    public Collider[] DisableCollidersEquipped;

    /// <summary>
    /// Only the time of the last key is read, and it becomes the swing duration; the wind-up lasts
    /// a quarter of it. The curve's values are never sampled.
    /// </summary>
    [Tooltip("The speed from the default position to point of impact")]
    public AnimationCurve StartAnimationSpeed;

    /// <summary>
    /// Only the time of the last key is read, and it becomes the duration of the return after the
    /// swing.
    /// </summary>
    [Tooltip("The retraction after hitting the point of impact")]
    public AnimationCurve EndAnimationSpeed;

    /// <summary>
    /// The swing multiplies this Euler offset onto the parent's local rotation; the wind-up first
    /// turns the parent by -0.5 times this offset.
    /// </summary>
    [Tooltip("How should this thing move from the default position")]
    public Vector3 MovementAngle = new Vector3(90f, 0f, 0f);

    /// <summary>
    /// The swing adds this offset to the parent's local position, with z scaled by
    /// itemToolSwingDistanceModifier; z * 1.1 is also the probe length HandleAttack uses.
    /// </summary>
    [Tooltip("Where should this tool move to in relation to the default position")]
    public Vector3 EndMovementPosition = new Vector3(0f, 0f, 1f);

    [Tooltip("Particle system to play when an impact occurs")]
    public ParticleSystem ImpactParticleSystem;

    [Tooltip("The vector representing forward")]
    public Vector3 LocalForward = new Vector3(0f, 0f, 1f);

    /// <summary>
    /// Layers hit by the forward sphere cast in GetForwardRaycastHit.
    /// </summary>
    public LayerMask ForceLayerMask;

    [Tooltip("The distance modifier of how far the object should move when the player moves")]
    public float PlayerMovementDistance = 0.15f;

    /// <summary>
    /// Degrees of pitch or roll that Update adds for jumping, falling, strafing and headbob.
    /// </summary>
    [Tooltip("The amount of rotation to apply for each bob")]
    [Space(5f)]
    public float WeaponBobModifier = 1.5f;

    /// <summary>
    /// Vertical offset that Update stores in targetLocalPosition while headbob runs; this class
    /// only exposes it through GetTargetLocalPositionModification.
    /// </summary>
    [Tooltip("How much should the bob move positionally")]
    public float WeaponBobPosModifier = 0.01f;

    /// <summary>
    /// Used only as the per-second Slerp rate when Update turns the tool toward a soft-lock target.
    /// </summary>
    [Tooltip("The rate at which the weapon can move from one rotation to another")]
    public float WeeaponBobRateModifier = 6f;

    /// <summary>
    /// Length of the forward sphere cast. Awake sets it to 3 for Hacksaw and 2.5 for IonDrill, and
    /// GetMaxForwardRaycastHitDistance scales it by 6.5.
    /// </summary>
    private float forwardRaycastDistance = 1.5f;

    private RigidbodyAudio rigidbodyAudio;

    private Transform playerCamera;

    private PlayerImageEffects playerImageEffects;

    private Vector3 absLocalForward;

    private Quaternion startEquippedLocalRotation;

    private Vector3 startEquippedLocalPosition;

    private Activatable activatable;

    private PlayerAttributes playerAttributes;

    private PlayerManager playerManager;

    private PlayerVocalAudio playerVocalAudio;

    private bool isMeleeWeapon;

    private PhysicsFPSWalker physicsFPSWalker;

    private Player replayer;

    private Headbob headbob;

    /// <summary>
    /// Base pose that Update tilts from; HandleColliders recaptures it on every held/dropped
    /// switch.
    /// </summary>
    private Quaternion defaultLocalRotation;

    private Vector3 defaultLocalPosition;

    private MeshRenderer[] meshRenderers;

    private SkinnedMeshRenderer skinnedMeshRenderer;

    private ParticleSystem impactDistortion;

    private ParticleSystem swingTrail;

    private Transform _transform;

    private bool isIonDrill;

    private bool isIonEmulsifier;

    private bool isElectricSpanner;

    private bool isFlamethrower;

    private bool isScrapShield;

    private bool doVocalAttack = true;

    /// <summary>
    /// Starts as a do-nothing listener, so Use and StopUsing can call it before SetItemToolListener
    /// runs.
    /// </summary>
    private ItemToolListener itemToolListener = new DefaultItemToolListener();

    private bool isHackingDevice;

    private RaycastHit forwardHit;

    /// <summary>
    /// Squared distance from the camera to the last forward hit, or -1 when nothing counted as a
    /// hit.
    /// </summary>
    private float forwardHitDistance;

    /// <summary>
    /// 1 when the hit is at the camera and 0 at or beyond the maximum distance; it is 1 when
    /// nothing was hit.
    /// </summary>
    private float forwardHitDistancePercentage;

    private bool monitoringCollision;

    private bool isHeld;

    /// <summary>
    /// Time of the last collision while in use. HandleAttack zeroes it before the swing and breaks
    /// out of the swing loop once it turns positive.
    /// </summary>
    private float lastCollision;

    /// <summary>
    /// Lets rigidbodyAudio send heard-something messages at most once every 2 seconds.
    /// </summary>
    private float lastHeardSomethingMessage;

    /// <summary>
    /// Stops a second ShowImpactDistortion coroutine from starting while one is still running.
    /// </summary>
    private bool isShowingImpactDistortion;

    private bool isActivateToggleable;

    /// <summary>
    /// Set by HandleAttack and cleared by StopUsing; clearing it cuts PreAttackRotation short.
    /// </summary>
    private bool isHandlingAttack;

    /// <summary>
    /// Scales the forward (z) reach of the swing. HandleAttack overwrites it when its probe ray
    /// hits; otherwise it keeps its last value, 1.3 at first.
    /// </summary>
    private float itemToolSwingDistanceModifier = 1.3f;

    private LayerMask hitLayerMask;

    /// <summary>
    /// When true the swing has a wind-up and follows a Bézier arc; when false it moves in a
    /// straight Lerp.
    /// </summary>
    private bool activateWithSwing = true;

    /// <summary>
    /// Height of the first Bézier control point above the swing's start position.
    /// </summary>
    public float BezierPositionModifier = 2f;
    private bool inUse;
    /// <summary>
    /// Recomputed on every held frame in Update and only read through
    /// GetTargetLocalPositionModification.
    /// </summary>
    Vector3 targetLocalPosition;
    Quaternion targetLocalRotation;

    float movementDistanceMod = 0.025f;
    bool isShaking;

    public virtual void SetItemToolListener(ItemToolListener l)
    {
        itemToolListener = l;
    }

    /// <summary>
    /// Every lookup here must succeed: a missing "ImpactDistortion" child, "Player" tag,
    /// PlayerManager or "Neck/PlayerCamera" path makes Awake throw. Only SwingTrail is optional.
    /// </summary>
    public virtual void Awake()
    {
        _transform = transform;
        defaultLocalRotation = _transform.localRotation;
        defaultLocalPosition = _transform.localPosition;
        replayer = ReInput.players.GetPlayer(0);
        rigidbodyAudio = (GetComponent(typeof(RigidbodyAudio)) as RigidbodyAudio);
        meshRenderers = _transform.GetComponentsInChildren<MeshRenderer>();
        skinnedMeshRenderer = (_transform.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer);
        impactDistortion = (_transform.Find("ImpactDistortion").GetComponent(typeof(ParticleSystem)) as ParticleSystem);
        var swingTrailTransform = _transform.Find("SwingTrail");
        if (swingTrailTransform) swingTrail = swingTrailTransform.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
        // Enlarges the distortion effect to triple scale.
        impactDistortion.transform.localScale = new Vector3(3f, 3f, 3f);
        var playerTransform = GameObject.FindWithTag("Player").transform;
        playerManager = (playerTransform.GetComponent(typeof(PlayerManager)) as PlayerManager);
        playerCamera = playerTransform.Find("Neck/PlayerCamera").transform;
        playerAttributes = playerManager.GetPlayerAttributes();
        playerImageEffects = playerManager.GetPlayerImageEffects();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        headbob = playerManager.GetHeadbob();
        // Keeps the axis magnitudes of LocalForward without their signs, e.g. (0, 0, -1) becomes
        // (0, 0, 1).
        absLocalForward = new Vector3(Math.Abs(LocalForward.x), Math.Abs(LocalForward.y), Math.Abs(LocalForward.z));
        activatable = (GetComponent(typeof(Activatable)) as Activatable);
        // Type flags come from name substrings. A name containing "IonEmulsifier5" is a
        // flamethrower and not an emulsifier; "IonEmulsifier2" is an emulsifier only.
        isMeleeWeapon = _transform.name.Contains("PowerSledge");
        isIonDrill = _transform.name.Contains("IonDrill");
        isElectricSpanner = _transform.name.Contains("ElectricSpanner");
        isFlamethrower = _transform.name.Contains("IonEmulsifier5");
        this.isIonEmulsifier = _transform.name.Contains("IonEmulsifier") && !isFlamethrower;
        isScrapShield = _transform.name.Contains("ScrapShield");
        doVocalAttack = false;
        // The IonDrill check runs second, so a name containing both substrings gets 2.5.
        if (_transform.name.Contains("Hacksaw")) forwardRaycastDistance = 3f;
        if (_transform.name.Contains("IonDrill")) forwardRaycastDistance = 2.5f;

        if (_transform.name.Contains("HackingDevice"))
        {
            doVocalAttack = false;
            isHackingDevice = true;
        }
    }

    public virtual void Start()
    {
        // Stopped here so the trail plays only between the start and end of a swing.
        if (swingTrail) swingTrail.Stop();
    }

    public virtual IEnumerator HandleReload()
    {
        yield return null;
    }

    public virtual bool IsHackingDevice()
    {
        return isHackingDevice;
    }

    public virtual bool IsMeleeWeapon()
    {
        return isMeleeWeapon;
    }

    public virtual bool IsIonDrill()
    {
        return isIonDrill;
    }

    public virtual bool IsIonEmulsifier()
    {
        return isIonEmulsifier;
    }

    public virtual bool IsElectricSpanner()
    {
        return isElectricSpanner;
    }

    public virtual bool IsFlamethrower()
    {
        return isFlamethrower;
    }

    public virtual bool IsScrapShield()
    {
        return isScrapShield;
    }

    public virtual Transform GetTransform()
    {
        return _transform;
    }

    public virtual Vector3 GetAbsoluteLocalForward()
    {
        return absLocalForward;
    }

    public virtual RaycastHit GetLastForwardRaycastHit()
    {
        return forwardHit;
    }

    public virtual float GetLastForwardRaycastHitDistance()
    {
        return forwardHitDistance;
    }

    /// <summary>
    /// Casts a 0.1-radius sphere from the camera along its forward direction. On a miss it returns
    /// the default hit, whose collider is null.
    /// </summary>
    public virtual RaycastHit GetForwardRaycastHit()
    {
        RaycastHit o = default(RaycastHit);

        Physics.SphereCast(playerCamera.transform.position, 0.1f, playerCamera.forward, out o, forwardRaycastDistance, ForceLayerMask);

        return o;
    }

    public virtual bool IsMonitoringCollision()
    {
        return monitoringCollision;
    }

    public virtual void StopHandlingCollision()
    {
        monitoringCollision = false;
    }

    /// <summary>
    /// The guard keeps a second monitoring coroutine from starting while one is already running.
    /// </summary>
    public virtual void StartHandlingCollision()
    {
        if (!monitoringCollision)
        {
            monitoringCollision = true;
            StartCoroutine(MonitorForwardCollision());
        }
    }

    public virtual float GetForwardHitDistancePercentage()
    {
        return forwardHitDistancePercentage;
    }

    /// <summary>
    /// With the default distance of 1.5 this gives 9.75. The result is compared against a squared
    /// distance, not a plain one.
    /// </summary>
    public virtual float GetMaxForwardRaycastHitDistance()
    {
        return forwardRaycastDistance * 6.5f;
    }

    /// <summary>
    /// The loop checks the flag once per 0.1 s tick, so after StopHandlingCollision it can run one
    /// more sample before it ends.
    /// </summary>
    public virtual IEnumerator MonitorForwardCollision()
    {
        while (monitoringCollision)
        {
            forwardHit = GetForwardRaycastHit();

            // Hits on Projectile-tagged colliders are treated as misses.
            if (forwardHit.collider && !forwardHit.collider.CompareTag("Projectile"))
            {
                // Example: forwardRaycastDistance 1.5 and a hit 1.5 m away give 2.25 / 9.75 ≈
                // 0.23, so the percentage is about 0.77.
                forwardHitDistance = (playerCamera.transform.position - forwardHit.point).sqrMagnitude;
                forwardHitDistancePercentage = 1f - Mathf.Clamp(forwardHitDistance / GetMaxForwardRaycastHitDistance(), 0f, 1f);
            }
            else
            {
                forwardHitDistance = -1f;
                forwardHitDistancePercentage = 1f;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public virtual void SetEquippedLocalRotation(Quaternion rot)
    {
        startEquippedLocalRotation = rot;
    }

    public virtual void SetEquippedLocalPosition(Vector3 pos)
    {
        startEquippedLocalPosition = pos;
    }

    public virtual Vector3 GetLocalForward()
    {
        return LocalForward;
    }

    public virtual bool IsHeld()
    {
        return isHeld;
    }

    /// <summary>
    /// en true means dropped: shadows on, colliders on, isHeld false. en false means held: shadows
    /// off and colliders off. The current local pose first becomes the base pose that Update tilts
    /// from.
    /// </summary>
    public virtual void HandleColliders(bool en)
    {
        defaultLocalRotation = _transform.localRotation;
        defaultLocalPosition = _transform.localPosition;
        isHeld = !en;
        if ((meshRenderers != null) && meshRenderers.Length > 0)
        {
            int i = 0;
            MeshRenderer[] tempArray1;
            int tempInt1;
            tempArray1 = meshRenderers;
            {
              for (tempInt1 = tempArray1.Length; i < tempInt1; i++)
              {
                  MeshRenderer r = tempArray1[i];
                  if (en) r.shadowCastingMode = ShadowCastingMode.On; else r.shadowCastingMode = ShadowCastingMode.Off;
              }
            }
        }

        if (skinnedMeshRenderer)
        {
            if (en) skinnedMeshRenderer.shadowCastingMode = ShadowCastingMode.On; else skinnedMeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
        }

        if (DisableCollidersEquipped != null && DisableCollidersEquipped.Length > 0)
        {
            int i = 0;
            Collider[] tempArray2;
            int tempInt2;
            tempArray2 = DisableCollidersEquipped;
            {
              for (tempInt2 = tempArray2.Length; i < tempInt2; i++)
              {
                  Collider c = tempArray2[i];
                  if (c) c.enabled = en;
              }
            }
        }
    }

    /// <summary>
    /// Clears the in-use state, cuts any running wind-up short and stops shaking. Coroutines that
    /// are already running keep going.
    /// </summary>
    public virtual void Reset()
    {
        inUse = false;
        StopUsing();
        StopShaking();
    }

    public virtual bool CanUse()
    {
        return !inUse;
    }

    public virtual bool InUse()
    {
        return inUse;
    }

    /// <summary>
    /// Does nothing unless a Use is in progress. Any collision then sets lastCollision, which ends
    /// the swing early. Sound and effects are skipped for EnemyCritter hits or while collision
    /// audio is already playing.
    /// </summary>
    public virtual void HandleCollision(Collision col, ContactPoint contact)
    {

        if (inUse)
        {
            lastCollision = Time.time;


            if (!col.gameObject.CompareTag("EnemyCritter") && !rigidbodyAudio.IsCollisionAudioPlaying())
            {
                rigidbodyAudio.PlayCollisionAudio(contact, true);

                if (!(Time.time - lastHeardSomethingMessage <= 2f))
                {
                    rigidbodyAudio.SendHeardSomethingMessages(col);
                    lastHeardSomethingMessage = Time.time;
                }

                if (!isShowingImpactDistortion) StartCoroutine(ShowImpactDistortion(contact.point));

                // The fisheye effect is enabled only when an impact particle system is assigned.
                if (ImpactParticleSystem)
                {
                    ImpactParticleSystem.transform.position = contact.point;
                    ImpactParticleSystem.Play();
                    playerImageEffects.SetFisheyeEnabled(true, -0.07f, -0.07f);
                }
            }
        }
    }

    /// <summary>
    /// Plays the distortion and pins it to the hit point every frame for the particle system's
    /// duration, then clears the busy flag.
    /// </summary>
    public virtual IEnumerator ShowImpactDistortion(Vector3 pos)
    {
        isShowingImpactDistortion = true;
        impactDistortion.Play();
        float counter = 0f;
        while (counter < impactDistortion.duration)
        {
            counter += Time.deltaTime;
            impactDistortion.transform.position = pos;
            yield return null;
        }
        isShowingImpactDistortion = false;
    }

    public virtual void SetActivateToggleable(bool t)
    {
        isActivateToggleable = t;
    }

    /// <summary>
    /// Clearing isHandlingAttack ends only the wind-up loop; a swing or return already underway
    /// still finishes.
    /// </summary>
    public virtual void StopUsing()
    {
        DebugLogging.Log("ItemTool: stop using...", DebugLevel.Info);
        isHandlingAttack = false;
        itemToolListener.StopUsing();
    }

    public virtual void SetItemToolSwingDistanceModifier(float m)
    {
        itemToolSwingDistanceModifier = m;
    }

    public virtual void SetHitLayerMask(LayerMask lm)
    {
        hitLayerMask = lm;
    }

    /// <summary>
    /// Turns the parent back by half of MovementAngle over a quarter of the swing duration. It
    /// eases with smootherstep 6t^5 - 15t^4 + 10t^3; e.g. t = 0.5 gives 0.5. On the last frame t
    /// can exceed 1, but Slerp clamps it, so the rotation ends on endRot.
    /// </summary>
    IEnumerator PreAttackRotation()
    {
        if (_transform.parent)
        {
            var startRot = _transform.parent.localRotation;
            var endRot = _transform.parent.localRotation * Quaternion.Euler(MovementAngle * -0.5f);
            var duration = (StartAnimationSpeed[StartAnimationSpeed.length - 1].time * 0.25f);
            var startTime = Time.time;
            var timeDiff = (Time.time - startTime);
            var amount = 0f;
            while (!(timeDiff >= duration) && isHandlingAttack)
            {
                timeDiff = (Time.time - startTime);
                amount = timeDiff / duration;
                amount = (amount * amount * amount * (amount * (6f * amount - 15f) + 10f));
                if (_transform.parent) _transform.parent.localRotation = Quaternion.Slerp(startRot, endRot, amount);
                yield return null;
            }
        }
    }

    public virtual void SetActivateWithSwing(bool s)
    {
        activateWithSwing = s;
    }

    /// <summary>
    /// Probes forward for up to 3 frames. Example: EndMovementPosition.z = 1 gives a 1.1 probe; a
    /// hit at 0.55 gives distanceMod 0.5 and a modifier of 0.25, so the swing reaches only 0.25
    /// forward.
    /// </summary>
    IEnumerator HandleAttack()
    {
        isHandlingAttack = true;
        var hit = default(RaycastHit);
        var distanceCheck = EndMovementPosition.z * 1.1f;
        for (int i = 0; i < 3; i++)
        {
            if (Physics.Raycast(playerCamera.position, playerCamera.forward, out hit, distanceCheck, hitLayerMask))
            {
                var distanceMod = Vector3.Distance(playerCamera.position, hit.point) / distanceCheck;
                itemToolSwingDistanceModifier = (1f - distanceMod) * 0.5f;
                break;
            }

            yield return null;
        }

        lastCollision = 0;
        // The swing waits until the activatable's own coroutine completes, unless the activatable
        // is busy.
        if (activatable && !activatable.IsBusy()) yield return StartCoroutine(activatable.HandleActivate());
        var doSwing = activateWithSwing;
        if (doSwing) yield return StartCoroutine(PreAttackRotation());
        if (swingTrail) swingTrail.Play();
        if (doVocalAttack) playerVocalAudio.SetGrunt();
        if (_transform.parent)
        {
            var startRot = _transform.parent.localRotation;
            var endRot = _transform.parent.localRotation * Quaternion.Euler(MovementAngle);
            // The start comes from PlayerManager rather than the parent's current position, so
            // both the swing and the return are anchored to that pose.
            var startPos = playerManager.GetItemToolsStartLocalPosition();
            var endPos = _transform.parent.localPosition + new Vector3(EndMovementPosition.x, EndMovementPosition.y, EndMovementPosition.z * itemToolSwingDistanceModifier);
            // Both the rotation and the position use the same smootherstep curve. Lerp clamps
            // amounts above 1, and the loop breaks on the first frame after a collision.
            var duration = StartAnimationSpeed[StartAnimationSpeed.length - 1].time;
            var startTime = Time.time;
            var timeDiff = Time.time - startTime;
            var amount = 0f;

            while (timeDiff < duration)
            {
                timeDiff = (Time.time - startTime);
                amount = timeDiff / duration;
                amount = (amount * amount * amount * (amount * (6f * amount - 15f) + 10f));
                if (_transform.parent)
                {
                    _transform.parent.localRotation = Quaternion.Lerp(startRot, endRot, amount);
                    // Swinging arcs up through control points at startPos + up *
                    // BezierPositionModifier and startPos + up before heading to endPos.
                    if (doSwing) _transform.parent.localPosition = PhysicsUtility.cubeBezier3(startPos, startPos + (Vector3.up * (BezierPositionModifier)), startPos + Vector3.up, endPos, amount); else _transform.parent.localPosition = Vector3.Lerp(startPos, endPos, amount);
                }

                if (lastCollision > 0) break;
                yield return null;
            }

            if (swingTrail) swingTrail.Stop();
            if (_transform.parent)
            {
                // The return runs linearly from wherever the swing stopped, including an early
                // stop on impact, back to identity rotation and startPos. It then snaps to
                // startPos to remove any leftover frame error.
                endRot = _transform.parent.localRotation;
                endPos = _transform.parent.localPosition;
                startRot = Quaternion.Euler(Vector3.zero);
                duration = EndAnimationSpeed[EndAnimationSpeed.length - 1].time;
                startTime = Time.time;
                timeDiff = (Time.time - startTime);
                amount = 0f;

                while (timeDiff < duration)
                {
                    timeDiff = (Time.time - startTime);
                    amount = timeDiff / duration;

                    if (_transform.parent)
                    {
                        _transform.parent.localRotation = Quaternion.Lerp(endRot, startRot, amount);
                        _transform.parent.localPosition = Vector3.Lerp(endPos, startPos, amount);
                    }

                    yield return null;
                }

                if (_transform.parent) _transform.parent.localPosition = startPos;
            }

            // Each swing that reaches this point costs 2 stamina; a tool with no parent skips the
            // whole motion and the cost.
            var hm = default(HealthModification);
            hm.stamina = -2f;
            playerAttributes.ApplyHealthModification(hm, true);
        }
    }

    /// <summary>
    /// CanUse reports false from here until HandleAttack finishes; Reset also clears inUse.
    /// </summary>
    public virtual IEnumerator Use()
    {
        inUse = true;
        itemToolListener.StartUsing();
        DebugLogging.Log("ItemTool: using item tool...", DebugLevel.Info);
        yield return StartCoroutine(HandleAttack());
        inUse = false;
    }

    public Vector3 GetTargetLocalPositionModification()
    {
        return targetLocalPosition;
    }

    /// <summary>
    /// Keyboard input reads a different Rewired action id than every other controller type.
    /// </summary>
    public bool DoEnableAutoAssist()
    {
        if (InputHandler.GetControllerType() != ControllerType.Keyboard)
        {
            return replayer.GetButton(29);
        }

        return replayer.GetButton(12);
    }

    /// <summary>
    /// Runs only while the tool is held. With a soft-lock target and assist held, it turns the
    /// tool's world rotation toward the target. Otherwise it builds a target tilt: pitch up when
    /// jumping, pitch down when falling, and when moving a roll opposite to the strafe sign plus a
    /// pitch and vertical offset that follow the headbob direction.
    /// </summary>
    public virtual void Update()
    {
        if (isHeld)
        {
            if (playerManager.HasSoftLockTarget() && DoEnableAutoAssist())
            {
                var targetPosition = playerManager.GetSoftLockTargetPosition();
                var targetDir = targetPosition - _transform.position;
                var targetRotation = Quaternion.LookRotation(targetDir);
                _transform.rotation = Quaternion.Slerp(_transform.rotation, targetRotation, Time.deltaTime * WeeaponBobRateModifier);
                targetLocalPosition = Vector3.zero;
            }
            else
            {
                var defaultLocalPositionMod = Vector3.zero;

                if (physicsFPSWalker.IsJumping())
                {
                    targetLocalRotation = defaultLocalRotation * Quaternion.Euler(Vector3.right * WeaponBobModifier);
                    targetLocalPosition = Vector3.zero;
                }
                else if (physicsFPSWalker.GetPlayerDirection().IsFalling())
                {
                    var rotationVector = ((Vector3.right * -1) * WeaponBobModifier);
                    targetLocalRotation = defaultLocalRotation * Quaternion.Euler(rotationVector);
                    targetLocalPosition = Vector3.zero;
                }
                else
                {
                    targetLocalRotation = defaultLocalRotation;
                    defaultLocalPositionMod = Vector3.zero;

                    if ((physicsFPSWalker.GetVertical() > 0) || (physicsFPSWalker.GetVertical() < 0) || (physicsFPSWalker.GetHorizontal() > 0 || physicsFPSWalker.GetHorizontal() < 0))
                    {
                        if (physicsFPSWalker.GetHorizontal() > 0) targetLocalRotation *= Quaternion.Euler(Vector3.forward * -1f * WeaponBobModifier); else if (physicsFPSWalker.GetHorizontal() < 0) targetLocalRotation *= Quaternion.Euler(Vector3.forward * WeaponBobModifier);

                        if (headbob.IsHandlingHeadbob())
                        {
                            if (headbob.DoBobForward())
                            {
                                targetLocalRotation *= Quaternion.Euler(Vector3.right * WeaponBobModifier);
                                defaultLocalPositionMod = Vector3.up * WeaponBobPosModifier;
                            }
                            else
                            {
                                targetLocalRotation *= Quaternion.Euler(Vector3.right * -1 * WeaponBobModifier);
                                defaultLocalPositionMod = Vector3.up * WeaponBobPosModifier * -1f;
                            }
                        }
                    }
                }

                // Moves 5 × deltaTime of the way toward the target rotation each frame, so the
                // tilt eases in instead of snapping.
                _transform.localRotation = Quaternion.Slerp(_transform.localRotation, targetLocalRotation, Time.deltaTime * 5f);
                targetLocalPosition = defaultLocalPositionMod;
            }

            // Shaking adds random ±0.004 jitter to the x, y and z components after smoothing. The
            // next frame's Slerp pulls it back, so the jitter only lasts while shaking stays on.
            if (IsShaking()) _transform.localRotation = new Quaternion(_transform.localRotation.x + UnityEngine.Random.Range(-0.004f, 0.004f), _transform.localRotation.y + UnityEngine.Random.Range(-0.004f, 0.004f), _transform.localRotation.z + UnityEngine.Random.Range(-0.004f, 0.004f), _transform.localRotation.w);
        }
    }

    public virtual bool IsShaking()
    {
        return isShaking;
    }

    public virtual void StartShaking()
    {
        isShaking = true;
    }

    public virtual void StopShaking()
    {
        isShaking = false;
    }

    public virtual void Main()
    {
    }
}
