/*
 * Notifies registered PlayerTriggerEvent objects about the player relative to this object's
 * collider. Entering and leaving by the player's own collider are forwarded to every listener.
 * Separately, Update polls on a timer whether the player's position lies inside bounds captured in
 * Awake and reports that position. Start looks up the object tagged Player and its Collider, so
 * Update and the trigger handlers rely on Start having run. When FollowTranfsorm is set, the
 * object and its cached bounds are moved to it every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class MonitorPlayerTrigger : MonoBehaviour
{
	public Transform FollowTranfsorm; //if not null, this transform follows its position
	private Transform _transform;
	private Transform player;

	/// <summary>
	/// Captured once in Awake and shifted along with this object when FollowTranfsorm moves it.
	/// </summary>
	private Bounds _colliderBounds;
	private Collider playerCollider;
	private bool doFollowTransform;
	public float MonitorRate = 1f;
	
	private List<PlayerTriggerEvent> triggers = new List<PlayerTriggerEvent>();
	
	private float counter;
	private float limit;
	
	public virtual void Awake ()
	{
		_transform = transform;
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
		
		// Requires a Collider on this object. Bounds is a struct, so this is a world-space
		// snapshot that is only updated by the follow step in Update.
		_colliderBounds = ((Collider)_transform.GetComponent(typeof(Collider))).bounds;
		
		// Checked only here, so assigning FollowTranfsorm after Awake does not enable following.
		if (FollowTranfsorm) doFollowTransform = true;
		
	}
	
	public virtual void Start ()
	{
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		
		playerCollider = (Collider) player.GetComponent(typeof(Collider));
		
		// Adds a small random offset; for example, a MonitorRate of 1 gives a limit between 1.001
		// and 1.111 seconds, which staggers the polls of monitors that share the same rate.
		limit = MonitorRate + UnityEngine.Random.Range(0.001f, 0.111f);
	}
		
	public virtual void AddPlayerTriggerEvent(PlayerTriggerEvent pte) {
		triggers.Add(pte);
	}
	
	public virtual void OnTriggerEnter(Collider col) {
		
		// The tag check alone would accept any collider tagged Player. The reference comparison
		// limits it to the collider found in Start.
		if (col.CompareTag("Player") && col == playerCollider) {
			
			foreach(PlayerTriggerEvent pte in triggers) {
				pte.HandlePlayerEnter();
			}
		}
		
	}
	
	public virtual void OnTriggerExit(Collider col) {
		
		if (col.CompareTag("Player") && col == playerCollider) {
			
			foreach(PlayerTriggerEvent pte in triggers) {
				pte.HandlePlayerExit();
			}
		}
		
	}
		
	public virtual void Update() {
		
		// The counter grows by deltaTime and is reset to zero once it passes limit, so a poll
		// happens on the first frame after roughly limit seconds.
		if (counter > limit) { 
		
			counter = 0;
			
			if (_colliderBounds.Contains(player.position)) {
				foreach(PlayerTriggerEvent pte in triggers) {
					Debug.Log("MonitorPlayerTrigger: says player is in bounds");
					pte.HandleLastKnownPlayerPosition(player.position);
				}
			}
		}
		
		counter += Time.deltaTime;
		
		// Moves the object and shifts _colliderBounds by the same offset.
		if (doFollowTransform) {
			// The offset is measured from the old position, so it has to be applied before the
			// object is moved on the next line.
			_colliderBounds.center += FollowTranfsorm.position - _transform.position;
			_transform.position = FollowTranfsorm.position;
		}
		
	}
	
	private Collider gizmosCollider;
	public virtual void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		float alpha = 0.3f;
		Color c = Gizmos.color;
		c.a = alpha;
		Gizmos.color = c;
		
		if (!gizmosCollider) gizmosCollider = (Collider) transform.GetComponent(typeof(Collider));
		
		
		if (gizmosCollider) Gizmos.DrawWireCube(transform.position,new Vector3(gizmosCollider.bounds.extents.x*2,gizmosCollider.bounds.extents.y*2,gizmosCollider.bounds.extents.z*2));
		
		//sets gizmo icon identifier
		Gizmos.DrawIcon(transform.position, "MonitorPlayerTrigger.png", true);
	}
}
