/*
 * Reports whether the player stands inside this object's collider bounds, optionally only once a
 * named player data key exists, and draws a translucent red editor gizmo for the zone. Awake
 * caches the collider, the tagged player's transform and the data manager, which IsPlayerInZone
 * relies on, so it needs Awake to have run first.
 */
using System;
using UnityEngine;

public class PlayerImageEffectsZone : MonoBehaviour
{
	[Tooltip("Require a PDK for this zone to go into effect")]
	public string PrerequisitePDK;
	
	[Tooltip("If true, all the eye adaptation related changes will take effect")]
	public bool AdjustEyeAdaptation;
	[Tooltip("Set the eye adaptation max exposure - takes place over time")]
	public float EyeAdaptationMaxExposure = 0.4f;

	private Transform _transform;
	private Collider _collider;
	private Transform player;
	private GameDataManager gameDataManager;

	private bool doRequirePDK;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		_collider = _transform.GetComponent<Collider> ();
		player = GameObject.FindWithTag ("Player").GetComponent<Transform> ();

		
		// some prerequisites are required for this zone
		if (!String.IsNullOrEmpty (PrerequisitePDK)) {
			// A null or empty key leaves the zone ungated.
			doRequirePDK = true;
		}
	}

	public virtual bool IsPlayerInZone()
	{
		if (doRequirePDK && !gameDataManager.HasPlayerDataValue (PrerequisitePDK)) {
			return false;
		}

		// Tests against the world axis-aligned bounding box, not the collider's exact shape.
		return _collider.bounds.Contains (player.position);
	}

	private Collider gizmosCollider;
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.red; 
		
		// some transparency
		float alpha = 0.4F;
		Color gizmosColor = Gizmos.color;
		gizmosColor.a = alpha;
		Gizmos.color = gizmosColor;
		
		
		// Fetched lazily because the editor draws gizmos without Awake running.
		if (!gizmosCollider) {
			gizmosCollider = transform.GetComponent<Collider> ();
		}
		
		if (gizmosCollider) {
			Gizmos.DrawWireCube(transform.position, new Vector3(
				gizmosCollider.bounds.extents.x*2,
				gizmosCollider.bounds.extents.y*2,
				gizmosCollider.bounds.extents.z*2
			));
		}
		
		Gizmos.DrawIcon(transform.position, "PlayerImageEffectsZone.png", true);
	}
}
