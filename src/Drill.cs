/*
 * Animates a powered drill: while switched on and powered, it spins and sinks along local Z for
 * twelve seconds with looping sound and smoke, then backs out for six and snaps to its start
 * position. Awake wires up audio, restores the on/off flag from saved data and starts the
 * power-draw loop; Start checks once per second whether to run a cycle. Activate flips and saves
 * the flag that both loops read.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Drill : MonoBehaviour {
	
	public float RotationRate = 5.0f;
	
	public AudioClip RotateSound;
	public float RotateSoundPitch = 1.0f;
	public float DrillSoundMinDistance = 2.0f;
	
	public ParticleSystem DrillSmoke;
	
	private Transform _transform;
	private AudioSource drillSound;
	
	private PowerConsumer powerConsumer;
	
	
	private GameDataManager gameDataManager;
	private bool isOn = true;
	
	
	private bool isBusy;
	
	public virtual void Awake() {
		_transform = transform;
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		AudioManager manager = AudioManager.GetInstance();
		drillSound = manager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_drill", cullee);
		
		drillSound.minDistance = DrillSoundMinDistance;
		
		gameDataManager = GameDataManager.GetInstance();
		// The current isOn (true) is passed as the fallback, so a saved value replaces the
		// default.
		isOn = gameDataManager.GetData(_transform.gameObject, isOn);
		
		powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
		
		StartCoroutine( StartHandlingPower() );
	}
	
	public virtual IEnumerator Activate() {
		isOn = !isOn;
		gameDataManager.SetData(_transform.gameObject, isOn);
		yield return null;
	}
	
	public virtual IEnumerator Start() {
		
		while (true) {
			// Each drilling cycle is awaited to completion before the next one-second check, so
			// switching off or losing power does not cut a cycle short.
			if (this.enabled && isOn && powerConsumer.HasPower()) {
				yield return StartCoroutine(HandleDrilling());
			}
			yield return new WaitForSeconds(1);
		}
		
	}
	
	public virtual IEnumerator StartHandlingPower() {
		yield return new WaitForSeconds( Random.Range(0.01f, 0.1f) ); // allow other components to register themselves
		StartCoroutine( HandlePower() );
	}
	
	public virtual IEnumerator HandlePower() {
		while (true) {
			if (isOn && powerConsumer.HasPower()) {
				powerConsumer.UsePowerPerSecond();
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	public virtual IEnumerator HandleDrilling() {
		float secs = 0;
		
		Vector3 startingPos = _transform.position;
		
		drillSound.clip = RotateSound;
		drillSound.loop = true;
		drillSound.pitch = RotateSoundPitch;
		drillSound.Play();
		DrillSmoke.Play();
		
		Vector3 rotateDir = new Vector3(0,0,RotationRate);
		Vector3 moveDir = new Vector3(0,0,-0.35f);
		
		float randWait = Random.Range(0.12f, 0.16f);
		
		while(secs < 12) {
			_transform.Rotate(rotateDir * Time.deltaTime);
			_transform.Translate(moveDir * Time.deltaTime);
			secs += Time.deltaTime;
			yield return null;
		}
		
		DrillSmoke.Stop();
		
		secs = 0;
		while(secs < 6) {
			// Reversing at twice the sinking speed for half the time undoes the descent: 0.35 × 12
			// = 0.7 × 6 = 4.2 units.
			_transform.Translate(moveDir * -2 * Time.deltaTime);
			secs += Time.deltaTime;
			yield return null;
		}
		// Frame-by-frame time sums are not exact, so the position is reset outright.
		_transform.position = startingPos;
		
		drillSound.Stop();
	}

	
}
