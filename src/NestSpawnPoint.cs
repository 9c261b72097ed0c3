/*
 * Plays a one-shot opening sequence on a spawn point. Open starts the _doit coroutine unless one
 * is already running. The coroutine sets the animator's TransitionState to 1 and plays a random
 * open sound, waits AnimTransitionDelay, then enables and plays the particles. After waiting that
 * delay plus half a second, it sets TransitionState to 2 and allows another opening.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class NestSpawnPoint : MonoBehaviour
{
	private Transform _transform;
	
	private Rigidbody _rigidbody;
	
	private Animator _animator;
	
	private GameDataManager gameDataManager;
	
	private GameDataSerializable gameDataSerializable;
	
	public AudioClip[] OpenSounds;
	
	public float OpenSoundVolume = 0.75f;
	
	public ParticleSystem OpenParticles;
	
	public float AnimTransitionDelay = 1f;
	
	private AudioSource openAudio;
	
	private bool _open;
	
	/// <summary>
	/// The 3D audio source is created once here, so changes to OpenSoundVolume after Awake do not
	/// reach it.
	/// </summary>
	public virtual void Awake()
	{
		_transform = this.transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable) ((Component) _transform).GetComponent(typeof(GameDataSerializable));
		_animator = (Animator) ((Component) _transform).GetComponent(typeof(Animator));
		AudioManager audioManager;
		audioManager = AudioManager.GetInstance();
		openAudio = audioManager.AddAudioSource(((Component) _transform).gameObject, LowPassFilterLayer.Default, "_open");
		openAudio.priority = 100;
		openAudio.pitch = 1f;
		openAudio.spatialBlend = 1f;
		openAudio.minDistance = 10f;
		openAudio.volume = OpenSoundVolume;
	}
	
	public virtual void Update()
	{
	}
	
	public virtual IEnumerator _doit()
	{
		_open = true;
		if (_animator) _animator.SetInteger("TransitionState", 1);
		if (OpenSounds != null && OpenSounds.Length > 0)
		{
			openAudio.clip = OpenSounds[UnityEngine.Random.Range(0, OpenSounds.Length)];
			openAudio.Play();
		}
		yield return new WaitForSeconds(AnimTransitionDelay);
		if (OpenParticles)
		{
			ParticleSystem.EmissionModule emissionModule;
			emissionModule = OpenParticles.emission;
			emissionModule.enabled = true;
			if (!OpenParticles.isPlaying) OpenParticles.Play();
		}
		yield return new WaitForSeconds(AnimTransitionDelay + 0.5f);
		if (_animator) _animator.SetInteger("TransitionState", 2);
		_open = false;
	}
	
	/// <summary>
	/// _open blocks overlapping sequences; with the default delay of 1 second, further calls are
	/// ignored for about 2.5 seconds.
	/// </summary>
	public virtual void Open()
	{
		if (!_open) StartCoroutine(_doit());
	}
}
