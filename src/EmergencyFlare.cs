/*
 * Sets up a burning flare: smoke emission turned on and playing, and a fully 3D audio source
 * registered with AudioManager and tied to the object's Cullee. It listens for scene loads only to
 * drop that listener once a scene named Death or ExitGame loads, and it also drops the listener in
 * OnDestroy. GetGUID returns a cached identifier.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
[System.Serializable]
public class EmergencyFlare : MonoBehaviour {
	
	public ParticleSystem Smoke;
	
	private Transform _transform;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	private string guid;
	private AudioSource flareAudio;
	
	virtual public void  Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
		Smoke.enableEmission = true;
		Cullee cullee = (Cullee) _transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
   		flareAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default,  "_emergencyflare", cullee);
		// In Unity a lower priority number wins, so 10 keeps this source ahead of most others when
		// voices run short.
		flareAudio.priority = 10;
		flareAudio.volume = 1.0f;
		flareAudio.pitch = 1.0f;
		flareAudio.spatialBlend = 1;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	
	public void Start () {
		Smoke.Play();
	}
	
	virtual public void  Update ()
	{
	}
	
	private string GetGUID() {
		// The serialized GUID is preferred, and GameDataManager supplies one only when that is
		// empty. The first non-empty result is cached for later calls.
		if(String.IsNullOrEmpty(guid)) {
			guid = gameDataSerializable.GUID;
			if(String.IsNullOrEmpty(guid)) {
				guid = gameDataManager.GetGUID(_transform.gameObject);
			}
		}
		return guid;
	}

	void OnDestroy() 
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
		if(loadedScene.name == "Death" || loadedScene.name=="ExitGame") {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
	}
	
}
