/*
 * Moves a transform's local rotation to random angles on one axis, one move at a time, and plays a
 * sound with each move. Update checks every 1 to 2 seconds whether a move may start. If a parent
 * RotateObjectTrigger is set, it must be rotating. Otherwise, if a StraightTrackMonitor is set, it
 * must be sliding. If neither is set, a move can always start. Rotate runs as a coroutine, and
 * isRotating keeps two moves from overlapping. The same file also holds RobotSpeechData, a
 * serializable record for one spoken line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class RoboticArm : MonoBehaviour
{
    public AudioClip RotationSound;
    [Tooltip("If provided, this arm won't rotate until RotateObject starts rotating")]
    public RotateObjectTrigger ParentRotationObject = null;
    [Tooltip("If provided, this arm won't rotate until it's sliding on the straight track")]
    public StraightTrackMonitor ParentStraightTrack = null;
    public float AxisMax;
    public float AxisMin = -90F;
    [Tooltip("The volume for the arm sound fx")]
    public float SoundFXVolume = 0.6F;
    public Vector3 FixedAxes;
    [Tooltip("The axis, with a value of 1, to indicate which axis will be rotated upon")]
    public Vector3 ActiveAxis = new Vector3(0F, 1.0F, 0F);
    private Transform _transform;
    private AudioSource roboticSound;
    private bool hasRotationObject = false;
    private bool hasStraightTrack = false;
    private float counter = 0F;
    private float maxCounter = 1.5F;
    private bool isRotating = false;
    public virtual void Awake()
    {
        _transform = transform;
        AudioManager am = AudioManager.GetInstance();
        // Requires the AudioManager instance to exist by the time Awake runs.
        roboticSound = am.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_roboticarm");
        roboticSound.volume = SoundFXVolume;
        // The parent checks are cached once, so assigning a parent after Awake does not change
        // which gate Update uses.
        hasRotationObject = ParentRotationObject != null;
        hasStraightTrack = ParentStraightTrack != null;
    }

    public virtual void Update()
    {
        if (counter > maxCounter)
        {
            counter = 0;
            maxCounter = UnityEngine.Random.Range(1F, 2F);
            if (hasRotationObject)
            {
                if (ParentRotationObject.IsRotating() && !isRotating)
                {
                    StartCoroutine(Rotate());
                }
            }
            else if (hasStraightTrack)
            {
                if (ParentStraightTrack.IsSliding() && !isRotating)
                {
                    StartCoroutine(Rotate());
                }
            }
            else if (!isRotating)
            {
                StartCoroutine(Rotate());
            }
        }
        counter += Time.deltaTime;
    }

    public virtual IEnumerator Rotate()
    {
        isRotating = true;
        // Each move lasts as long as RotationSound, so the clip must be assigned. With a
        // zero-length clip the loop is skipped and the arm does not move.
        float duration = RotationSound.length;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 start = _transform.localEulerAngles;
        float axis = UnityEngine.Random.Range(AxisMin, AxisMax);
        // Example: ActiveAxis (0,1,0), axis -45 and FixedAxes (10,0,0) give a target of
        // (10,-45,0).
        Vector3 end = ActiveAxis * axis + FixedAxes;
        // sound
        roboticSound.clip = RotationSound;
        // Angles up to half of AxisMax play lower. With AxisMax 90, an angle of 40 plays at pitch
        // 0.75 and an angle of 60 at pitch 1.
        if (axis <= AxisMax / 2F)
        {
            roboticSound.pitch = 0.75F;
        }
        else
        {
            roboticSound.pitch = 1F;
        }
        roboticSound.Play();
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            // The last pass runs once timeDiff has reached duration, so amount hits at least 1 and
            // the arm lands on its target.
            amount = timeDiff / duration;
            // Eases with 6t^5-15t^4+10t^3. For example, t 0.25 gives about 0.10 and t 0.5 gives
            // 0.5.
            amount = amount * amount * amount * (amount * (6F * amount - 15F) + 10F);
            // Lerps each Euler component along the shortest arc, so the arm does not take the
            // long way round across the 0/360 wrap.
            _transform.localEulerAngles = new Vector3(Mathf.LerpAngle(start.x, end.x, amount), Mathf.LerpAngle(start.y, end.y, amount), Mathf.LerpAngle(start.z, end.z, amount));
            yield return null;
        }
        isRotating = false;
    }

    public virtual void Main() { }
}
/// <summary>
/// A serializable record that pairs one spoken clip with its actor, subtitle, key and player vocal
/// type.
/// </summary>
[Serializable]
public class RobotSpeechData
{
    public string actor;
    public AudioClip speech;
    public string subtitle;
    public string key;
    public bool showSkipInstruction;
    public PlayerVocalAudioType playerVocalAudioType;

    public RobotSpeechData()
    {
        // The skip instruction is shown unless the field is set otherwise.
        showSkipInstruction = true;
    }
}
