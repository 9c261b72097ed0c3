/*
 * Plays a sound and the ParticleSystem on the same object together whenever DoBurst is called;
 * Awake must run first to find the particles and set up the audio source.
 */
using System;

using UnityEngine;

[Serializable]
public class AirBurst: MonoBehaviour {
    public AudioClip AirBurstSound;
    public float AirBurstPitch = 0.9f;

    private Transform _transform;
    private AudioSource airBurstAudio;

    private ParticleSystem airBurstParticles;

    public virtual void Awake() {
        this._transform = transform;

        this.airBurstParticles = (ParticleSystem) this._transform.GetComponent(typeof(ParticleSystem));

        AudioManager audioManager = AudioManager.GetInstance();
        this.airBurstAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_airburst");
        // Unity treats lower priority numbers as more important, with 0 the highest, so this
        // source is among the last to be dropped when voices run short.
        this.airBurstAudio.priority = 10;
        this.airBurstAudio.pitch = this.AirBurstPitch;
        this.airBurstAudio.clip = this.AirBurstSound;
    }

    public virtual void DoBurst() {
        this.airBurstAudio.Play();
        this.airBurstParticles.Play();
    }

    public virtual void Main() {}
}
