using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Plays its explosion once, on the first player entry, and stores that in game data, which Start
/// reads back.
/// </summary>
[System.Serializable]
public class DreamTriggerZone : MonoBehaviour
{
	public ParticleSystem ExplosionParticles;
	public AudioClip ExplosionSoundFX;
	private Transform _transform;
	private AudioSource fxAudio;
	private GameDataManager gameDataManager;
	private bool triggered;
	private bool disabled;

	public virtual void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance ();
		AudioManager audioManager = AudioManager.GetInstance ();
		// Unparented so the sound keeps playing if this object's children are disabled or the zone
		// is moved.
		fxAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_fx");
		fxAudio.transform.parent = null;
	}

	public virtual void Start ()
	{
		// The zone's layer is set so raycasts skip its trigger collider.
		_transform.gameObject.layer = LayerMask.NameToLayer ("Ignore Raycast");
		// A zone set off before (the scene loaded again, or a save loaded) stays quiet.
		triggered = gameDataManager.GetData (_transform.gameObject, false);
	}

	public virtual void OnTriggerEnter (Collider col)
	{
		if (!(triggered) && col.CompareTag ("Player")) {
			triggered = true;
			// Without particles, no sound plays either, but the trigger is still recorded.
			if (ExplosionParticles) {
				ExplosionParticles.enableEmission = true;
				ExplosionParticles.Play ();
				fxAudio.clip = ExplosionSoundFX;
				fxAudio.Play ();
			}
			gameDataManager.SetData (_transform.gameObject, triggered);
		}
	}

	public virtual bool TriggeredByPlayer ()
	{
		return triggered;
	}

	/// <summary>
	/// Hides only children; the trigger collider on this object stays active, though it fires once
	/// at most.
	/// </summary>
	public virtual void Disable ()
	{
		disabled = true;
		Transform child;
		foreach (Transform childItem in _transform) {
			child = childItem;
			child.gameObject.SetActive (false);
		}
	}

	public virtual bool WasDisabled ()
	{
		return disabled;
	}
}
