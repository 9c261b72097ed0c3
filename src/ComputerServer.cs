/*
 * Plays a looping server hum on this object and ties it to the object's PowerConsumer. Awake
 * builds and configures the audio source through AudioManager, and Start begins playback. The
 * MonitorPower coroutine, once started, checks power every second: it stops the sound when power
 * is lost and restarts it when power returns.
 */
using Boo.Lang.Runtime;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ComputerServer : MonoBehaviour
{
    public AudioClip ServerSound;
    public float ServerVolume = 0.6f;
    private Transform _transform;
    private AudioSource serverAudio;
    private PowerConsumer powerConsumer;

    public virtual void Awake()
    {
        _transform = transform;
        powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
        AudioManager instance = AudioManager.GetInstance();
        // Awake runs before Start, so the source and its clip are ready when Start calls Play.
        serverAudio = instance.AddAudioSource(((Component)_transform).gameObject, LowPassFilterLayer.Default, "_server");
        serverAudio.clip = ServerSound;
        serverAudio.loop = true;
        serverAudio.volume = ServerVolume;
        serverAudio.priority = 100;
    }

    public virtual void Start()
    {
        serverAudio.Play();
    }

    public virtual System.Collections.IEnumerator MonitorPower()
    {
        while (true)
        {
            if (powerConsumer.HasPower())
            {
                // Only an enabled source is restarted, so a source disabled elsewhere stays silent
                // even with power.
                if (serverAudio.enabled && !serverAudio.isPlaying)
                {
                    serverAudio.Play();
                }
            }
            else if (serverAudio.isPlaying)
            {
                serverAudio.Stop();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public virtual void Main()
    {
    }
}
