/*
 * When the player walks into the trigger, this flashes a scan light with a beep. It then checks
 * body-part health, stamina and oxygen against a threshold of 50 and broadcasts one facility
 * message for each failed check. Awake caches the player's attributes and creates the scanner's
 * audio source. OnTriggerEnter waits for Flash to finish, rebuilds scanMessages, and starts
 * PlayMessages. lastScan limits scans to one every 30 seconds, and isPlaying stops broadcasts from
 * overlapping.
 */
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class HealthScan : UnityEngine.MonoBehaviour
{
	public UnityEngine.Transform HealthScanner;
	public UnityEngine.Light ScanLight;
	public UnityEngine.AudioClip CheckSound;
	
	private UnityEngine.Transform _transform;
	private GameDataManager gameDataManager;
	private UnityEngine.AudioSource healthAudio;
	private PlayerAttributes playerAttributes;
	private MenuUIHandler menuUIHandler;
	/// <summary>
	/// -1 means "never scanned", so the first entry passes the cooldown test whatever Time.time is.
	/// </summary>
	private float lastScan = -1;
	private List<HealthScanMessage> scanMessages = new List<HealthScanMessage>();
	private bool isPlaying;

	public virtual void Awake ()
	{
		_transform = transform;
		// A trigger collider is moved to the Ignore Raycast layer so raycasts pass through the
		// scan volume.
		UnityEngine.Collider tempCollider = (UnityEngine.Collider) _transform.GetComponent(typeof(UnityEngine.Collider));
		if (tempCollider && tempCollider.isTrigger)
			gameObject.layer = UnityEngine.LayerMask.NameToLayer("Ignore Raycast");

		// Needs an object tagged Player that carries a PlayerManager; otherwise Awake throws.
		UnityEngine.Transform playerTransform = (UnityEngine.Transform) UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform));
		PlayerManager playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		playerAttributes = playerManager.GetPlayerAttributes();
		menuUIHandler = playerManager.GetMenuUIHandler();
		gameDataManager = GameDataManager.GetInstance();

		AudioManager audioManager = AudioManager.GetInstance();
		// The audio source is attached to HealthScanner's object, so HealthScanner must be
		// assigned in the inspector.
		healthAudio = audioManager.AddAudioSource(HealthScanner.gameObject, LowPassFilterLayer.Default, "_healthscan");
		healthAudio.priority = 10;
	}

	/// <summary>
	/// Returning IEnumerator makes Unity run this as a coroutine, which lets it wait for the flash
	/// before evaluating.
	/// </summary>
	public virtual IEnumerator OnTriggerEnter (UnityEngine.Collider col) {
		if (col.CompareTag("Player"))
			if (UnityEngine.Time.time - lastScan > 30 || lastScan < 0)
			{
				yield return StartCoroutine(Flash());
				scanMessages.Clear();
                // Any one limb below 50 adds a single message; for example, left leg 40 with all
                // others 100 gives one entry.
                if (playerAttributes.GetHeadHealth() < 50 
					|| playerAttributes.GetTorsoHealth() < 50
					|| playerAttributes.GetRightArmHealth() < 50
					|| playerAttributes.GetLeftArmHealth() < 50
					|| playerAttributes.GetRightLegHealth() < 50
					|| playerAttributes.GetLeftLegHealth() < 50)
					scanMessages.Add(HealthScanMessage.YourPhysicalHealthIsCompromised);
				if (playerAttributes.GetStamina() < 50) scanMessages.Add(HealthScanMessage.YourStaminaLevelIsLow);
				if (playerAttributes.GetOxygen() < 50) scanMessages.Add(HealthScanMessage.YourOxygenLevelIsLow);
				// If the previous broadcast is still inside its 5-second window, this scan's
				// messages are dropped rather than queued.
				if (!isPlaying && scanMessages.Count > 0) StartCoroutine(PlayMessages());
				// The cooldown is measured from the end of the flash, not from entry.
				lastScan = UnityEngine.Time.time;
			}
	}

	public virtual IEnumerator Flash ()
	{
		int i = 0;
		// Five toggles 0.25 s apart take about 1.25 s, and each toggle restarts CheckSound.
		while (i < 5)
		{
			if (ScanLight)
			{
				ScanLight.enabled = !ScanLight.enabled;
				healthAudio.clip = CheckSound;
				healthAudio.Play();
			}
			yield return new UnityEngine.WaitForSeconds(0.25f);
			i++;
		}
		// Forces the light back on after the odd number of toggles, whatever state it started in.
		if (ScanLight) ScanLight.enabled = true;
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(healthAudio));
	}

	public virtual IEnumerator PlayMessages ()
	{
        healthAudio.volume = 1;
		isPlaying = true;
		// All messages are broadcast in the same frame, each keyed by its enum name through
		// ToString.
		foreach (HealthScanMessage hsm in scanMessages)
		{
			FacilityBroadcastMessage fbm = new FacilityBroadcastMessage(hsm.ToString());
			fbm.audioSources = new UnityEngine.AudioSource [] { healthAudio };
			ResourceManager.BroadcastFacilityMessage(fbm);
		}
		// isPlaying is held for a fixed 5 seconds, however long the messages actually play.
		yield return new UnityEngine.WaitForSeconds(5);
		isPlaying = false;
	}

	public virtual void Main ()
	{
	}
}
