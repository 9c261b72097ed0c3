/*
 * Drives periodic earthquakes: Update counts elapsed time and, every 1200–1800 seconds, starts the
 * Tremor coroutine unless one is already running. Tremor broadcasts a facility warning, stores an
 * increased tremor count in player data and plays the rumble clip. If the player is not on or in
 * the cargo transport, it also shakes the camera, pushes nearby resting rigidbodies and hanging
 * lights, and may break electric objects. It shows dust effects at intervals. The shake time is
 * half the rumble clip's length and is computed once in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Earthquake : MonoBehaviour
{
	public AudioClip EarthquakeSoundEnd;
	
	private LaboratoryExplosion labExplosion;
	private Transform _transform;
	private Transform player;
	private Headbob headbob;
	private PhysicsFPSWalker physicsFPSWalker;
	private AudioSource earthquakeAudio;
	private ResourceManager resourceManager;
	private PlayerVocalAudio playerVocalAudio;
	private CargoTransport cargoTransport;
	private CargoTransportPlayerMonitor cargoTransportPlayerMonitor;
	private GameDataManager gameDataManager;
	/// <summary>
	/// Half the clip length; for a 10 s clip, shakes last 5 s and dust appears every 1.25 s.
	/// </summary>
	private float duration;
	private List<Rigidbody> hangingLightRigidbodies = new List<Rigidbody> ();
	private int earthquakeCount = 0;
	private bool isShaking = false;
	/// <summary>
	/// The first interval is fixed at 1200 s; later ones are random.
	/// </summary>
	private float maxCounter = 1200f;
	private float counter = 0f;

	public void Awake ()
	{
		_transform = transform;
		player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		headbob = playerManager.GetHeadbob ();
		physicsFPSWalker = playerManager.GetPhysicsFPSWalker ();
		playerVocalAudio = playerManager.GetPlayerVocalAudio ();

		AudioManager audioManager = AudioManager.GetInstance ();
		earthquakeAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_earthquake");
		earthquakeAudio.minDistance = 35f;
		earthquakeAudio.volume = 3f;
		earthquakeAudio.clip = EarthquakeSoundEnd;
		earthquakeAudio.priority = 100;
		duration = EarthquakeSoundEnd.length * 0.5f;
		
		gameDataManager = GameDataManager.GetInstance ();
	}

	public void Start ()
	{
		ShadowRenderCheck[] shadowRenderChecks = (ShadowRenderCheck[])FindObjectsOfType (typeof(ShadowRenderCheck)) as ShadowRenderCheck[];
		for (int i = 0, l = shadowRenderChecks.Length; i < l; i++) {
			if (shadowRenderChecks [i].GetLightFixtureType () == LightFixtureType.Hanging) {
				// Hanging fixtures are expected to have a parent that carries the swinging
				// Rigidbody.
				hangingLightRigidbodies.Add ((Rigidbody)shadowRenderChecks [i].GetTransform ().parent.GetComponent (typeof(Rigidbody)));
			}
		}

		resourceManager = (ResourceManager)GameObject.FindWithTag ("PlayerDataManager").GetComponent (typeof(ResourceManager));
		GameObject ct = GameObject.FindWithTag ("CargoTransport");
		if (ct) {
			cargoTransport = (CargoTransport)ct.GetComponent (typeof(CargoTransport));
			cargoTransportPlayerMonitor = (CargoTransportPlayerMonitor)ct.GetComponentInChildren (typeof(CargoTransportPlayerMonitor));
		}

		// Reads the saved count, falling back to the current value of 0 on a fresh save.
		earthquakeCount = gameDataManager.GetPlayerData ("tremor_count", earthquakeCount);
		LaboratoryExplosion[] ge = (LaboratoryExplosion[])FindObjectsOfType (typeof(LaboratoryExplosion)) as LaboratoryExplosion[];
		if (ge != null && ge.Length > 0) {
			labExplosion = ge [0];
		} else {
			DebugLogging.LogWarning ("Earthquake: no LaboratoryExplosion found");
		}
	}

	public bool IsShaking ()
	{
		// Reflects the rumble audio, which can outlast the isShaking flag when the player is not
		// shaken.
		return earthquakeAudio.isPlaying;
	}

	public IEnumerator Tremor (bool doShakePlayer)
	{
		isShaking = true;
		ResourceManager.BroadcastFacilityMessage (new FacilityBroadcastMessage ("WarningMinorTremorsDetected"));
		earthquakeCount++;
		gameDataManager.SetPlayerData ("tremor_count", earthquakeCount);

		// Places the rumble 8 units below the player so it seems to come from underground.
		earthquakeAudio.transform.position = player.position - new Vector3 (0, 8, 0);
		earthquakeAudio.Play ();

		if (doShakePlayer) {
			playerVocalAudio.SetWhoa ();
			
			StartCoroutine (headbob.Shake (duration, 0.5f));
			StartCoroutine (NearbyShakes (player.position, 20f));
	
			// Four waits of a quarter duration each, so isShaking stays true for the full shake
			// time.
			for (int i = 0; i < 4; i++) {
				yield return new WaitForSeconds (duration * 0.25f);
				if (labExplosion) {
					labExplosion.ShowAmbientDustEffects ();
				}
			}
		}
		// Without player shaking there are no waits, so the flag clears in the same frame the
		// tremor starts.
		isShaking = false;
	}

	// Update is called once per frame
	public void Update ()
	{
		// periodically cause an earthquake to happen
		if (enabled && !(counter < maxCounter)) {
			counter = 0f;
			// Counter is reset before the isShaking check, so a tremor skipped while one is
			// running waits a whole new interval.
			maxCounter = Random.Range (1200f, 1800f);
			
			bool doShakePlayer = true;
			if (cargoTransport && cargoTransport.IsActivated ()) {
				doShakePlayer = false;
			}
			if (cargoTransportPlayerMonitor && cargoTransportPlayerMonitor.IsPlayerInCollider ()) {
				doShakePlayer = false;
			}

			// Guards against overlapping tremors, which would double-count and restart the audio.
			if(!isShaking) StartCoroutine (Tremor (doShakePlayer));
		}

		// editor shortcut
		if (! isShaking && PlayerManager.IsEditor && Input.GetKeyDown (KeyCode.Alpha8) && Input.GetKey (KeyCode.LeftShift)) {
			StartCoroutine (Tremor (true));
		}
		counter += Time.deltaTime;
	}

	public IEnumerator NearbyShakes (Vector3 center, float radius)
	{
		Collider[] hitColliders = Physics.OverlapSphere (center, radius);
		for (var i = 0; i < hitColliders.Length; i++) {
			StartCoroutine (ShakeObjects (hitColliders [i].transform)); 
		}

		foreach (Rigidbody hlr in hangingLightRigidbodies) {
			// Each light gets its own random horizontal push of up to 9 per axis, with a small
			// upward part, scaled by 0.7–1.
			Vector3 force = new Vector3 (Random.Range (-9f, 9f), 1.8f, Random.Range (-9f, 9f)) * (Random.Range (.7f, 1f));
			// Lights are pushed in turn, 30 frames each; an inactive light skips its frames
			// without yielding.
			for (int i = 0; i < 30; i++) {
				if (hlr.gameObject.activeInHierarchy) {
					hlr.AddForce (force);
					yield return null;
				}
			}
		}
	}

	public IEnumerator ShakeObjects (Transform t)
	{
		if (t.gameObject.activeSelf) {
			RigidbodyAudio ra = (RigidbodyAudio)t.GetComponent (typeof(RigidbodyAudio));
			if (ra) {
				Vector3 force = new Vector3 (9f, 1.8f, 9f) * .75f;
				float counter = 0;
				while (counter < duration) {
					// Only resting bodies are pushed, so objects already moving aren't accelerated
					// further.
					if (ra.GetRigidbody () && ra.IsResting ()) {
						ra.GetRigidbody ().AddForce (force);
					}
					counter += Time.deltaTime;
					yield return new WaitForFixedUpdate ();
				}
			}

			ElectricDamage ed = (ElectricDamage)t.GetComponentInChildren (typeof(ElectricDamage));
			if (ed) {
				// After a 5 s delay, an electric object has a 50% chance of breaking if it can.
				yield return new WaitForSeconds (5f);
				if (Random.value > .5f && ed.CanBreak ())
					ed.DoBreak ();
			}
		}
	}
}
