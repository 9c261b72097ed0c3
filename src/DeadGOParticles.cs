/*
 * Plays a collision particle system on demand. Awake stops it with emission off, and HandleDeath
 * starts a coroutine that runs it until it finishes, then turns emission off again so a later call
 * can replay it.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class DeadGOParticles : MonoBehaviour
{
    public ParticleSystem CollisionParticleSystem;
    private Transform _transform;

    public DeadGOParticles()
    {
    }

    public virtual void Awake()
    {
        DeadGOParticles deadGOParticles = this;
        this._transform = transform;
        deadGOParticles.InitializeParticleSystems();
    }

    public virtual void Update()
    {
    }

    public virtual void HandleDeath()
    {
        DeadGOParticles deadGOParticles = this;
        if ((bool)this.CollisionParticleSystem) {
            this.StartCoroutine(deadGOParticles.PlayParticleSystem(this.CollisionParticleSystem));
        }
    }

    private void InitializeParticleSystems()
    {
        if ((bool)this.CollisionParticleSystem)
        {
            this.CollisionParticleSystem.Stop();
            this.CollisionParticleSystem.enableEmission = false;
        }
    }

    /// <summary>
    /// Polls every 0.25 s while the system plays. A call made while emission is on does nothing, so
    /// overlapping calls do not restart it.
    /// </summary>
    private IEnumerator PlayParticleSystem(ParticleSystem ps)
    {
        if ((bool)ps && !ps.enableEmission)
        {
            ps.enableEmission = true;
            ps.Play();
            while (ps.isPlaying)
                yield return new WaitForSeconds((float)0.25);
            ps.Stop();
            ps.enableEmission = false;
        }
    }

    #region UNITY Callback Functions

    public virtual void Main()
    {
    }

    #endregion
}
