/*
 * Drives ambient light events for the player. After each qualifying scene load and a five-second
 * delay, a loop fires every 30 seconds in three named scenes and flickers either the flashlight or
 * one nearby light. The ShadowRenderCheck list is gathered again on each such load, and
 * StopAllCoroutines there cancels the previous loop along with any flickers this component
 * started.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PlayerEventManager : MonoBehaviour {
	private Transform _transform;
	private Flashlight flashlight;

	public float SecondsPerEvent = 7f;
	public LayerMask PoltergeistLayerMask;
	public LayerMask MovableObjectLayerMask;
	public LayerMask DoorLayerMask;
	public float MoveableForceModifier = 80f;
	public Transform Manifestation;
	public float EventRadius = 10f;
	public Transform ManifestationObject;
	public ParticleSystem GhostTrail;

	private bool eventSent;
	private GameObject footstepObject;
	private PlayerHelmet playerHelmet;
	private PlayerAudio playerAudio;
	private PlayerAttributes playerAttributes;
	private GameDataManager gameDataManager;

	/// <summary>
	/// Every ShadowRenderCheck in the loaded scenes, refreshed by OnSceneLoaded.
	/// </summary>
	private ShadowRenderCheck[] ShadowRenderChecks;
	/// <summary>
	/// Time of the last FlickerLights attempt; -1 means none yet.
	/// </summary>
	private float lastFlickerAttempt = -1f;
	/// <summary>
	/// The light flickered most recently, so the same light is not picked twice in a row.
	/// </summary>
	private Transform lastLightFlicker;

	public void Awake() {
		_transform = GetComponent<Transform>();
		
		gameDataManager = GameDataManager.GetInstance();

		AudioManager am = AudioManager.GetInstance();

		ShadowRenderChecks = FindObjectsOfType(typeof(ShadowRenderCheck)) as ShadowRenderCheck[];
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public void OnDestroy() {
	}

	public IEnumerator HandleLightsFlickering() {
		while (true) {
			// Each pass picks the flashlight or the lights with equal odds; in other scenes the
			// loop only waits.
			if ((SceneManager.GetActiveScene().name == "Lab1" || SceneManager.GetActiveScene().name == "Storage1" || SceneManager.GetActiveScene().name == "Storage2")) {
				if (Random.value <= 0.5f)
					FlickerFlashlight();
				else
					FlickerLights();
			}
			yield return new WaitForSeconds(30);
		}
	}

	public void Start() {
		flashlight = (Flashlight)_transform.GetComponentInChildren(typeof(Flashlight));

		var playerManager = (PlayerManager)_transform.GetComponent(typeof(PlayerManager));
		playerAudio = playerManager.GetPlayerAudio();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerHelmet = playerManager.GetPlayerHelmet();

		StartCoroutine(WaitToStartEventHandling());
	}

	/// <summary>
	/// Death, ExitGame and EscapeLoadGame unsubscribe, so no later load is handled; Introduction
	/// only skips the restart.
	/// </summary>
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		// This should be it then
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
			SceneManager.sceneLoaded -= OnSceneLoaded;

		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {
			ShadowRenderChecks = FindObjectsOfType(typeof(ShadowRenderCheck)) as ShadowRenderCheck[];
			StopAllCoroutines();
			StartCoroutine(WaitToStartEventHandling());
		}
	}

	public IEnumerator WaitToStartEventHandling() {
		yield return new WaitForSeconds(5f);
		// Starts the loop only if the component is enabled when the delay ends.
		if (enabled) StartCoroutine(HandleLightsFlickering());
	}

	private void FlickerLights() {
		// Dont flicker too often...
		if (lastFlickerAttempt < 0 || (Time.time - lastFlickerAttempt > 5f)) {
			// Takes only the first near-player light that differs from lastLightFlicker and
			// flickers it for 1.5 to 3 seconds.
			for (int i = 0; i < ShadowRenderChecks.Length; i++) {
				ShadowRenderCheck shadowCheck = ShadowRenderChecks[i];
				if (shadowCheck.IsNearPlayer()) {
					if (lastLightFlicker != shadowCheck.GetTransform()) {
						lastLightFlicker = shadowCheck.GetTransform();
						StartCoroutine(shadowCheck.StartFlicker(Random.Range(1.5f, 3)));
						break;
					}
				}
			}
			// The time and scene name are recorded even when no light qualified, so the 5-second
			// throttle still applies.
			lastFlickerAttempt = Time.time;
			gameDataManager.SetPlayerData("flicker_lights_last_level", SceneManager.GetActiveScene().name);
			return;
		}
	}

	public void FlickerNearbyLights(float maxDuration) {
		// Unlike FlickerLights, this has no throttle and flickers every nearby light, skipping one
		// only if it equals the light flickered just before it.
		for (int i = 0; i < ShadowRenderChecks.Length; i++) {
			ShadowRenderCheck shadowCheck = ShadowRenderChecks[i];
			if (shadowCheck.IsNearPlayer()) {
				if (lastLightFlicker != shadowCheck.GetTransform()) {
					lastLightFlicker = shadowCheck.GetTransform();
					StartCoroutine(shadowCheck.StartFlicker(maxDuration));
				}
			}
		}
	}

	private void FlickerFlashlight() {
		// The cast truncates the random value between 1.5 and 3 to a whole number before it is
		// passed as the duration.
		if (flashlight.IsActive())
			StartCoroutine(flashlight.StartFlicker((int) Random.Range(1.5f, 3)));
	}
}
