/*
 * Animates a door between the local pose it had in Awake and the local poses of two target
 * transforms, playing a clip from one shared audio source for each stage. Activate opens a closed
 * door and closes an open one, unless the player data flag "lucie_lifting_off" is set. Open slides
 * the door and then rotates it. Close undoes the rotation and then the slide. Each stage eases
 * over 90% of its clip's length. doorState records the current phase so callers can poll it
 * through GetDoorState and IsBusy.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LucieDoor : MonoBehaviour
{
    /// <summary>
    /// Only its localPosition is read, as the slide target when opening.
    /// </summary>
    public Transform UnlockPosition;

    /// <summary>
    /// Only its localRotation is read, as the rotation target when opening.
    /// </summary>
    public Transform UnlockRotation;

    /// <summary>
    /// Played for both slide stages, and its length sets how long each of them takes.
    /// </summary>
    public AudioClip UnlockPositionSound;

    public AudioClip UnlockRotationSound;

    private Transform _transform;

    /// <summary>
    /// Captured once in Awake; the closing stages return the door to this pose.
    /// </summary>
    private Vector3 initPosition;

    private Quaternion initRotation;

    private AudioSource doorAudio;

    private GameDataManager gameDataManager;

    private DoorState doorState;

    public LucieDoor()
    {
        // A new door counts as closed, so the first Activate opens it.
        doorState = DoorState.Closed;
    }

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        initPosition = _transform.localPosition;
        initRotation = _transform.localRotation;
        AudioManager instance = AudioManager.GetInstance();
        // All four stages share this one source, so each stage's Play replaces the clip of the
        // stage before it.
        doorAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_door");
    }

    public virtual void Deactivate()
    {
        // After this, default raycasts no longer hit the door's object.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    public virtual IEnumerator Activate()
    {
        // Neither branch matches Opening or Closing, so activations during a motion are ignored.
        if (!gameDataManager.GetPlayerData("lucie_lifting_off", false))
        {
            if (doorState == DoorState.Closed)
            {
                // The motion is started rather than awaited, so Activate ends after one frame
                // while the door keeps moving.
                StartCoroutine(Open());
            }
            else if (doorState == DoorState.Open)
            {
                StartCoroutine(Close());
            }
        }
        yield return null;
    }

    public virtual DoorState GetDoorState()
    {
        return doorState;
    }

    public virtual bool IsBusy()
    {
        return doorState == DoorState.Opening || doorState == DoorState.Closing;
    }

    private IEnumerator<float> MoveUnlockPosition()
    {
        doorAudio.clip = UnlockPositionSound;
        doorAudio.Play();
        // A 2 s clip gives a 1.8 s slide. A zero-length clip gives 0, so the loop never runs and
        // the door stays where it is.
        float time = UnlockPositionSound.length * 0.9f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        Vector3 startingPosition = _transform.localPosition;
        while (timeDiff < time)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / time;
            // Smootherstep: 6t⁵ − 15t⁴ + 10t³. For t = 0.25 this gives about 0.104, and the
            // SmoothStep below turns that into about 0.03, so the motion starts very gently.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // On the last frame timeDiff may exceed time and amount may pass 1, but SmoothStep
            // clamps it to 1, so the door ends exactly on the target.
            _transform.localPosition = Vector3.Lerp(startingPosition, UnlockPosition.localPosition, Mathf.SmoothStep(0f, 1f, amount));
            yield return 0f;
        }
    }

    private IEnumerator<float> RotateUnlockRotation()
    {
        doorAudio.clip = UnlockRotationSound;
        doorAudio.Play();
        float time = UnlockRotationSound.length * 0.9f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        Quaternion startingRotation = _transform.localRotation;
        while (timeDiff < time)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / time;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            _transform.localRotation = Quaternion.Lerp(startingRotation, UnlockRotation.localRotation, Mathf.SmoothStep(0f, 1f, amount));
            yield return 0f;
        }
    }

    private IEnumerator<float> MoveLockPosition()
    {
        doorAudio.clip = UnlockPositionSound;
        doorAudio.Play();
        float time = UnlockPositionSound.length * 0.9f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        Vector3 startingPosition = _transform.localPosition;
        while (timeDiff < time)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / time;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // Uses the same clip and timing as the opening slide, only aimed back at initPosition.
            _transform.localPosition = Vector3.Lerp(startingPosition, initPosition, Mathf.SmoothStep(0f, 1f, amount));
            yield return 0f;
        }
    }

    private IEnumerator<float> RotateLockRotation()
    {
        doorAudio.clip = UnlockRotationSound;
        doorAudio.Play();
        float time = UnlockRotationSound.length * 0.9f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        Quaternion startingRotation = _transform.localRotation;
        while (timeDiff < time)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / time;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            _transform.localRotation = Quaternion.Lerp(startingRotation, initRotation, Mathf.SmoothStep(0f, 1f, amount));
            yield return 0f;
        }
    }

    public virtual IEnumerator Open()
    {
        doorState = DoorState.Opening;
        // Each stage runs to its end before the next begins, so the door first slides and then
        // turns.
        yield return MoveUnlockPosition();
        yield return RotateUnlockRotation();
        doorState = DoorState.Open;
    }

    public virtual IEnumerator Close()
    {
        doorState = DoorState.Closing;
        // Close reverses Open's order: it turns back first and slides second.
        yield return RotateLockRotation();
        yield return MoveLockPosition();
        doorState = DoorState.Closed;
    }
}
