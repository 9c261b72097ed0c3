using UnityEngine;

[System.Serializable]
public class ColliderHandler : MonoBehaviour 
{
	/// <summary>
	/// Each entry is set to ignore this collider and all its child colliders.
	/// </summary>
	public Collider[] IgnoreColliders; // to handle your ai-to-its-own-ragdoll collisions
	public Transform WaterColliderPrefab; // used only to spawn ai under water, prevents ai from not colliding with the ocean surface

	private Transform _transform;
	private Transform waterColliderTransform;
	private WaterCollider waterCollider;

	public virtual void Awake()
	{
		_transform = transform;

		// Fix hipshot where AI get into the water as kinematic and just sit there perplexed
		if (WaterColliderPrefab != null)
		{
			// The water collider is a separate instance, not parented, so Update moves it by hand
			// each frame.
			waterColliderTransform = (Transform)Instantiate(WaterColliderPrefab, _transform.position, Quaternion.identity);
			waterCollider = (WaterCollider)waterColliderTransform.GetComponent(typeof(WaterCollider));
		}
			
			// Walk down ignores passed in for master collider 
			foreach (Collider col in IgnoreColliders)
			{
				// Add IgnoreColliders to this collider
				Physics.IgnoreCollision(col, (Collider)_transform.GetComponent(typeof(Collider)), true);
				
				// Walk down and add this child's colliders
				Collider[] allChildColliders = _transform.GetComponentsInChildren<Collider>();
				if (allChildColliders != null && allChildColliders.Length > 0)
				{
					foreach (Collider c in allChildColliders) 
					{
						Physics.IgnoreCollision(c, col, true);
					}
				}
			}

		if (WaterColliderPrefab != null)
		{
			// Ignore all AI colliders (but not depth collider) so that we don't break the demo scene or other scenes with multiple AIs as we move here
			Physics.IgnoreCollision((Collider)waterColliderTransform.GetComponent(typeof(Collider)), (Collider)_transform.GetComponent(typeof(Collider)), true);		
			
			// Ignore all child colliders
			Collider[] allOtherColliders = (Collider[])_transform.GetComponentsInChildren(typeof(Collider));
			if (allOtherColliders != null && allOtherColliders.Length > 0)
			{
				foreach (Collider c in allOtherColliders) Physics.IgnoreCollision((Collider)waterColliderTransform.GetComponent(typeof(Collider)), c, true);
			}
		}
	}

	public virtual void Update()
	{
		// Track main transform
		if (waterColliderTransform != null) waterColliderTransform.position = _transform.position;

	}
}
