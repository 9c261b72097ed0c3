/*
 * Plays a random splash sound and a short burst of splash particles when something enters this
 * trigger, placing the splash under the entering object at the water's height. Awake creates one
 * particle system as a child and adds an audio source to it, and every splash reuses both.
 * OnTriggerEnter starts the sound and the ShowSplash coroutine, and the particle emission flag
 * marks a burst that is still running. Update checks about every five seconds whether the player
 * data value named by DisableOnPDK exists, and turns the effects off while it does.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class WaterCollider : MonoBehaviour
{
	public ParticleSystem WaterSplashParticleSystemPrefab;
	public AudioClip[] SplashSounds;
	[Tooltip("Stops the water collider effects if this PDK is set")]
	public string DisableOnPDK;
	private Transform _transform;
	public Vector3 WaterSplashRotation;
	private int waterLayer;
	private ParticleSystem waterParticleSystem;
	private AudioSource waterAudio;
	private GameDataManager gameDataManager;
	bool doEffects = true;
	/// <summary>
	/// Adds up seconds so the player-data check in Update runs about every 5 s instead of every
	/// frame.
	/// </summary>
	float counter;

	public virtual void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance ();
		waterLayer = LayerMask.NameToLayer ("Water");
		// Parenting the single instance keeps it moving with this collider.
		waterParticleSystem = (ParticleSystem)Instantiate (WaterSplashParticleSystemPrefab, _transform.position, Quaternion.identity);
		waterParticleSystem.transform.parent = _transform;
		AudioManager audioManager = AudioManager.GetInstance ();
		waterAudio = audioManager.AddAudioSource (waterParticleSystem.gameObject, LowPassFilterLayer.Default, "_wateraudio");
		waterAudio.priority = 50;
		// Emission stays off between splashes, so OnTriggerEnter can treat an enabled flag as a
		// burst in progress.
		waterParticleSystem.enableEmission = false;
		waterParticleSystem.loop = false;

	}

	public virtual void Update(){
		if (counter > 5f) {
			counter = 0;
			// If DisableOnPDK is empty, doEffects keeps its current value, which starts as true.
			if (!string.IsNullOrEmpty (DisableOnPDK)) {
				if (gameDataManager.HasPlayerDataValue (DisableOnPDK)) {
					doEffects = false;
				} else {
					doEffects = true;
				}
			}
		}
		counter += Time.deltaTime;
	}

	public virtual void OnTriggerEnter(Collider col){
		// Waiting until the previous sound ends stops overlapping entries from stacking sounds, so
		// it works as a cooldown. Random.Range with ints excludes the maximum, so the index runs
		// from 0 to Length-1 and SplashSounds must not be empty.
		if (enabled && doEffects && !waterAudio.isPlaying) {
			waterAudio.clip = SplashSounds [Random.Range (0, SplashSounds.Length)];
			waterAudio.Play ();
			if (!waterParticleSystem.enableEmission) {	
				Transform colTransform = col.transform;
				Transform wTransform = waterParticleSystem.transform;
				// Keeps the system's own y, which is the height it was created at, and takes x and
				// z from the entering object.
				wTransform.position = 
				new Vector3 (colTransform.position.x, wTransform.position.y, colTransform.position.z);
				wTransform.eulerAngles = WaterSplashRotation;
				StartCoroutine (ShowSplash ());
			}
		}
	}

	public virtual IEnumerator ShowSplash ()
	{
		waterParticleSystem.enableEmission = true;
		// Four bursts of 2 particles, 0.1 s apart, give 8 particles, with emission flagged on for
		// about 0.4 s.
		for (int i = 0; i < 4; i++) {
			waterParticleSystem.Emit (2);
			yield return new WaitForSeconds (0.1f);
		}
		waterParticleSystem.enableEmission = false;
	}
}
