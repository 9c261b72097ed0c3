/*
 * Runs a timed spark, sound and light loop for a broken electrical fixture, with optional ambient
 * and alert audio, and saves its broken state in GameDataManager under the object's GUID. Awake
 * creates the audio sources and fetches the data manager. Start restores the saved state and
 * resumes sparking if the fixture was broken. Activate breaks a working fixture once.
 * HandleSparking repeats while isWorking is false.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class ElectricalSpark : MonoBehaviour
{
	private Transform _transform;
	public ParticleSystem BrokenSparks;
	public AudioClip BrokenAudio;
	public Light SparkLight;

	private AudioSource damageSound;

	private GameDataManager gameDataManager;
	private string guid;
	private int brokenCount;
	private bool isWorking = true;
	private string isWorkingKey;

	public AudioClip AmbientAudio;
	public AudioClip AlertAudio;
	private AudioSource ambientSound;
	public Transform AmbientAudioPosition;
	public bool StartOn = false;

	public virtual void Awake()
	{
		this._transform = transform;

		AudioManager audioManager = AudioManager.GetInstance();
		this.damageSound = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_damage");
		this.damageSound.clip = this.BrokenAudio;
		this.damageSound.priority = 90;

		// The ambient source exists only when AmbientAudio is assigned, and Activate checks the
		// same field before using that source.
		if(this.AmbientAudio)
		{
			this.ambientSound = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_ambient");
			this.ambientSound.priority = 90;
			if(this.AmbientAudioPosition)
				this.ambientSound.transform.position = this.AmbientAudioPosition.position;
		}
		
		this.gameDataManager = GameDataManager.GetInstance();
	}

	public virtual IEnumerator Activate()
	{
		// Activate does nothing on a fixture that is already broken, which also stops StartOn from
		// starting a second loop after Start has resumed a saved broken state.
		if(this.isWorking)
		{
			this.isWorking = false;

			// Save the old broken state
			this.gameDataManager.SetData(this.isWorkingKey, this.isWorking);

			// Even if this isn't displayed, we need our loop to kick off for lighting effects
			if(this.AmbientAudio)
			{
				// With AlertAudio set the sparking loop starts through WaitForAlertSound;
				// otherwise it starts here.
				this.ambientSound.clip = this.AmbientAudio;
				this.ambientSound.Play();

				if(this.AlertAudio)
					StartCoroutine(WaitForAlertSound());
				else
					StartCoroutine(HandleSparking());
			}
			else
				StartCoroutine(HandleSparking());
		}
		yield return null;
	}

	public virtual IEnumerator WaitForAlertSound()
	{
		// Sparking starts at once, while the alert clip replaces the ambient clip only after the
		// ambient clip has finished playing.
		StartCoroutine(HandleSparking());
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(this.ambientSound));
		this.ambientSound.clip = this.AlertAudio;
		this.ambientSound.Play();
	}

	public virtual void Start()
	{
		this.guid = this.gameDataManager.GetGUID(this._transform.gameObject);
		// Add unique naming here
		this.isWorkingKey = this.guid + "_edmg_isworking";
		this.isWorking = this.gameDataManager.GetData(isWorkingKey, true);

		// Make sure the spark light is dark
		if(this.SparkLight)
		{
			this.SparkLight.range = 4.48f;
			this.SparkLight.intensity = 0.1f;
			this.SparkLight.enabled = false;
		}
		// Make sure the particles are hidden
		this.BrokenSparks.Stop();

		// Start up if previously we destroyed the light
		if(!this.isWorking)
			StartCoroutine(HandleSparking());

		if(StartOn)
			StartCoroutine(Activate());
	}


	public virtual IEnumerator HandleSparking()
	{
		// Until it's working
		while(!this.isWorking)
		{
			// A disabled component skips the burst but still waits the two-second pause, so the
			// loop carries on once the component is re-enabled and the fixture is still broken.
			if(this.enabled)
			{
				BrokenSparks.enableEmission = true;
				BrokenSparks.Play();
				damageSound.Play();

				if(SparkLight)
				{
					SparkLight.enabled = true;
					// The counter steps by the same 0.1 s as the wait, so a clip of about 0.5 s
					// gives about five flicker steps.
					for(float counter = 0; counter < damageSound.clip.length; counter += 0.1f)
					{
						SparkLight.intensity = Random.Range(0.25f, 1.0f);
						yield return new WaitForSeconds(0.1f);
					}
					SparkLight.enabled = false;
				}
				else
					yield return new WaitForSeconds(damageSound.clip.length);

				BrokenSparks.Stop();
				damageSound.Stop();
			}
			yield return new WaitForSeconds(2.0f);
		}

		BrokenSparks.enableEmission = false;
	}
	
}
