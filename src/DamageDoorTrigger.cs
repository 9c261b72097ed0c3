/*
 * When the player enters this trigger, each listed DamagedDoor that is still running its random
 * open and close cycle, and whose DidHandlingRandomClose is false, is told to stop. One sound
 * plays if it is not already playing.
 */
using UnityEngine;
using System;

[Serializable]
public class DamageDoorTrigger : MonoBehaviour {

	public	DamagedDoor[] DamagedDoors;
	public	AudioClip DamageDoorSound;
	private Transform _transform;
	private AudioSource damageDoorAudio;
	private Collider gizmosCollider;

	public DamageDoorTrigger() {
		
	}

    /// DamageDoorTrigger...Awake:
	public virtual void Awake() {
		_transform = base.transform;
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

		// grab audio
		if(DamageDoorSound) {
			AudioManager audioManager =  AudioManager.GetInstance();
			// The sound's audio source lives on the first door, so setting a clip with an empty
			// DamagedDoors array fails here.
			damageDoorAudio = audioManager.AddAudioSource(DamagedDoors[0].transform.gameObject, LowPassFilterLayer.Default, "_damagedoor");
			damageDoorAudio.clip = DamageDoorSound;
		}
	}

    /// DamageDoorTrigger...OnTriggerEnter: override trigger method.
	public virtual void OnTriggerEnter(Collider col) {
    	if(col.CompareTag("Player")) {

    		foreach (DamagedDoor door in DamagedDoors) {
    		    if(door.IsHandlingRandomClose() && !door.DidHandlingRandomClose()) {
    		        door.StopHandleRandomClose();

    				if(damageDoorAudio && !damageDoorAudio.isPlaying) {
    					damageDoorAudio.Play();
    				}
    		    }
    		}
    	}
	}

    public virtual void OnDrawGizmos() {
        
		// draw mesh position
		Gizmos.color = Color.gray;
		Color color = Gizmos.color;
        var alpha = 0.2F;
        color.a = alpha;
        Gizmos.color = color;

    	// grab collider and get bounds
    	if(!gizmosCollider) {
    		gizmosCollider = transform.GetComponent(typeof(Collider)) as Collider;
    	}

    	if(gizmosCollider) {
			// The box is centered on the transform rather than on the bounds center, and sized
			// from the cached collider's extents.
			Gizmos.DrawWireCube(transform.position, 
				new Vector3(gizmosCollider.bounds.extents.x * 2,
					gizmosCollider.bounds.extents.y * 2,
					gizmosCollider.bounds.extents.z * 2));    		
    	}

		Gizmos.DrawIcon(transform.position, "DamageDoorTrigger.png", true);
    }
}
