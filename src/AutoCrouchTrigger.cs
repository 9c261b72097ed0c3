/*
 * Crouches the player while they stand inside this object's collider, and stands them back up when
 * they leave. Update polls at a random interval and tests the player's position against the
 * collider bounds. When the player is inside and free, it starts the PhysicsFPSWalker crouch
 * coroutine. crouchedFromTrigger records that this trigger caused the crouch, so OnTriggerExit
 * stands up only a player it crouched.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class AutoCrouchTrigger : MonoBehaviour
{
	[Tooltip("Enable to auto crouch to prone")]
	public bool DoProne;
	private Transform _transform;
	private Transform player;
	private Collider _collider;
	private PhysicsFPSWalker physicsFPSWalker;
	private Collider playerCollider;
	private float counterMax;
	private float counter;
	private bool crouchedFromTrigger;
	private Collider gizmosCollider;
	
	public virtual void Awake()
	{
		_transform = transform;
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider) player.GetComponent(typeof(Collider));
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
		physicsFPSWalker = (PhysicsFPSWalker) player.GetComponent(typeof(PhysicsFPSWalker));
	}
	
	public virtual void Start () 
	{
		// Each instance picks its own poll interval between 0.34 and 0.57 seconds.
		counterMax = UnityEngine.Random.Range(0.34f, 0.57f);
	}
	
	public virtual void Update ()
	{
		if (counter > counterMax)
		{
			counter = 0;
		
			// Bounds is the world axis-aligned box, so a rotated collider is tested against its
			// enclosing box rather than its exact shape.
			if (_collider.bounds.Contains(player.position))
			{
				if (!physicsFPSWalker.IsCrouching() && !physicsFPSWalker.IsBusy())
				{
					if (DoProne)
					{
						if (!physicsFPSWalker.IsProne())
						{
							StartCoroutine( physicsFPSWalker.Crouch(physicsFPSWalker.CrouchSpeed, physicsFPSWalker.ProneHeightModifier) );
						}
					}
					else
					{
						StartCoroutine( physicsFPSWalker.Crouch(physicsFPSWalker.CrouchSpeed, physicsFPSWalker.CrouchHeightModifier) );
					}
					
					crouchedFromTrigger = true;
				}
			}
		}
		
		counter += Time.deltaTime;
	}
	
	public virtual void OnTriggerExit(Collider col)
	{
		if (crouchedFromTrigger && col == playerCollider)
		{
			if (physicsFPSWalker.IsCrouching() && physicsFPSWalker.CanStandUp())
			{
				StartCoroutine( physicsFPSWalker.StandUp() );
			}
		}
		
		// Cleared on every exit, including exits by colliders other than the player's.
		crouchedFromTrigger = false;
	}
	
	public virtual void OnDrawGizmos()
	{
	    Gizmos.color = Color.white;
        float alpha = 0.4f;
        Color color = Gizmos.color;
        color.a = alpha;
        Gizmos.color = color;
        
        if (!gizmosCollider)
        {
	        gizmosCollider = (Collider) transform.GetComponent(typeof(Collider));
	    }
	    
	    if (gizmosCollider)
	    {
		    // Doubling the extents gives the full size, drawn centred on the transform rather than
		    // on the bounds centre.
		    Gizmos.DrawWireCube(transform.position, new Vector3(gizmosCollider.bounds.extents.x*2, gizmosCollider.bounds.extents.y*2, gizmosCollider.bounds.extents.z*2));
	    }
		    
		// Draw icon..
		Gizmos.DrawIcon(transform.position, "AutoCrouchTrigger.png", true);
	}
}
