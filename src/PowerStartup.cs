/*
 * Plays a random startup clip on its own managed audio source and ignores requests while one is
 * still playing. Start sets minDistance to 12, but each PlayAudio call replaces it with
 * PowerStartupSoundMinDistance (2.6 by default) before playing.
 */
using System;
using UnityEngine;

[Serializable]
public class PowerStartup : MonoBehaviour {
    public AudioClip[] PowerStartupSound;
    public float PowerStartupSoundMinDistance = 2.6f;

    private Transform _transform;
    private AudioSource powerStartupAudio;

    public void Awake() {
        _transform = this.transform;
        AudioManager audioManager = AudioManager.GetInstance();
        powerStartupAudio = audioManager.AddAudioSource(this.gameObject, LowPassFilterLayer.Default, "_powerstartup");
    }

    public void Start() {
        powerStartupAudio.minDistance = 12;
    }

    public AudioSource GetPowerStartupAudio() {
        return powerStartupAudio;
    }

    public void PlayAudio() {
        // Calls made during playback are ignored, so clips never cut each other off.
        if (!powerStartupAudio.isPlaying) {
            powerStartupAudio.minDistance = PowerStartupSoundMinDistance;
            powerStartupAudio.clip = PowerStartupSound[UnityEngine.Random.Range(0, PowerStartupSound.Length)];
            powerStartupAudio.Play();
        }
    }

    public bool IsPlaying() {
        return powerStartupAudio.isPlaying;
    }
}
