/*
 * Polls a battery slot every 1.5 seconds and switches an emergency beacon on or off to match its
 * power. It mirrors that state into the player data key "enabled_beacon" and drives an optional
 * status light and the signal sound.
 */
using UnityEngine;
[System.Serializable]
public class EmergencyBeaconBatteryTrigger : MonoBehaviour {
	public AudioClip SignalSound;
	public DoorStatusLight StatusLight;
	public string PlayerDataKeyName;
	public BatteryInsert BatterySlot;
	
	private Transform _transform;
	private AudioSource beaconAudio;
	private Collider _collider;
	private GameDataManager gameDataManager;
	private bool signaling=false;
	private float counter = 0;
	private float maxCount = 1.5f;
	
	virtual public void  Awake ()
	{
		_transform = transform;
		// Placing the beacon on the Ignore Raycast layer keeps it out of raycasts.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
		beaconAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_beacon");
		beaconAudio.clip = SignalSound;
		beaconAudio.priority = 90;
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
	}

	public bool IsSignaling() {
		return signaling;
	}

	virtual public void  Update ()
	{
		if(counter > maxCount)
		{
			counter = 0;
			if(!BatterySlot.HasPower()) {
				signaling = false;
				if(StatusLight)
					StatusLight.SetClosing();
				// Player data is written only when it differs from the battery state.
				if(gameDataManager.GetPlayerData("enabled_beacon", false)) {
					gameDataManager.SetPlayerData("enabled_beacon", false);
				}
			} else {
				signaling = true;
				if(!gameDataManager.GetPlayerData("enabled_beacon", false)) {
					gameDataManager.SetPlayerData("enabled_beacon", true);
				}
			}
			// A poll that finds the signal finished starts it again and shows the opening light,
			// while one that finds it still playing sets the light inactive. Without power, the
			// light ends each poll inactive, after SetClosing.
			if(signaling) {
				if(!beaconAudio.isPlaying) {
					if(beaconAudio.enabled)
						beaconAudio.Play();
					if(StatusLight)
						StatusLight.SetOpening();
				} else {
					if(StatusLight)
						StatusLight.SetInactive();
				}
			} else {
				if(beaconAudio.isPlaying)
					beaconAudio.Stop();
				if(StatusLight)
				StatusLight.SetInactive();
			}
		}
		counter += Time.deltaTime;
	}
}
