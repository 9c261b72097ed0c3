/*
 * Controls a tap or shower the player switches on and off. While water runs it loops audio, gives
 * drinks for health and stamina, drains the level's water and refills water bottles that enter its
 * trigger. WaterParticles.enableEmission acts as the on/off state that Activate, OnTriggerEnter,
 * GetCurrentActivableUIAction, AutoShutOff and HandleGrabWater all read or write. HandleGrabWater
 * runs every frame while water flows, and it turns the water off when the level runs dry or the
 * player moves away. Each change of state is saved through gameDataManager.SetData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class WaterSource : MonoBehaviour
{
	public AudioClip WaterAudio;
	public AudioClip WaterOffAudio;
	public AudioClip[] DrinkAudio;
	public float WaterMinDistance = 1;
	private AudioSource sinkAudio;
	private Transform _transform;
	private PlayerAttributes playerAttributes;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private Transform player;
	private PlayerHistory playerHistory;
	private PlayerHelmet playerHelmet;
	private Activatable activatable;
	private GameDataManager gameDataManager;
	private Rewired.Player replayer;
	private GameDataSerializable gameDataSerializable;
	private LevelResource levelResource;
	public bool IsShower;
	public ParticleSystem WaterParticles;
	public ParticleSystem WaterEnhanceParticles;
	public bool PlayerCanDrink = true;
	/// <summary>
	/// Caches the WaterBottle lookup for each collider, including null for colliders without a
	/// bottle, so GetComponent runs once per collider.
	/// </summary>
	Dictionary<Transform, WaterBottle> colliderBottles = new Dictionary<Transform, WaterBottle>();
	WaterBottle collisionWaterBottle;
	/// <summary>
	/// Refills are limited to one every 2 s across all bottles combined.
	/// </summary>
	private float lastRefill;
	
	public virtual void Awake ()
	{
		_transform = transform;
		replayer = Rewired.ReInput.players.GetPlayer(0);
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent (typeof(GameDataSerializable));
		// Awake throws here so a missing component fails at load instead of on first use.
		if (!gameDataSerializable)
			throw new UnityException ("Missing GameDataSerializable component!");
		gameDataManager = GameDataManager.GetInstance ();
		if (!gameDataManager)
			throw new UnityException ("GameDataManager instance not found!");
		ResourceManager resourceManager = ((GameObject)GameObject.FindWithTag ("PlayerDataManager")).GetComponent (typeof(ResourceManager)) as ResourceManager;
		levelResource = resourceManager.GetCurrentLevelResource ();
		player = GameObject.FindGameObjectWithTag ("Player").transform;
		playerAttributes = (PlayerAttributes)player.GetComponent (typeof(PlayerAttributes));
		playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		playerVocalAudio = (PlayerVocalAudio)player.Find ("PlayerVocals").GetComponent (typeof(PlayerVocalAudio));
		playerHistory = (PlayerHistory)player.Find ("PlayerHistory").GetComponent (typeof(PlayerHistory));
		playerHelmet = (PlayerHelmet)player.Find ("Neck/PlayerCamera/PlayerHelmet").GetComponent (typeof(PlayerHelmet));
		// If no particle system is assigned, the one on this object is used.
		if (!WaterParticles) {
			WaterParticles = (ParticleSystem)_transform.GetComponent(typeof(ParticleSystem));
		}
		AudioManager audioManager = AudioManager.GetInstance ();
		// The audio source sits on the particle system's object, so the sound comes from where the
		// water flows.
		sinkAudio = audioManager.AddAudioSource (((Transform)WaterParticles.GetComponent (typeof(Transform))).gameObject,
		                                         LowPassFilterLayer.Default, "_sink");
		sinkAudio.playOnAwake = false;
		sinkAudio.volume = 0.4f;
		sinkAudio.minDistance = WaterMinDistance;
		sinkAudio.priority = 8;
		activatable = (Activatable)_transform.GetComponent (typeof(Activatable));
		// This subscription is removed in OnDestroy, and also when the Death or ExitGame scene
		// loads.
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void Start(){
		WaterParticles.enableEmission = false;
		WaterParticles.Stop ();
		if (WaterEnhanceParticles){
			WaterEnhanceParticles.enableEmission = false;
			WaterEnhanceParticles.Stop();
		}
	}

	public virtual void OnDestroy(){
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode){
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
		// The Rewired player 0 is fetched again after any scene load except Death, ExitGame and
		// Introduction.
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
			replayer = Rewired.ReInput.players.GetPlayer(0);
	}
	
	public virtual void OnTriggerEnter(Collider col){
		if (WaterParticles.enableEmission) {
			if (Time.time - lastRefill > 2f){
				if (!colliderBottles.ContainsKey(col.transform)){
					collisionWaterBottle = (WaterBottle)col.transform.GetComponent(typeof(WaterBottle));
					colliderBottles.Add(col.transform, collisionWaterBottle);
				}
				// Returns the cached entry, which is null for colliders without a bottle, so they
				// are skipped.
				collisionWaterBottle = colliderBottles[col.transform];
				if (collisionWaterBottle){
					collisionWaterBottle.Refill ();	
					lastRefill = Time.time;
				}
			}
		}
	}
	
	public virtual UIAction GetCurrentActivableUIAction ()
	{
		// A shower and a non-drinkable tap show TurnOn or TurnOff from the current state. A
		// drinkable tap always shows Drink.
		return IsShower ? (WaterParticles.enableEmission ? UIAction.TurnOff : UIAction.TurnOn) : (PlayerCanDrink ? UIAction.Drink : (WaterParticles.enableEmission ? UIAction.TurnOff : UIAction.TurnOn));
	}
	
	public virtual IEnumerator Activate ()
	{
		// Without water, activating does nothing. A shower gives 5 stamina on every activation,
		// including when it is turned off.
		if (levelResource.HasWater ()) {
			if (IsShower){
				HealthModification hm = new HealthModification();
				hm.stamina = 5;
				playerAttributes.ApplyHealthModification(hm, true);
			}
			// Toggles the state. Turning off makes an already running HandleGrabWater loop end on
			// the next frame.
			WaterParticles.enableEmission = !WaterParticles.enableEmission;
			if (WaterEnhanceParticles)
				WaterEnhanceParticles.enableEmission = WaterParticles.enableEmission;
			if (WaterParticles.enableEmission)
				StartCoroutine (HandleGrabWater ());
			// Drinkable taps turn themselves off 1.5 s after each activation, which also ends the
			// HandleGrabWater loop.
			if (!IsShower && PlayerCanDrink)
				StartCoroutine (AutoShutOff());
			gameDataManager.SetData (_transform.gameObject, WaterParticles.enableEmission);
		}
		yield return null;
	}

	public virtual IEnumerator AutoShutOff ()
	{
		yield return new WaitForSeconds(1.5f);
		WaterParticles.enableEmission = false;
		WaterParticles.Stop();
		if (WaterEnhanceParticles){
			WaterEnhanceParticles.enableEmission = false;
			WaterEnhanceParticles.Stop();
		}
	}
	
	public virtual IEnumerator HandleGrabWater ()
	{
		sinkAudio.clip = WaterAudio;
		sinkAudio.loop = true;
		sinkAudio.Play ();
		float counter = 0;
		float lastDrink = 0f;
		if (!WaterParticles.isPlaying)
			WaterParticles.Play ();
		if (WaterEnhanceParticles && !WaterEnhanceParticles.isPlaying)
			WaterEnhanceParticles.Play ();
		while (WaterParticles.enableEmission) {
			// The squared distance limit of 15 means the water turns off once the player is more
			// than about 3.87 units away.
			if (!levelResource.HasWater() || ((_transform.position - player.position).sqrMagnitude > 15)){
				WaterParticles.enableEmission = false;
				gameDataManager.SetData (_transform.gameObject, WaterParticles.enableEmission);
				if (WaterEnhanceParticles)
					WaterEnhanceParticles.enableEmission = false;
			}
			// lastDrink starts at 0, so the first drink comes on the first frame once game time is
			// past 2 s. A drinkable tap that shuts off after 1.5 s therefore gives at most one
			// drink per activation. DrinkAudio must not be empty.
			if (PlayerCanDrink && Time.time - lastDrink > 2f){
				playerVocalAudio.Speech(DrinkAudio[Random.Range(0, DrinkAudio.Length)]);
				HealthModification hm = new HealthModification();
				hm.health = 1.5f;
				hm.stamina = 5;
				playerAttributes.ApplyHealthModification (hm, true);
				playerHistory.LogPlayerEvent (PlayerEvent.DrinkFromSink);
				lastDrink = Time.time;
			}
			// Running water calls UseWater(0.08) about once every 1.01 s.
			if (counter > 1.01f) {
				levelResource.UseWater(0.08f);
				counter = 0;
			}
			counter += Time.deltaTime;
			yield return null;
		}
		if (WaterParticles.isPlaying)
			WaterParticles.Stop ();
		if (WaterEnhanceParticles && WaterEnhanceParticles.isPlaying)
			WaterEnhanceParticles.Stop ();
		sinkAudio.Stop ();
		// Saves the off state, then plays WaterOffAudio once if it is set.
		gameDataManager.SetData (_transform.gameObject, WaterParticles.enableEmission);
		if (WaterOffAudio) {
			sinkAudio.clip = WaterOffAudio;
			sinkAudio.loop = false;
			sinkAudio.Play();
		}
	}
}
