/*
 * Marks a climb trigger: Awake moves its object to the Ignore Raycast layer, and the editor draws
 * an icon there.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ClimbTrigger : MonoBehaviour {

	private Transform _transform;
	
	public virtual void Awake ()
	{
		_transform = transform;
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");	
	}
	
	public virtual void OnDrawGizmos()
	{ 
		Gizmos.DrawIcon(transform.position, "ClimbTrigger.png", true);	
	}
	
	public virtual void Main () {
		
	}
}
