/*
 * Plays a voice clip through the player's PlayerInteractiveRobot when the player walks into this
 * trigger volume, provided an optional player-data flag is set. Whether it has played is kept in
 * GameDataManager against this game object: Start reads it back and the trigger writes it once the
 * clip has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 


//This triggers audio when the player enters it once. 

[System.Serializable]
public class AIVoiceTriggerRemote : MonoBehaviour {
	public string PlayerDataKey;
	public string NegativePlayerDataKey;
	public string RequiredPlayerDataKey;
	public string PostTriggerAcuityDataKey;
    public int PostTriggerDelay;
	public bool OneTimeEvent = true;

	public int MinimunPlayWaitTime=5;

	private Transform _transform;

	private GameDataManager gameDataManager;


	private bool played;
	
	private Transform player = null;

	private PlayerInteractiveRobot playerInteractiveRobot = null;
	
	void Awake () {
		_transform = transform;
		// Place this object on the ignore raycast layer
		_transform.gameObject.layer = LayerMask.NameToLayer ("Ignore Raycast");

		gameDataManager = GameDataManager.GetInstance();
	}


	void Start () {
		// Defaults to false when nothing has been stored for this object yet.
		played = gameDataManager.GetData (_transform.gameObject, false);
		player = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		playerInteractiveRobot = (PlayerInteractiveRobot)player.GetComponent (typeof(PlayerInteractiveRobot));
	}
	 
	/// <summary>
	/// Unity runs an IEnumerator OnTriggerEnter as a coroutine. Every nested condition must hold,
	/// in order: the collider is the player, it has not played, OneTimeEvent is set, the robot is
	/// silent, and RequiredPlayerDataKey is empty or its data is true.
	/// </summary>
	IEnumerator OnTriggerEnter (Collider col) {

		if (col.CompareTag ("Player")) 
		if (!played && OneTimeEvent) 
		
		if (!(playerInteractiveRobot.IsPlaying ())) 
		
		if (string.IsNullOrEmpty (RequiredPlayerDataKey) || gameDataManager.GetPlayerData (RequiredPlayerDataKey, false)) 
		   {
				// Each step is yielded, so the clip starts only after the one-second delay and
				// after any listening ends.
				yield return new WaitForSeconds (1);
				yield return StartCoroutine(playerInteractiveRobot.WaitUntilNotListening());
				yield return StartCoroutine (playerInteractiveRobot.PlayAudioClip (PlayerDataKey));
                if (!string.IsNullOrEmpty(PostTriggerAcuityDataKey))
                {
                    // An existing value for this key is never overwritten; 1 is written only when
                    // the key is absent.
                    if (!gameDataManager.HasPlayerDataKey(PostTriggerAcuityDataKey))
                    {
                        gameDataManager.SetPlayerData(PostTriggerAcuityDataKey, 1);
                    }
            }
                gameDataManager.SetData(_transform.gameObject, true);
                played = true;
		   }
	}

	void OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		var alpha = 0.1f;
		Color gizmoColor = Gizmos.color;

		gizmoColor.a = alpha;
		Gizmos.color = gizmoColor;
		Gizmos.DrawWireCube (transform.position, new Vector3(2,4,2));
		Gizmos.DrawIcon (transform.position, "AIVoiceTriggerRemote.png", true);
	}
}
