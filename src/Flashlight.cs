/*
 * A head-mounted spot light that trails the player with a slight lag and drains helmet power while
 * it is lit. Awake finds the helmet, the head bob and the UI through PlayerManager, and creates a
 * click audio source. Start forces the light off. TurnOn, Intensify, Detensify and TurnOff switch
 * between a standard and a power set of intensity, angle and range, and each one plays the click.
 * HandleUIAction acts only while the helmet is powered. Update turns the light off when the helmet
 * is inactive or out of power.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Flashlight : MonoBehaviour {

	public AudioClip FlashlightSound;
	
	private Light _light;
	private Transform _transform;
	
	private PlayerHelmet playerHelmet;
	
	private AudioSource flashlightAudio;
	
	private Transform _parent;
	
	private Transform player;
	private PlayerUI playerUI;
	private Headbob headbob;
	
	/// <summary>
	/// TurnOff leaves this angle on the light when it switches it off.
	/// </summary>
	private float spotAngle = 91;

	public float StandardRange = 22.0f;
	
	public float StandardSpotAngle = 91.0f;
	
	public float StandardIntensity = 0.85f;
	
	public float PowerRange = 27.0f;
	
	public float PowerSpotAngle = 125.0f;
	
	public float PowerIntensity = 0.75f;
	
	private bool isIntensified = false;
	
	private float keyCounter;
	private float powerCounter = 0;
	private bool powerIsIntensified = false;
	
	public void Awake () {
		_transform = this.transform;
		
		_parent = _transform.parent;
		
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		var playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		headbob = (Headbob)playerManager.GetHeadbob();
		playerUI = (PlayerUI)playerManager.GetPlayerUI();
		
		var cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		var audioManager = AudioManager.GetInstance();
		flashlightAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Helmet, "_flashlight", cullee) as AudioSource;
		flashlightAudio.clip = FlashlightSound;
		flashlightAudio.priority = 50;
	}
	
	public void Start () {
		_light = (Light) _transform.GetComponent(typeof(Light));
		// Zeroing the intensity and disabling the light makes IsOn report off until something
		// turns it on.
		_light.intensity = 0;
		_light.enabled = false;
		_light.spotAngle = 0;
		_light.bounceIntensity = 0;
	}
	
	public bool IsActive() {
		return _light.enabled;
	}
	
	public IEnumerator StartFlicker(int seconds) {
		// Flicker only runs while the light has intensity and the helmet is active and closed. It
		// randomizes intensity each frame for the given seconds, then sets StandardIntensity,
		// which also ends any power mode.
		if (_light.intensity>0 && playerHelmet.IsActive() && !playerHelmet.IsOpen()) {
			float t = 0;
			while (t<seconds) {
				_light.intensity = UnityEngine.Random.Range(0, 1.0f);
				t += Time.deltaTime;
				
				yield return null;
			}		
			_light.intensity = StandardIntensity;
		}
		yield return null;
	}
	
	public void TurnOn () {
		flashlightAudio.Play();
		_light.enabled = true;
		_light.intensity = StandardIntensity;
		_light.spotAngle = StandardSpotAngle;
		_light.range = StandardRange;
	}
	
	public void Intensify () {
		flashlightAudio.Play();
		_light.enabled = true;
		_light.intensity = PowerIntensity;
		_light.spotAngle = PowerSpotAngle;
		_light.range = PowerRange;
		isIntensified = true;
	}
	
	public void Detensify () {
		flashlightAudio.Play();
		_light.enabled = true;
		_light.intensity = StandardIntensity;
		_light.spotAngle = StandardSpotAngle;
		_light.range = StandardRange;
		isIntensified = false;
	}
	
	public bool IsIntensified() {
		// The result comes from the current intensity, so it is true whenever intensity is about
		// PowerIntensity; after TurnOff the intensity is 0, so it is false.
		return Mathf.Approximately(_light.intensity, PowerIntensity);
	}
	
	public void TurnOff () {
		flashlightAudio.Play();
		_light.enabled = false;
		_light.intensity = 0;
		// The range is left as is; TurnOn or Intensify sets it again.
		_light.spotAngle = spotAngle;
	}
	
	public bool IsOn() {
		return _light.enabled;
	}
	
	private Quaternion lastRotation;
	private Vector3 lastPosition;
	
	private float lagCounter;
	
	private float lateSpeed = 5.0f;
	
	public void EnableFlashlight() {
		TurnOn();
	}
	
	public bool IsValidUIAction(UIAction action) {
		return (action == UIAction.FlashlightOn || action == UIAction.FlashlightOff);
	}
	
	public IEnumerator HandleUIAction(UIAction action) {
		
		if (playerHelmet.IsPowered()) {
			// FlashlightOn also needs an active helmet. It posts the analytics event even when the
			// light is already on, and turns the light on only if it is off.
			if (action == UIAction.FlashlightOn) {
				if (playerHelmet.IsActive()) {
					StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Helmet, "flashlight_on", "true"));
					if (!IsOn()) {
						EnableFlashlight();
					}
				}
				
			} else if (action == UIAction.FlashlightOff) {
				if (playerHelmet.IsActive() && IsOn()) {
					TurnOff();					
				}
			}
		}
		
		yield return null;
	}
	
	public void OnEnable() {
		// Snapping to the parent rotation and to the offset (0.75 back, 2 up and 0.25 right along
		// the light's own axes), then seeding the last pose, keeps the first frames from easing in
		// from a stale pose.
		_transform.rotation = _parent.rotation;
		_transform.position = 
			player.position + _transform.forward * -0.75f + (_transform.up * 2)
			+ _transform.right * 0.25f;

		lastRotation = _transform.rotation;
		lastPosition = _transform.position;
	}
	
	public void Update() {
		
		// The target pose is sampled about every 0.1 s, and the light eases toward that slightly
		// old target between samples, which gives the lag.
		if (lagCounter>0.1f) {
			lagCounter = 0;
			lastRotation = _parent.rotation;
			
			lastPosition = player.position + _transform.forward * -0.75f + ( _transform.up * 2)
				+ _transform.right * 0.25f;
		}
		
		lagCounter += Time.deltaTime;
		
		// While the player moves, the light follows the live offset at double rate, about 5 ×
		// 0.0167 × 2 ≈ 0.17 of the gap per frame at 60 fps. When the player stands still, it eases
		// toward the last sampled position.
		if (headbob.IsMoving()) {
			_transform.position = 
				Vector3.Lerp(_transform.position, 
					player.position + _transform.forward * -0.75f + ( _transform.up * 2)
					+ _transform.right * 0.25f
					, lateSpeed * Time.deltaTime * 2);
		} else {
			_transform.position = 
				Vector3.Lerp(_transform.position, lastPosition, lateSpeed * Time.deltaTime);
		}
		
		// all the time, lerp for a slight lag
		_transform.rotation = 
			Quaternion.Lerp(_transform.rotation, lastRotation, lateSpeed * Time.deltaTime);
		
		if (playerHelmet.IsActive()) {
			if (IsOn()) {
				if (playerHelmet.HasPower()) {
					// About 0.05 power is drained for each second the light is lit and the helmet
					// active, since the counter only grows in that branch.
					if (powerCounter>=1f) {
						playerHelmet.UsePowerPerSecond(0.05f);	
						powerCounter = 0;
					}
					powerCounter+=Time.deltaTime;
				} else {
					// Running out of power switches the light off, and TurnOff plays the click.
					TurnOff();
				}
			}
		} else {
			if (IsOn()) {
				TurnOff();
			}
		}
	}
}
