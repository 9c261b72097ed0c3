/*
 * Rotates its object in one of two modes. With a nonzero GeneralRotationAngle it spins
 * continuously at that many degrees per second in GeneralRotationSpace, starting at once and
 * stopping, with its sound, when the player leaves the trigger or DoRotate(false) is called.
 * Otherwise, while the player is inside the trigger, Update tries about every 1.1 s to start
 * Rotate, which eases the local rotation to a random Z angle, gated by the StopOnPDK and
 * EnableOnPDK player data keys.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class RotateObjectTrigger : MonoBehaviour
{
    public string EnableOnPDK;
    public string StopOnPDK;
    public AudioClip RotateSound;
    public float RotateSoundVolume = 1;
    public float ZAxisMin;
    public float ZAxisMax = 60;
    [Tooltip("If provided, this overrides all of the above settings and provides general rotations in world or local space")]
    public Vector3 GeneralRotationAngle = Vector3.zero;
    public Space GeneralRotationSpace = Space.Self;
    private AudioSource rotateAudio;
    private Transform _transform;
    private GameDataManager gameDataManager;
    private Collider playerCollider;
    private bool isGeneralRotation;
    private bool doRotate;
    private float counter;
    private bool isRotating;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        GameObject gameObject = GameObject.FindWithTag("Player");
        // Only this collider, found by the Player tag once at Awake, toggles rotation; another
        // tagged object does not.
        playerCollider = (Collider) gameObject.GetComponent(typeof(Collider));
        AudioManager audioManager = AudioManager.GetInstance();
        rotateAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_rotate");
        rotateAudio.clip = RotateSound;
        rotateAudio.volume = RotateSoundVolume;
        if (GeneralRotationAngle != Vector3.zero)
        {
            isGeneralRotation = true;
            doRotate = true;
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player") && col == playerCollider) doRotate = true;
    }

    public virtual void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player") && col == playerCollider) doRotate = false;
    }

    public virtual void DoRotate(bool e)
    {
        doRotate = e;
    }

    public virtual void Update()
    {
        if (doRotate)
            if (isGeneralRotation)
            {
                if (!rotateAudio.isPlaying) rotateAudio.Play();
                _transform.Rotate(GeneralRotationAngle*Time.deltaTime, GeneralRotationSpace);
            }
            else
            {
                // counter advances only while rotation is wanted in the random mode, and it resets
                // even when the attempt is skipped, so checks happen once per 1.1 s window.
                if (counter > 1.1f)
                {
                    counter = 0;
                    if (!isRotating)
                    {
                        var condition = true;
                        // A set StopOnPDK key that exists in player data blocks rotation; a set
                        // EnableOnPDK key must exist for it to run. Empty names skip their check.
                        if (!string.IsNullOrEmpty(StopOnPDK) && gameDataManager.HasPlayerDataValue(StopOnPDK)) condition = false;
                        if (condition && !string.IsNullOrEmpty(EnableOnPDK) && !gameDataManager.HasPlayerDataValue(EnableOnPDK)) condition = false;
                        if (condition) StartCoroutine(Rotate());
                    }
                }
                counter += Time.deltaTime;
            }
        else if (isGeneralRotation && rotateAudio.isPlaying) rotateAudio.Stop();
    }

    public virtual bool IsRotating()
    {
        return isRotating;
    }

    public virtual IEnumerator Rotate()
    {
        isRotating = true;
        var duration = RotateSound.length;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        float amount = 0;
        var start = _transform.localRotation;
        var zAxis = UnityEngine.Random.Range(ZAxisMin, ZAxisMax);
        // The target replaces the whole local rotation with a Z-only angle, so any X or Y tilt is
        // eased away.
        var end = Quaternion.Euler(new Vector3(0, 0, zAxis));
        rotateAudio.clip = RotateSound;
        // With the default range 0 to 60, a 45 degree target plays at pitch 1 and a 20 degree
        // target at 0.75.
        if (zAxis > (ZAxisMax/2))
            rotateAudio.pitch = 1;
        else
            rotateAudio.pitch = 0.75F;
        rotateAudio.Play();
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            amount = amount*amount*amount*(amount*(6*amount - 15) + 10);
            // Quaternion.Lerp clamps its factor, so when the last frame's eased value overshoots 1
            // the object still stops exactly on end.
            _transform.localRotation = Quaternion.Lerp(start, end, amount);
            yield return null;
        }
        isRotating = false;
    }

    public virtual void Main()
    {

    }
}
