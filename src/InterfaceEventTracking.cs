/*
 * Marks a game event in player data. If any of its keys is newly set, it sends facility broadcast
 * messages and blinks a light group. It also adds media to the player's gallery each time it runs.
 * Awake looks up the player camera, menu handler, data manager and resource manager once. Activate
 * is a coroutine that finishes after a single frame.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class InterfaceEventTracking : MonoBehaviour {
	public string EventTrackingName;
	public string BroadcastMessageAudioName;
	public string[] BroadcastMessageAudioNames;
	public string[] OnEventAddPlayerDataKeys;
	public BlinkingLightGroup BlinkingLightGroupToActivate;

	public Texture2D[] MediaImages;
	public MovieTexture[] MediaMovies;
	
	private Transform _transform;
	
	private PlayerCamera playerCamera;
	private MenuUIHandler menuUIHandler;
	private GameDataManager gameDataManager;
	private ResourceManager resourceManager;
	private PlayerManager playerManager;
	
	public void Awake () {
		_transform = transform;
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerCamera = playerManager.GetPlayerCamera();
		menuUIHandler = playerManager.GetMenuUIHandler();
		gameDataManager = GameDataManager.GetInstance();
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager)); 
	}
	
	public IEnumerator Activate() {
		// valueSet becomes true if at least one key that had no value is written on this call. For
		// example, if EventTrackingName is already stored but one extra key is new, the broadcasts
		// and lights still fire.
		bool valueSet = false;
		if(string.IsNullOrEmpty(EventTrackingName) == false && gameDataManager.HasPlayerDataValue(EventTrackingName) == false) {
			valueSet = true;
			gameDataManager.SetPlayerData(EventTrackingName, true);
		}

		if(OnEventAddPlayerDataKeys != null && OnEventAddPlayerDataKeys.Length > 0) {
			for(int i = 0, l = OnEventAddPlayerDataKeys.Length; i < l; i++) {
				if(string.IsNullOrEmpty(OnEventAddPlayerDataKeys[i]) == false 
						&& gameDataManager.HasPlayerDataValue(OnEventAddPlayerDataKeys[i]) == false) {
					valueSet = true;
					gameDataManager.SetPlayerData(OnEventAddPlayerDataKeys[i], true);
				}
			}
		}
		
		if(valueSet == true) {
			if(string.IsNullOrEmpty(BroadcastMessageAudioName) == false) {
				FacilityBroadcastMessage broadcastMessage = new FacilityBroadcastMessage(BroadcastMessageAudioName);
				// BroadcastFacilityMessage is called statically on the ResourceManager class, not
				// through the instance found in Awake.
				ResourceManager.BroadcastFacilityMessage(broadcastMessage);
			}
	
			if(BroadcastMessageAudioNames != null && BroadcastMessageAudioNames.Length > 0) {
				// Each name in the array becomes its own message, sent after the single
				// BroadcastMessageAudioName one.
				for(int j = 0, m = BroadcastMessageAudioNames.Length; j < m; j++) {
					FacilityBroadcastMessage broadcastMessages = new FacilityBroadcastMessage(BroadcastMessageAudioNames[j]);
					ResourceManager.BroadcastFacilityMessage(broadcastMessages);
				}
			}

			if(BlinkingLightGroupToActivate) BlinkingLightGroupToActivate.DoBlink();
		}
		
		// This step sits outside the valueSet check, so the images (and movies, which may be null)
		// are passed to the gallery on every activation.
		if(MediaImages != null && MediaImages.Length > 0) 
			playerCamera.AddToGallery(MediaImages, MediaMovies);
		yield return null;
	}
	
	public void OnDrawGizmos () {
		Gizmos.DrawIcon (transform.position, "InterfaceEventTracking.png", true);
	}

}
