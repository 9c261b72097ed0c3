/*
 * Marks a spot that navmesh critters can visit and land on, with landing sites and a single
 * current critter. When its Health falls below 1, it runs HandleDeath once. HandleDeath stops
 * further visits and gathers colliders within 12 units. For each culled object's first rigidbody,
 * counted once, it damages the critter or health component with the Explosion type. The killing
 * and killed flags keep this from repeating.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class HighGround : MonoBehaviour
{
	public Transform[] LandingSites;
	public Health health;

	private Transform _transform;
	private CullingManager cullingManager;

	private bool allowVisits = true;
	private bool visited;
	private EnemyCritterOnNavMesh currentCritter;

	private bool killing;
	private bool killed;
	
	public virtual void Awake () 
	{
		_transform = transform;
		cullingManager = (CullingManager) GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
	}

	public virtual void Update()
	{
		if(!killed && !killing && health)
		{
			if(health.Amount < 1.0f)
			{
				_kill();
			}
		}
	}

	public virtual Transform GetClosestLandingSite(Transform origin)
	{
		if(LandingSites != null && LandingSites.Length > 0)
		{
			// The method returns the first entry of the list sorted by distance from origin, and
			// null when there are no landing sites.
			List<Transform> sorted = PhysicsUtility.SortTransformsByDistance(origin, new List<Transform>(LandingSites));
			return sorted[0];	
		}
		return null;
	}

	public virtual bool HasBeenVisited()
	{
		return visited;
	}

	public virtual void SetVisited(bool b)
	{
		visited = b;
	}

	public virtual bool AllowVisits()
	{
		return allowVisits;
	}

	public virtual void SetAllowVisits(bool b)
	{
		allowVisits = b;
	}

	public virtual void SetCritter(EnemyCritterOnNavMesh econm)
	{
		currentCritter = econm;
	}

	/// <summary>
	/// Returns the stored critter; the argument is not read.
	/// </summary>
	public virtual EnemyCritterOnNavMesh GetCritter(EnemyCritterOnNavMesh econm)
	{
		return currentCritter;
	}

	public virtual void _kill()
	{
		if(!killing) HandleDeath();
	}

	public virtual void HandleDeath()
	{
		killing = true;

		allowVisits = false;

		// Knock stuff down!
		// We're going to be nice and first capture all the rigidbodies around us
		Collider[] cols = Physics.OverlapSphere(_transform.position, 12.0f);
		List<Rigidbody> rigidbodies = new List<Rigidbody>();
		for(int i=0; i<cols.Length; i++)
		{
			Transform tr = cols[i].transform;
			// Terrain objects, matched by name prefix, and this object's own collider are skipped.
			if(tr.gameObject.name.StartsWith("Terrain")) continue;
			if(tr == _transform) continue;
			// If this transform is culled then it has a cullee
			Cullee cullee = cullingManager.GetCullee(cols[i]);
			if(cullee && cullee.GetRigidbodies() != null && cullee.GetRigidbodies().Length > 0)
			{
				Rigidbody r = cullee.GetRigidbodies()[0];
				// Deduplicating on the first rigidbody means an object with several colliders in
				// range is damaged only once.
				if(r != null && !rigidbodies.Contains(r))
				{
					rigidbodies.Add(r);
					// Actors should also be one-shot killed
					EnemyCritterOnNavMesh econm = cullee.GetEnemyCritterOnNavMesh();
					if(econm != null)
					{
						Health econmHealth = econm.GetHealth();
						if(econmHealth != null && !econmHealth.IsDead())
						{
							// Critters have their health set to 0.5 before Explosion damage is
							// applied, and their physics is then forced on.
							econmHealth.Amount = 0.5f;
							econmHealth.Decrease(HealthDamageType.Explosion);
							econm.ForceEnablePhysics();
						}
					}
					else
					{
						Health hc = cullee.GetHealth();
						if(hc != null && !hc.IsDead()) 
						{
							// Non-critter cullees are set to 1.0 health before the Explosion
							// damage.
							hc.Amount = 1.0f;
							hc.Decrease(HealthDamageType.Explosion);
						}
					}
				}
			}
		}
		// killed stops Update from checking health again.
		killed = true;
	}
}
