/*
 * Gives a dead physics object collision feedback. OnCollisionEnter plays a random clip from
 * CollideSounds at the contact point, at most four times in total, and shows a single particle
 * instance there. When the body is not already freezing, a collision also pushes it with an
 * explosion force and starts _doFreeze, which makes it kinematic once it has nearly stopped. Awake
 * must run first to create the audio source and the particle instance.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class DeadGoCollisionAudio : MonoBehaviour
{
    public AudioClip[] CollideSounds;
    public GameObject CollisionParticlePrefab;
    private Transform _transform;
    private Rigidbody _rigidbody;
    private AudioSource CollisionAudio;
    /// <summary>
    /// Counts started sound coroutines; it is incremented even when the FreezeAll check skips
    /// playback.
    /// </summary>
    private int _played;
    private bool _freezing;
    private ParticleSystem collisionParticles;

    public DeadGoCollisionAudio()
    {
    }

    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        AudioManager audioManager = AudioManager.GetInstance();
        this.CollisionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_Collisionaudio");
        this.CollisionAudio.volume = 1f;
        this.CollisionAudio.priority = (int)50;
        this.CollisionAudio.pitch = 1f;
        this.CollisionAudio.volume = 1f;
        this.CollisionAudio.spatialBlend = 1f;
        this.CollisionAudio.minDistance = (float)10;

        if (CollisionParticlePrefab)
        {
            // The particle object is instantiated unparented and kept inactive until a collision
            // shows it.
            var particleGO = UnityEngine.Object.Instantiate(CollisionParticlePrefab, _transform.position, Quaternion.identity);
            Transform t = (Transform)particleGO.GetComponent(typeof(Transform));
            collisionParticles = (ParticleSystem)t.GetComponent(typeof(ParticleSystem));
            collisionParticles.gameObject.SetActive(false);
        }
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        // isPlaying stays true from Play until the clip ends, so collisions during a clip make no
        // new sound.
        if (!CollisionAudio.isPlaying && _played < 4)
        {
            StartCoroutine(_playSound(col));
        }
        if (!_freezing && !_rigidbody.isKinematic)   // trigger to make them come to a standstill just for a bit...
        {
            _rigidbody.AddExplosionForce((float)15, _transform.position, (float)15, (float)7);
            this.StartCoroutine(this._doFreeze());
        }
    }

    public virtual IEnumerator _playSound(Collision col)
    {
        _played++;
        Vector3 loc = _transform.position;
        // Falls back to this object's position when the collision reports no contact points.
        if (col.contacts.Length > 0)
        {
            loc = col.contacts[0].point;
        }
        if (_rigidbody.constraints != RigidbodyConstraints.FreezeAll)
        {
            // IsAlive(true) includes child systems, so the effect restarts only after the previous
            // burst has fully died out.
            if (collisionParticles && !collisionParticles.IsAlive(true))
            {
                collisionParticles.transform.position = loc;
                collisionParticles.gameObject.SetActive(true);
                collisionParticles.Play();
            }
            CollisionAudio.transform.position = loc;
            this.CollisionAudio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            // The int overload of Range excludes its upper bound, so the index runs from 0 to
            // Length minus 1.
            CollisionAudio.clip = CollideSounds[UnityEngine.Random.Range(0, ((AudioClip[])CollideSounds).Length)];
            CollisionAudio.Play();
            yield return new WaitForSeconds(CollisionAudio.clip.length);
        }
    }

    public virtual IEnumerator _doFreeze()
    {
        _freezing = true;
        yield return new WaitForSeconds((float)2);
        // A sqrMagnitude of 0.5 is a speed of about 0.71 units per second. After the initial 2 s,
        // checks are spaced randomly 0.5 to 1.5 s apart.
        while (_rigidbody.velocity.sqrMagnitude > 0.5f)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f));
        }
        // Once the body is kinematic, later collisions no longer trigger the push and freeze.
        _rigidbody.isKinematic = true;
        _freezing = false;
    }

    #region UNITY Callback Functions

    public virtual void Main()
    {
    }

    #endregion
}
