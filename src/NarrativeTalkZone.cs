/*
 * Draws an editor gizmo for a talk zone: a faint gray outline (alpha 0.1) sized from a cached
 * SphereCollider's radius or a cached collider's bounds, plus an icon at the object's position.
 */
using System;
using UnityEngine;

[Serializable]
public class NarrativeTalkZone : MonoBehaviour
{
	SphereCollider sphereCollider;
	Collider gizmosCollider;
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.gray;
		float gcl = 0.1f;
		Color gct = Gizmos.color;
		gct.a = gcl;
		Color gc = Gizmos.color = gct;
		if( !sphereCollider ) {
			sphereCollider = ( SphereCollider ) transform.GetComponent( typeof( SphereCollider ) );
		} else if( !gizmosCollider ) {
			gizmosCollider = ( Collider ) transform.GetComponent( typeof( Collider ) );
		}

		if( sphereCollider ) {
			Gizmos.DrawWireSphere( transform.position, sphereCollider.radius );
		} else if( gizmosCollider ) {
			// Doubling the extents gives the full bounds size.
			Gizmos.DrawWireCube( transform.position, new Vector3( gizmosCollider.bounds.extents.x * 2, gizmosCollider.bounds.extents.y * 2, gizmosCollider.bounds.extents.z * 2 ) );
		}
		Gizmos.DrawIcon( transform.position, "NarrativeTalkZone.png", true );
	}
}
