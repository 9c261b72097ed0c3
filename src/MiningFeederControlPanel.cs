/*
 * Forwards button presses to a MiningFeederLift and mirrors the lift's phases on a status light. A
 * press plays its sound and starts the lift only when that sound is not already playing and the
 * lift is not busy. The Set methods map lift phases onto light states.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MiningFeederControlPanel : MonoBehaviour
{
    public DoorStatusLight StatusLight;
    public MiningFeederLift MiningLift;

    public AudioClip ButtonPress;

    private Transform _transform;
    private AudioSource controlAudio;

    public void Awake ()
    {
        _transform = transform;

        AudioManager audioManager = AudioManager.GetInstance();
        controlAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_control");
        controlAudio.priority = 15;
    }

    public void Start ()
    {
        StatusLight.SetInvalid();
    }

    public IEnumerator Activate ()
    {
        // Requiring the press sound to be finished also debounces rapid presses.
        if (!controlAudio.isPlaying && !MiningLift.IsBusy()) {
            controlAudio.clip = ButtonPress;
            controlAudio.Play();
            StartCoroutine(MiningLift.Activate());
        }
        yield return null;
    }

    public void SetRising ()
    {
        StatusLight.SetOpening();
    }

    public void SetRisen ()
    {
        StatusLight.SetWaiting();
    }

    public void SetReturned ()
    {
        StatusLight.SetInvalid();
    }

    public void SetInvalid ()
    {
        StatusLight.SetClosing();
    }
}
