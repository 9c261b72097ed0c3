/*
 * Locks the player UI while the player stands in this object's trigger zone and unlocks it later,
 * driven by player data values in GameDataManager. Awake gathers references and builds a
 * per-object completion key, and Start reads that key. Trigger callbacks track whether the player
 * is present, while Update polls the lock and unlock keys on a timer. A coroutine performs the
 * unlock and stores the completion key so the event does not repeat.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class PlayerUIEvent : MonoBehaviour {

	[Tooltip("Prevents the player from interacting when this pdk is set")]
	public string LockHUDOnPDK;

	[Tooltip("Allows the player to interact when this pdk is set.")]
	public string UnlockHUDOnPDK;

	[Tooltip("If some time is needed after the unlock to leave the PlayerUI inactive")]
	public float PostUnlockHUDDuration;
	
	private Transform _transform;
	private PlayerManager playerManager;
	private Transform player;
	private Collider playerCollider;
	private Collider _collider;
	private GameDataManager gameDataManager;
	private GameDataSerializable gameDataSerializable;
	private string completedEventPDK;
	
	private bool completedEvent;
	private bool isPlayerInZone;
	private bool disabledPlayerUI;
	private float counter;
	private bool isHandlingUnlock;

	public virtual void Awake(){
		_transform = transform;
		_collider= (Collider) _transform.GetComponent(typeof(Collider));
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager= (PlayerManager) player.GetComponent(typeof(PlayerManager));		
		playerCollider= (Collider) player.GetComponent(typeof(Collider));
		gameDataManager= GameDataManager.GetInstance();
		gameDataSerializable= (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
		// Needs a Player-tagged object and a GameDataSerializable on this object; the GUID makes
		// the key unique, e.g. GUID "abc" gives "abc_completed_event".
		completedEventPDK= gameDataSerializable.GUID + "_completed_event";
	}
	
	public virtual void Start(){
		completedEvent = gameDataManager.HasPlayerDataValue(completedEventPDK);
	}

	public virtual void Update(){
		if (isPlayerInZone && !completedEvent){
			// Checks run only after about 0.973 seconds of accumulated time, then the counter
			// restarts; it stays frozen while the player is outside or the event is done.
			if (counter > 0.973f){
				// Unlock is tested before lock, so it can only fire on a later check than the
				// lock; isHandlingUnlock stops a second coroutine from starting during the wait.
				if (disabledPlayerUI && !isHandlingUnlock && gameDataManager.HasPlayerDataValue(UnlockHUDOnPDK)){
					StartCoroutine(HandleUnlockHUD());
				}
				if (!disabledPlayerUI && gameDataManager.HasPlayerDataValue(LockHUDOnPDK)){
					playerManager.DisablePlayerUI();
					disabledPlayerUI = true;
				}
				
				counter = 0;
			}
			counter += Time.deltaTime;
		}
	}

	public virtual IEnumerator HandleUnlockHUD(){
		isHandlingUnlock = true;
		yield return new WaitForSeconds(PostUnlockHUDDuration);
		playerManager.EnablePlayerUI();
		// Setting completedEvent stops Update polling, and persisting it makes Start skip the
		// event on later loads.
		completedEvent = true;
		gameDataManager.SetPlayerData(completedEventPDK, completedEvent);
		isHandlingUnlock = false;
	}

	public virtual void OnTriggerEnter(Collider col){
		// Only the player's own collider changes presence; any other collider is ignored.
		if (col == playerCollider){
			isPlayerInZone = true;
		}
	}
	
	public virtual void OnTriggerExit(Collider col){
		if (col == playerCollider){
			isPlayerInZone = false;
		}

	}

	public virtual void OnDrawGizmos(){
		Gizmos.DrawIcon(transform.position, "PlayerUIEvent.png", true);
	}
}
