/*
 * Runs a cargo ship's engine sound and thrust, its crash effects, and whether the outdoor terrain
 * renders. Awake looks up the player and its helmet, and Start records the engine pitch. Start
 * then launches HandleCargoShip2, which every frame uses the helmet's indoor check and the door
 * states to set terrain visibility and engine volume. EnableCrashState starts wind, beeping, metal
 * and wind audio and breaks the doors on timers, and DisableCrashState stops those sounds.
 * StartEngines and StopEngines ramp engine pitch through HandleEnginePitch and switch the thrust
 * particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CargoShip2 : MonoBehaviour {

	public AudioSource[] EngineAudio;
	public ParticleSystem[] EngineThrust;
	public StandardDoor LeftDoor;
	public StandardDoor RightDoor;
	public AudioSource BeepingAudio;
	public AudioSource[] MetalCrashingAudio;
	public AudioSource[] WindAudio;
	public AudioClip DoorBreakSound;

	public ParticleSystem WindParticles;
	public bool ToggleCrash = false;

	public Terrain OutdoorTerrain;

	private bool doCrash = false; 
	private Transform player;
	private bool busy = false;
	private PlayerHelmet playerHelmet;
	private float initialBloom;
	private bool isCrashing = false;
	private bool playerInteracted = false;
	private bool isCulled = false;
	private float engineStartingPitch;


	// Use this for initialization
	public virtual void Awake () {
		// Needs an object tagged Player that carries a PlayerManager. The helmet found here is
		// polled every frame by HandleCargoShip2.
		player = GameObject.FindGameObjectWithTag("Player").transform;
		PlayerManager playerManager = player.GetComponent(typeof(PlayerManager)) as PlayerManager;
		playerHelmet = playerManager.GetPlayerHelmet();
		WindParticles.enableEmission = false; 
    }

    public virtual IEnumerator Start() {
    	// The first engine source's inspector pitch is the target of the ramp-up and the ceiling
    	// of the ramp-down in HandleEnginePitch.
    	engineStartingPitch = EngineAudio[0].pitch;
    	yield return new WaitForSeconds(0.25f);

    	StartCoroutine(HandleCargoShip2());
    }

    public virtual void EnableCrashState() {
    	isCrashing = true;
    	WindParticles.enableEmission = true;
		BeepingAudio.Play();
    	
    	// PLay the looping metal creaking and collapsing audio.
    	foreach(AudioSource audio in MetalCrashingAudio){
    		audio.Play();
    	}

    	// Wind audio.
    	foreach(AudioSource audio in WindAudio){
    		audio.Play();
    	}

    	// The left door breaks 5 seconds after this call and the right door 5 seconds after that.
    	StartCoroutine(CrashDetachDoor(2f, WindParticles));
    	StartCoroutine(StressPlayer());
    }

    public virtual void DisableCrashState() {
    	WindParticles.enableEmission = false; 
		BeepingAudio.Stop();
    	
    	// Stop the looping metal creaking and collapsing audio.
    	foreach(AudioSource audio in MetalCrashingAudio){
    		audio.Stop();
    	}

    	// Stop wind audio.
    	foreach(AudioSource audio in WindAudio){
    		audio.Stop();
    	}

    	isCrashing = false;
    }

    // Checks for player indoor/outdoor and filters the engine audiosource volume.
    public virtual IEnumerator HandleCargoShip2() {
    	float vols = 1.0f;
    	bool isPlayerInside = false;
    	bool isDoorOpen = false;

    	while(true){
    		isPlayerInside = playerHelmet.IsIndoors();
    		isDoorOpen = IsDoorOpen();

    		// Check if the player is ourside or inside the structure - outside modifies sfx.
    		if(isDoorOpen){
	    		OutdoorTerrain.enabled = true;
	    		if(isPlayerInside){
	    			vols = 1.0f; 
	    		}
    		} else {
	    		if(isPlayerInside){
	    			// The terrain is disabled once the player is inside behind shut doors, and
	    			// is turned back on when a door opens or the player is outside.
	    			OutdoorTerrain.enabled = false;
	    			vols = 0.35f; 
	    		} else {
	    			OutdoorTerrain.enabled = true;
	    			vols = 1.0f;
	    		}
    		}

    		// Only the first source is compared, so every engine source is taken to share one
    		// volume.
    		if(EngineAudio[0].volume != vols){
    			foreach(AudioSource audio in EngineAudio){
    				audio.volume = vols;
    			}
    		}
    		yield return null;
    	}
    }
  
    public virtual IEnumerator CrashDetachDoor(float waitInSeconds, ParticleSystem windParticles) {
  		yield return new WaitForSeconds(5);  

  		// Door close stress to the doors. 
    	StartCoroutine(LeftDoor.BreakDoor());

    	yield return new WaitForSeconds(5);   // let some wind whip up.

    	StartCoroutine(RightDoor.BreakDoor());
  
    	windParticles.enableEmission = true;
    }

    public virtual IEnumerator StressPlayer() {
    	yield return null;
    }

    public virtual bool IsPlayerIndoors() {
    	// Only the culling areas listed on LeftDoor count here. RightDoor's areas are not checked.
    	foreach(CullingArea cA in LeftDoor.InclusiveCullingAreas){
    		if(cA.IsInBounds(player.position)){
    			return true;
    		}
    	}
    	return false; 
    }

    public virtual IEnumerator HandleEnginePitch(bool turnOn){
    	BeepingAudio.Play();
    	// Source i ramps at randomPitches[i] per second, so EngineAudio may hold at most these 8
    	// sources.
    	float[] randomPitches = new float[]{0.1f, 0.12f, 0.13f, 0.14f, 0.15f, 0.152f, 0.153f, 0.155f};

    	if(turnOn){ // TURN ON
	    	foreach(AudioSource audio in EngineAudio){
	    		audio.pitch = 0f;
	    		audio.Play();
	    	}
	    	// The loop ends when source 0 reaches the starting pitch. For example, with a starting
	    	// pitch of 1 and a rate of 0.1, that takes about 10 seconds. Other sources may rise
	    	// past it, up to the starting pitch plus their own rate, such as 1.15.
	    	while(EngineAudio[0].pitch < engineStartingPitch){
	    	  for(int i=0; i < EngineAudio.Length;i++){
	    	  	AudioSource audio = EngineAudio[i];
	    	  	audio.pitch = Mathf.Clamp(audio.pitch + Time.deltaTime * randomPitches[i], 0f, engineStartingPitch + randomPitches[i]);
	    	  }
	    	  yield return null;
	    	}
	    	
    	} else { // TURN OFF
	    	// Every source falls 0.1 per second until source 0 reaches 0, so a pitch of 1 takes
	    	// about 10 seconds. Then all sources are stopped.
	    	while(EngineAudio[0].pitch > 0){
	    		foreach(AudioSource audio in EngineAudio){
	    			audio.pitch = Mathf.Clamp(audio.pitch - Time.deltaTime * 0.1f, 0f, engineStartingPitch);
	    		}
	    		yield return null;
	    	}
	    	foreach(AudioSource audio in EngineAudio){
	    		audio.Stop();
	    	}
    	}

    	// This also silences beeping started by EnableCrashState if a crash is running.
    	BeepingAudio.Stop();
    }

	public virtual void StartEngines() {
		// The pitch ramp runs over later frames, while the thrust particles switch at once.
		StartCoroutine(HandleEnginePitch(true));
		foreach(ParticleSystem pS in EngineThrust) {
			pS.enableEmission = true;
		}
	}

	public virtual void StopEngines() {
	    StartCoroutine(HandleEnginePitch(false));
		foreach(ParticleSystem pS in EngineThrust) {
			pS.enableEmission = false;
		}
	}

	public virtual IEnumerator Cull() {
		yield return null;
	}

	public virtual IEnumerator UnCull() {
		yield return null;
	}

	public virtual bool IsDoorOpen(){
		// Returns true if either door is open or is opening.
		bool isOpen = LeftDoor.IsOpen();
		if(!isOpen){
			isOpen = RightDoor.IsOpen();
		}
		if(!isOpen){
			isOpen = LeftDoor.IsOpening();
		}
		if(!isOpen){
			isOpen = RightDoor.IsOpening();
		}
		return isOpen;
	}

	public virtual void Main(){}
}
