/*
 * Runs narrative events keyed on player data. While the level is playable, Update passes the frame
 * time to HandleNarrativePDKEvents, which scans about every 0.1 seconds for events whose trigger
 * key has a value in GameDataManager, then runs that event's configured actions. Those actions
 * change other keys, show a geo-tag message, broadcast central AI audio, add images to the camera
 * gallery, or start MQ audio and dialogue coroutines. Whether an event has run is saved as player
 * data under its trigger key plus "_triggered", and LoadNarrativeTriggerPDKEventData restores
 * those flags on Start and after scene loads.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class NarrativePlayerDataKeyManager : MonoBehaviour
{
	/* All the NarrativePDKEvents that can be triggered in any level at any time */
	[Tooltip( "All the NarrativePDKEvents that can be triggered in any level at any time" )]
	public NarrativePDKEvent[] NarrativePDKEvents;

	GameDataManager gameDataManager;
	PlayerInteractiveRobot mqInteractiveRobot;
	RoboticVoice centralAI;
	PlayerHelmet playerHelmet;
	PlayerManager playerManager;
	PlayerCamera playerCamera;
	PlayerVocalAudio playerVocalAudio;
	MenuUIHandler menuUIHandler;
	Transform _transform;
	
	ResourceManager resourceManager;
	/// <summary>
	/// Set only by RefreshPlayer; while false, each scan looks for the tagged Player again, since
	/// the coroutines below rely on the references it fills in.
	/// </summary>
	bool hasPlayer = false;
	
	/// <summary>
	/// Seconds accumulated since the last scan; a scan runs once this exceeds 0.1, so at 60 fps
	/// roughly every seventh frame.
	/// </summary>
	float triggerCounter = 0;
	/// <summary>
	/// These flags are shared by all events, so only one dialogue and one MQ clip coroutine can be
	/// pending at a time.
	/// </summary>
	bool isPlayingSebastianDialogue = false;
	bool isPlayingMQAudio = false;
	
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// Requires an object tagged PlayerDataManager with a ResourceManager; otherwise
		// FindWithTag returns null and the GetComponent call throws.
		resourceManager = ( ResourceManager ) GameObject.FindWithTag( "PlayerDataManager" ).GetComponent( typeof( ResourceManager ) );
		// Subscribes to the static sceneLoaded event so executed flags are reloaded in later
		// scenes; OnSceneLoaded removes the handler again.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public virtual void OnSceneLoaded( Scene loadedScene, LoadSceneMode mode )
	{
		// Once a Death, ExitGame or EscapeLoadGame scene loads, the handler is removed and no
		// later scene load is handled.
		if( ( loadedScene.name == "Death" ) || ( loadedScene.name == "ExitGame" ) || ( loadedScene.name == "EscapeLoadGame" ) ) {
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		
		// Introduction keeps the subscription but skips the reload.
		if( ( loadedScene.name != "Death" ) && ( loadedScene.name != "ExitGame" ) && ( loadedScene.name != "Introduction" ) && ( loadedScene.name != "EscapeLoadGame" ) ) {	
			LoadNarrativeTriggerPDKEventData();
		}
	}
		
	public virtual void Start()
	{
		if( GameObject.FindWithTag( "Player" ) ) {
			Transform player = ( Transform ) GameObject.FindWithTag( "Player" ).GetComponent( typeof( Transform ) );
			RefreshPlayer( player );
		}
		// Runs even without a player, since it only reads game data.
		LoadNarrativeTriggerPDKEventData();
	}
	
	public virtual void LoadNarrativeTriggerPDKEventData()
	{
		for( int i = 0, iMax = NarrativePDKEvents.Length; i < iMax; i++ ) {
			// For example, trigger key door_open is tracked as door_open_triggered; the derived
			// name is rebuilt on every load.
			NarrativePDKEvents[ i ].OnTriggerPDKNameTriggered = NarrativePDKEvents[ i ].OnTriggerPDKName + "_triggered";			
			// Reads the saved flag so an event that already ran stays executed after a scene load.
			NarrativePDKEvents[ i ].executed = DidExecuteEvent( NarrativePDKEvents[ i ] );
		}
	}
	
	public virtual void RefreshPlayer( Transform player )
	{
		// Requires a PlayerManager on the player; centralAI is taken from this object's children,
		// not the player's.
		playerManager = ( PlayerManager ) player.GetComponent( typeof( PlayerManager ) );
		mqInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		centralAI = ( RoboticVoice ) _transform.GetComponentInChildren( typeof( RoboticVoice ) );
		playerHelmet = playerManager.GetPlayerHelmet();
		playerCamera = playerManager.GetPlayerCamera();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		menuUIHandler = playerManager.GetMenuUIHandler();
		hasPlayer = true;
	}

	bool DidExecuteEvent( NarrativePDKEvent npdk )
	{
		return gameDataManager.GetPlayerData( npdk.OnTriggerPDKNameTriggered, false );
	}

	void SetEventExecuted( NarrativePDKEvent npdk )
	{
		// Sets the in-memory flag and saves it, so the event is skipped by later scans and after
		// reloads.
		npdk.executed = true;
		gameDataManager.SetPlayerData( npdk.OnTriggerPDKNameTriggered, npdk.executed );
	}
		
	public virtual void HandleNarrativePDKEvents( float deltaTime )
	{		
		// The counter starts at 0, so the first call only accumulates time.
		if( triggerCounter > 0.1f ) {
			triggerCounter = 0;
			if( !hasPlayer && GameObject.FindWithTag( "Player" ) ) {
				Transform player = ( Transform ) GameObject.FindWithTag( "Player" ).GetComponent( typeof( Transform ) );
				RefreshPlayer( player );				
			}
			
			for( int i = 0, iMax = NarrativePDKEvents.Length; i < iMax; i++ ) {
				// An event qualifies when it names a trigger key, has not run, and GameDataManager
				// reports a value for that key; every action it configures then runs in this same
				// pass.
				if( !String.IsNullOrEmpty( NarrativePDKEvents[ i ].OnTriggerPDKName ) && !NarrativePDKEvents[ i ].executed && gameDataManager.HasPlayerDataValue( NarrativePDKEvents[ i ].OnTriggerPDKName ) ) {
					
					if( ( NarrativePDKEvents[ i ].PrunePDKOnTrigger != null ) && ( NarrativePDKEvents[ i ].PrunePDKOnTrigger.Length > 0 ) ) {
						for( int j = 0, jMax = NarrativePDKEvents[ i ].PrunePDKOnTrigger.Length; j < jMax; j++ ) {
							// Pruning sets each listed key to false before the add step below, so
							// a key listed in both ends up true.
							gameDataManager.SetPlayerData( NarrativePDKEvents[ i ].PrunePDKOnTrigger[ j ], false );
							SetEventExecuted( NarrativePDKEvents[ i ] );
						}
					}
					
					if( ( NarrativePDKEvents[ i ].OnTriggerInteractiveCharacterData != null ) && ( !String.IsNullOrEmpty( NarrativePDKEvents[ i ].OnTriggerInteractiveCharacterData.text ) ) ){
						// The message data and delay are captured now, and the event is marked
						// executed at once rather than when the message appears.
						StartCoroutine( ShowGeoTagMessaage( NarrativePDKEvents[ i ].OnTriggerInteractiveCharacterData, NarrativePDKEvents[ i ].OnTriggerInteractiveCharacterDataDelay ) );
						SetEventExecuted( NarrativePDKEvents[ i ] );
					}
					
					if( ( NarrativePDKEvents[ i ].AddPDKOnTrigger != null ) && ( NarrativePDKEvents[ i ].AddPDKOnTrigger.Length > 0 ) ) {
						for( int j = 0, jMax = NarrativePDKEvents[ i ].AddPDKOnTrigger.Length; j < jMax; j++ ) {
							gameDataManager.SetPlayerData( NarrativePDKEvents[ i ].AddPDKOnTrigger[ j ], true );
							SetEventExecuted( NarrativePDKEvents[ i ] );
						}
					}
					
					if( !String.IsNullOrEmpty( NarrativePDKEvents[ i ].OnTriggerCentralAIAudioFileName ) ) {
						ResourceManager.BroadcastFacilityMessage( new FacilityBroadcastMessage( NarrativePDKEvents[ i ].OnTriggerCentralAIAudioFileName ) );
						SetEventExecuted( NarrativePDKEvents[ i ] );
					}
					
					if( ( NarrativePDKEvents[ i ].OnTriggerMediaImages != null ) && ( NarrativePDKEvents[ i ].OnTriggerMediaImages.Length > 0 ) ) {
						StartCoroutine( HandleMediaImport( NarrativePDKEvents[ i ].OnTriggerMediaImages, NarrativePDKEvents[ i ].OnTriggerMediaImageDelay ) );
						SetEventExecuted( NarrativePDKEvents[ i ] );						
					}
					
					// Audio and dialogue are skipped while one is already playing. The MQ audio
					// event is only marked executed once its clip finishes, so it is retried on
					// later scans. The dialogue event is likewise marked executed once the
					// dialogue has been played.
					if( !String.IsNullOrEmpty( NarrativePDKEvents[ i ].OnTriggerMQAudioFileName ) && !isPlayingMQAudio ) {
						StartCoroutine( PlayMQAudioFIlename( NarrativePDKEvents[ i ] ) );
					}
					
					if( ( NarrativePDKEvents[ i ].OnTriggerSebastianDialogue != null ) && ( !isPlayingSebastianDialogue ) ) {
						StartCoroutine( PlaySebastianDialogue( NarrativePDKEvents[ i ] ) );
					}
				}
			}
		}
		// Added after the check, so the frame that resets the counter still counts toward the next
		// interval.
		triggerCounter += deltaTime;
	}
	
	public virtual IEnumerator PlaySebastianDialogue( NarrativePDKEvent npdk )
	{
		isPlayingSebastianDialogue = true;
		// The flag covers only the delay: PlaySebastianDialogue is not awaited, so the flag clears
		// as soon as that call returns.
		yield return new WaitForSeconds( npdk.OnTriggerSebastianDialogueDelay );
		playerVocalAudio.PlaySebastianDialogue( npdk.OnTriggerSebastianDialogue );
		SetEventExecuted( npdk );
		isPlayingSebastianDialogue = false;
	}
	
	public virtual IEnumerator PlayMQAudioFIlename( NarrativePDKEvent npdk )
	{
		isPlayingMQAudio = true;
		yield return new WaitForSeconds( npdk.OnTriggerMQAudioDelay );
		// Waits for the robot's WaitPlayMQAudioClip coroutine to finish, so isPlayingMQAudio stays
		// true for the delay plus the clip.
		yield return StartCoroutine( mqInteractiveRobot.WaitPlayMQAudioClip( npdk.OnTriggerMQAudioFileName ) );
		SetEventExecuted( npdk );
		isPlayingMQAudio = false;
	}
	
	public virtual IEnumerator ShowGeoTagMessaage( InteractiveCharacterData icd, float delay )
	{
		yield return new WaitForSeconds( delay );
		// Waits frame by frame until HasGeoTag returns false so messages don't overlap; each
		// message then stays for 6.5 seconds.
		while( playerManager.HasGeoTag() ) {
			yield return null;
		}
		playerManager.ShowGeoTagTextMessage( icd );
		yield return new WaitForSeconds( 6.5f );
		playerManager.HideGeoTagTextMessage();
	}
	
	public virtual IEnumerator HandleMediaImport( Texture2D[] textures, float delay )
	{
		yield return new WaitForSeconds( delay );
		// Runs after the delay and needs playerCamera to be set by RefreshPlayer.
		playerCamera.AddToGallery( textures, null );
	}
	
	public virtual void Update()
	{
		// Scanning pauses while the level is not playable, and triggerCounter keeps its value
		// meanwhile.
		if( GameDataManager.IsLevelPlayable() ) {
			HandleNarrativePDKEvents( Time.deltaTime );
		}
	}
}
