/*
 * A first-aid kit whose remaining unit count is stored per game object through GameDataManager.
 * Awake caches the player's attributes, history and vocal audio, and creates the kit's own audio
 * source. Start loads the stored count and, if the kit is empty, swaps in the empty mesh. Each
 * successful Activate plays the use sound, logs the event, spends one unit, heals through
 * PlayerAttributes and writes the new count back. Scene loads re-read the stored count.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class FirstAid : MonoBehaviour {

	public int Units=3;
	private PlayerAttributes playerAttributes;
	public AudioClip FirstAidSound;
	public AudioClip EmptySound;
	public AudioClip EmptyOpenSound;
	
	private Transform _transform;
	
	private AudioSource firstAidAudio;
	
	public Mesh EmptyMesh;
	
	private GameDataManager gameDataManager;
	private PlayerHistory playerHistory;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	
	private MeshFilter meshFilter;
	
	private bool didStart = false;
	private bool didAwake = false;
	
	public void Awake()
	{
		_transform = this.transform;
		
		// HandleEmpty both compares against EmptyMesh and assigns it, so Awake refuses to continue
		// without one.
		if (!EmptyMesh) throw new UnityException("Missing EmptyMesh for consumable item.");
		
		meshFilter = (MeshFilter)_transform.GetComponent(typeof(MeshFilter));
			
		var player = GameObject.FindWithTag("Player").transform;
		playerManager = (PlayerManager)player.transform.GetComponent(typeof(PlayerManager));
		playerAttributes = playerManager.GetPlayerAttributes();
		playerHistory = playerManager.GetPlayerHistory();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		
		var cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		var audioManager = AudioManager.GetInstance();
		firstAidAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_firstaid", cullee) as AudioSource;
		firstAidAudio.priority = 50;
		
		gameDataManager = GameDataManager.GetInstance();
		
		didAwake=true;
		
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}
	public bool DidAwake() { return didAwake; }
	
	public void OnDestroy() {		
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
	}
	
	public void Start () {
		// The inspector value of Units only seeds storage the first time; after that the stored
		// count wins, so a kit used down to 1 still has 1 after a reload.
		if (!gameDataManager.HasData(_transform.gameObject, Units)){
			gameDataManager.SetData(_transform.gameObject, Units);
		}
		Units = (int)gameDataManager.GetData(_transform.gameObject, Units);
		HandleEmpty();
		
		didStart=true;
	}
	
	public bool DidStart() { return didStart; }
	
	public void OnSceneLoaded( UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode) {
		
		// On Death or ExitGame the handler removes itself. On any other scene except Introduction
		// it re-reads the stored count, with the current Units as the default.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame") {
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;	
		}
		
		if (!(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "Introduction")) {
			gameDataManager = GameDataManager.GetInstance();
			Units = gameDataManager.GetData(_transform.gameObject, Units);
		}
		
	} 
	
	
	public void HandleEmpty() {
		// The swap runs once, because after it the mesh equals EmptyMesh. StartCoroutine needs an
		// enabled component on an active object; otherwise nothing happens until a later call.
		if (!HasUnits() && ((meshFilter.sharedMesh != EmptyMesh))) {
			if (enabled && _transform.gameObject.activeInHierarchy) {
				StartCoroutine(WaitHandleEmpty());
			}
		}
	}
	
	public IEnumerator WaitHandleEmpty() {
		// Waiting for the kit's source to finish lets the use sound play out before its clip is
		// replaced by the empty-open sound.
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(firstAidAudio));
		firstAidAudio.clip = EmptyOpenSound;
		firstAidAudio.Play();
		meshFilter.sharedMesh = EmptyMesh;
	}
	
	public bool IsEmpty() {
		return !HasUnits();
	}
	
	public bool HasUnits() {
		return Units>0;
	}
	
	public int GetUnitsLeft() {
		return Units;
	}
	
	public int GetMaxUnits() {
		return 3;
	}
	
	public IEnumerator Activate() {
		
		// A press while the source is still playing is treated like an empty kit and plays
		// EmptySound, so rapid presses cannot spend several units during one use sound.
		if (Units>0 && !firstAidAudio.isPlaying) {
			// While the player is in a menu, the use sound goes through the player's vocal audio
			// instead of the kit's source.
			if (playerManager.IsPlayerInMenu()) {			
				playerVocalAudio.Speech(FirstAidSound);
			} else {
				firstAidAudio.clip = FirstAidSound;
				firstAidAudio.Play();
			}
			playerHistory.LogPlayerEvent(PlayerEvent.UseFirstAid);
			// The clamp keeps the count between 0 and 3. For example, Units set to 5 in the
			// inspector becomes 3 after one use, since 4 is clamped to 3.
			Units = Mathf.Clamp(Units-1, 0, GetMaxUnits());
			playerAttributes.UseFirstAid();
			gameDataManager.SetData(_transform.gameObject, Units);
		} else {
			firstAidAudio.clip = EmptySound;
			firstAidAudio.Play();
		}
		
		HandleEmpty();
		
		yield return null;
		
	}
	

	/// <summary>
	/// This overload heals the given body part, and it always plays the use sound from the kit's
	/// own source, even in a menu.
	/// </summary>
	public void Activate(HealthBodyPart hbp) {
		
		if (Units>0 && !firstAidAudio.isPlaying) {
			firstAidAudio.clip = FirstAidSound;
			firstAidAudio.Play();
			playerHistory.LogPlayerEvent(PlayerEvent.UseFirstAid);
			Units = Mathf.Clamp(Units-1, 0, 3);
			playerAttributes.UseFirstAid(hbp);
			gameDataManager.SetData(_transform.gameObject, Units);
		} else {
			firstAidAudio.clip = EmptySound;
			firstAidAudio.Play();
		}
	}
	
}
