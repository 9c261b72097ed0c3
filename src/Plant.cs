/*
 * Drives a plant's reaction to collisions. Every collision sets the Animator's State to 1. Unless
 * a reset is pending, it also damages whatever hit it and starts ResetAnimator, which plays the
 * collision sound and sets State back to 0 after two seconds. The resetting flag therefore limits
 * damage to one hit per two-second window.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Plant : MonoBehaviour {
	public AudioClip PlantCollisionSound;

	private Transform _transform;
	private Animator _animator;
	private AudioSource plantAudio;
	private CullingManager cullingManager;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private bool resetting;
	
	public virtual void Awake () {
		_transform = transform;
		_animator = (Animator)_transform.GetComponent(typeof(Animator));
		
		GameObject cs = GameObject.Find("CullingManager");
		if (cs) cullingManager = (CullingManager)cs.GetComponent(typeof(CullingManager));
		
		AudioManager audioManager = AudioManager.GetInstance ();
		plantAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_plant");
		plantAudio.priority = 100;

		GameObject player = GameObject.FindWithTag("Player");
		// The feedback object is looked up by name only when a Player-tagged object exists;
		// otherwise the field stays null.
		if (player) playerAttributesFeedback = (PlayerAttributesFeedback)GameObject.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback));
	}
	
	public virtual void OnCollisionEnter (Collision col) {
		_animator.SetInteger("State", 1);
		
		if (!resetting) {
			GameObject go = col.gameObject;
			
			if (go.CompareTag("Player")) {
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, _transform.position);
				playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, _transform.position);
			} else {
				// For other bodies, the first contact's otherCollider is mapped through the
				// culling manager to a Cullee, and that Cullee's transform carries the Health
				// component.
				Collider con = col.contacts[0].otherCollider;
				
			    if (con && cullingManager) {
		    		Cullee cullee = cullingManager.GetCullee(con);
					if (cullee) {
				    	Health health = (Health)cullee.GetTransform().GetComponent(typeof(Health));
						if (health) health.Decrease(HealthDamageType.Collision);
					}
				}
			}

			StartCoroutine(ResetAnimator());
		}
	}
	
	public virtual IEnumerator ResetAnimator () {
		resetting = true;

		plantAudio.clip = PlantCollisionSound;
		plantAudio.Play();

		yield return new WaitForSeconds(2.0f);
		_animator.SetInteger("State", 0);
		
		resetting = false;
	}
	
	public virtual void Main () {}	
}
