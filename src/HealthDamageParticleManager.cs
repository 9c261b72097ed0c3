/*
 * Keeps pools of inactive copies of damage particle prefabs, one set per damage type for organic
 * targets and one for non-organic targets, and plays a free copy at a point or following a
 * transform. Start first records each prefab's start size by name and then builds the pools, so
 * both steps are done before any Play call. A Play coroutine takes the first inactive copy,
 * rescales it for the damage size, activates it and waits until its particles have died before
 * deactivating it. A copy counts as free only while it is inactive in the hierarchy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// manages pool of particle systems for health damage

[Serializable]
public class HealthDamageParticleManager : MonoBehaviour
{
	/// <summary>
	/// Read only when the pools are built in Start, so changing it later does not resize existing
	/// pools. With 5, the 13 entries per group give 130 copies in all. With 0, every array is
	/// empty, so every Play call only logs that no particles were found.
	/// </summary>
	[Tooltip("How many particles for each type should be in the pool")]
	public int PoolSize = 5;
	
	// organics
	public ParticleSystem OrganicCollision;
	public ParticleSystem OrganicCold;
	public ParticleSystem OrganicElectrocute;
	public ParticleSystem OrganicExplosion;
	public ParticleSystem OrganicFire;
	public ParticleSystem OrganicIon;
	public ParticleSystem OrgnanicStun;
	public ParticleSystem OrganicHack;
	public ParticleSystem OrganicDeath;
	[Space(5)]
	
	// non-organics
	public ParticleSystem NonOrganicCollision;
	public ParticleSystem NonOrganicCold;
	public ParticleSystem NonOrganicElectrocute;
	public ParticleSystem NonOrganicExplosion;
	public ParticleSystem NonOrganicFire;
	public ParticleSystem NonOrganicIon;
	public ParticleSystem NonOrgnanicStun;
	public ParticleSystem NonOrganicHack;
	public ParticleSystem NonOrganicDeath;

	/// <summary>
	/// Cached in Awake. CreateHealthDamageParticles uses it as the parent of every copy, and Unity
	/// runs Awake before Start.
	/// </summary>
	private Transform _transform;
	
	// for setting custom sizes at runtime ( diameter over lifetime is not working )
	private Dictionary<string, ParticleSystem.MinMaxCurve> defaultSizes = new Dictionary<string, ParticleSystem.MinMaxCurve>();
	
	// health damage type maps to an array of particle systems
	// if we want multiple particle systems going for each "type" to create more interesting damage particles
	private Dictionary<HealthDamageType, ParticleSystem[]> organics = new Dictionary<HealthDamageType, ParticleSystem[]>();
	
	/// <summary>
	/// Has the same layout as organics but is filled from the non-organic prefabs. Each type is
	/// added once, because a second Add with the same key would throw.
	/// </summary>
	private Dictionary<HealthDamageType, ParticleSystem[]> nonorganics = new Dictionary<HealthDamageType, ParticleSystem[]>();
	
	public virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void Start()
	{
		LoadSizes();
		CreateHealthDamageParticlePool();
	}

	/// <summary>
	/// Keys are the prefabs' transform names, which match the pooled copies' names once "(Clone)"
	/// is stripped. That match lets the Find methods look up a copy's default size by its own name.
	/// Two prefabs with the same name make Add throw, and an unassigned prefab throws too; either
	/// way Start never reaches the pool creation.
	/// </summary>
	public virtual void LoadSizes()
	{
		// to store the default startSize value for each particle system
		defaultSizes.Add(OrganicCollision.transform.name, OrganicCollision.main.startSize);
		defaultSizes.Add(OrganicCold.transform.name, OrganicCold.main.startSize);
		defaultSizes.Add(OrganicElectrocute.transform.name, OrganicElectrocute.main.startSize);
		defaultSizes.Add(OrganicExplosion.transform.name, OrganicExplosion.main.startSize);
		defaultSizes.Add(OrganicFire.transform.name, OrganicFire.main.startSize);
		defaultSizes.Add(OrganicIon.transform.name, OrganicIon.main.startSize);
		defaultSizes.Add(OrgnanicStun.transform.name, OrgnanicStun.main.startSize);
		defaultSizes.Add(OrganicHack.transform.name, OrganicHack.main.startSize);
		
		defaultSizes.Add(NonOrganicCollision.transform.name, NonOrganicCollision.main.startSize);
		defaultSizes.Add(NonOrganicCold.transform.name, NonOrganicCold.main.startSize);
		defaultSizes.Add(NonOrganicElectrocute.transform.name, NonOrganicElectrocute.main.startSize);
		defaultSizes.Add(NonOrganicExplosion.transform.name, NonOrganicExplosion.main.startSize);
		defaultSizes.Add(NonOrganicFire.transform.name, NonOrganicFire.main.startSize);
		defaultSizes.Add(NonOrganicIon.transform.name, NonOrganicIon.main.startSize);
		defaultSizes.Add(NonOrgnanicStun.transform.name, NonOrgnanicStun.main.startSize);
		defaultSizes.Add(NonOrganicHack.transform.name, NonOrganicHack.main.startSize);
		
		defaultSizes.Add(OrganicDeath.transform.name, OrganicDeath.main.startSize);
		defaultSizes.Add(NonOrganicDeath.transform.name, NonOrganicDeath.main.startSize);
	}
	
	/// <summary>
	/// Several types reuse one prefab. MinPowersledge, MedPowersledge and Drill use Collision, and
	/// MaxPowersledge uses Explosion, yet each type still gets its own PoolSize copies. A type not
	/// registered here has no key, so playing it throws KeyNotFoundException in the Find methods.
	/// </summary>
	public virtual void CreateHealthDamageParticlePool()
	{
		// create organics
		CreateHealthDamageParticles(HealthDamageType.Electrocute, OrganicElectrocute, organics);
		CreateHealthDamageParticles(HealthDamageType.Collision, OrganicCollision, organics);
		CreateHealthDamageParticles(HealthDamageType.Fire, OrganicFire, organics);
		CreateHealthDamageParticles(HealthDamageType.Cold, OrganicCold, organics);
		CreateHealthDamageParticles(HealthDamageType.Ion, OrganicIon, organics);
		CreateHealthDamageParticles(HealthDamageType.Stun, OrgnanicStun, organics);
		CreateHealthDamageParticles(HealthDamageType.MinPowersledge, OrganicCollision, organics);
		CreateHealthDamageParticles(HealthDamageType.MedPowersledge, OrganicCollision, organics);
		CreateHealthDamageParticles(HealthDamageType.MaxPowersledge, OrganicExplosion, organics);
		CreateHealthDamageParticles(HealthDamageType.Drill, OrganicCollision, organics);
		CreateHealthDamageParticles(HealthDamageType.Explosion, OrganicExplosion, organics);
		CreateHealthDamageParticles(HealthDamageType.Hack, OrganicHack, organics);
		
		// create non-organics
		CreateHealthDamageParticles(HealthDamageType.Electrocute, NonOrganicElectrocute, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Collision, NonOrganicCollision, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Fire, NonOrganicFire, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Cold, NonOrganicCold, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Ion, NonOrganicIon, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Stun, NonOrgnanicStun, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.MinPowersledge, NonOrganicCollision, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.MedPowersledge, NonOrganicCollision, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.MaxPowersledge, NonOrganicExplosion, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Drill, NonOrganicCollision, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Explosion, NonOrganicExplosion, nonorganics);
		CreateHealthDamageParticles(HealthDamageType.Hack, NonOrganicHack, nonorganics);
		
		// create death particles
		CreateHealthDamageParticles(HealthDamageType.Death, OrganicDeath, organics);
		CreateHealthDamageParticles(HealthDamageType.Death, NonOrganicDeath, nonorganics);
	}

	/// <summary>
	/// Builds PoolSize copies of ps, parents them under the manager, deactivates them and stores
	/// them in d under hdt.
	/// </summary>
	public virtual void CreateHealthDamageParticles(HealthDamageType hdt, ParticleSystem ps, Dictionary<HealthDamageType, ParticleSystem[]> d)
	{
		List<ParticleSystem> particles = new List<ParticleSystem>();
		
		for(int i = 0; i < PoolSize; i++)
		{
			// The copy is placed at the origin here; its real position is set each time it is
			// played.
			GameObject go = GameObject.Instantiate(ps.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
			
			ParticleSystem p = go.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
			
			// make the child of the manager object
			go.transform.parent = _transform;
			
			// remove the Clone tag
			go.transform.name = go.transform.name.Replace("(Clone)", string.Empty).Trim();
			
			// Deactivating the copy is what marks it as free to the Find methods.
			go.SetActive(false);
			
			particles.Add(p);
		}
		
		// Throws if hdt is already in d, so each type can be registered only once per dictionary.
		d.Add(hdt, particles.ToArray());
	}
	
	/// <summary>
	/// Coroutine meant to run through StartCoroutine. It follows t every frame until every
	/// particle, children included, has died, then deactivates the copy to return it to the pool.
	/// If t is destroyed first, the copy stays where t was last seen until its particles have died.
	/// </summary>
	public virtual IEnumerator PlayOrganicDamageParticles(HealthDamageType hdt, HealthDamageSize hds, Transform t)
	{
		ParticleSystem ps = FindOrganicDamageParticleSystem(hdt, hds);
		
		if(ps)
		{
			Debug.Log("HealthDamageParticleManager: playing organic damage particles");
			// t is read here without a check, so a destroyed t at this point throws; the null test
			// below covers only later frames.
			ps.transform.position = t.position;
			ps.gameObject.SetActive(true);
			ps.enableEmission = true;
			ps.Play();

			// IsAlive(true) also counts child systems. The copy stays active for the whole loop,
			// so the Find methods skip it. If the coroutine is stopped before the loop ends, the
			// copy stays active and never returns to the pool.
			while(ps.IsAlive(true))
			{
				if(t)
					ps.transform.position = t.position;
				yield return null;
			}
			
			// Stopping the system, turning off emission and deactivating the copy returns it to
			// the pool. The next Find call turns emission back on after picking it.
			ps.Stop();
			ps.enableEmission = false;
			ps.gameObject.SetActive(false);
		}
		else
			Debug.Log("HealthDamageParticleManager: can't find organic damage particles...");
	}
	
	/// <summary>
	/// Plays the copy at a fixed position; nothing moves it while its particles are alive.
	/// </summary>
	public virtual IEnumerator PlayOrganicDamageParticles(HealthDamageType hdt, HealthDamageSize hds, Vector3 position)
	{
		ParticleSystem ps = FindOrganicDamageParticleSystem(hdt, hds);
		
		// particle system could be null if we are out of available particle systems
		if(ps)
		{
			Debug.Log("HealthDamageParticleManager: playing organic damage particles at " + position);
			ps.transform.position = position;
			ps.gameObject.SetActive(true);
			ps.enableEmission = true;
			ps.Play();

			while(ps.IsAlive(true))
			{
				yield return null;
			}
			
			ps.Stop();
			ps.enableEmission = false;
			ps.gameObject.SetActive(false);
		}
		else
			Debug.Log("HealthDamageParticleManager: can't find organic damage particles...");
	}

	/// <summary>
	/// Does the same as the organic Transform overload but draws from the nonorganics pools.
	/// </summary>
	public virtual IEnumerator PlayNonOrganicDamageParticles(HealthDamageType hdt, HealthDamageSize hds, Transform t)
	{
		ParticleSystem ps = FindNonOrganicDamageParticleSystem(hdt, hds);
		
		if(ps)
		{
			Debug.Log("HealthDamageParticleManager: playing non-organic damage particles");
			ps.transform.position = t.position;
			ps.gameObject.SetActive(true);
			ps.enableEmission = true;
			ps.Play();

			while(ps.IsAlive(true))
			{
				if(t)
					ps.transform.position = t.position;
				yield return null;
			}
			
			ps.Stop();
			ps.enableEmission = false;
			ps.gameObject.SetActive(false);
		}
		else
			Debug.Log("HealthDamageParticleManager: can't find non-organic damage particles...");
	}
	
	/// <summary>
	/// Does the same as the organic Vector3 overload but uses the non-organic pools.
	/// </summary>
	public virtual IEnumerator PlayNonOrganicDamageParticles(HealthDamageType hdt, HealthDamageSize hds, Vector3 position)
	{
		ParticleSystem ps = FindNonOrganicDamageParticleSystem(hdt, hds);
		
		// particle system could be null if we are out of available particle systems
		if(ps)
		{
			Debug.Log("HealthDamageParticleManager: playing non-organic damage particles at " + position);
			ps.transform.position = position;
			ps.gameObject.SetActive(true);
			ps.enableEmission = true;
			ps.Play();

			while(ps.IsAlive(true))
			{
				yield return null;
			}
			
			ps.Stop();
			ps.enableEmission = false;
			ps.gameObject.SetActive(false);
		}
		else
			Debug.Log("HealthDamageParticleManager: can't find non-organic damage particles...");
	}
	
	private ParticleSystem FindOrganicDamageParticleSystem(HealthDamageType hdt, HealthDamageSize hds)
	{
		ParticleSystem ps = null;
		
		// Picks the first inactive copy in array order. Throws KeyNotFoundException if hdt was
		// never registered for organics.
		foreach(ParticleSystem p in organics[hdt])
		{
			if(!p.gameObject.activeInHierarchy)
			{
				ps = p;
				break;
			}
		}
		
		if(ps)
		{	
			switch(hds)
			{
				// Large restores the start size recorded from the prefab, undoing any earlier
				// Small scaling on this copy.
				case HealthDamageSize.Large:
					ParticleSystem.MainModule largeMain = ps.main;
					largeMain.startSize = defaultSizes[ps.transform.name];
					break;
				// Small starts from the copy's current curve and replaces only its constant. For
				// example, a recorded constant of 2 gives 2 × 0.6 = 1.2.
				case HealthDamageSize.Small:
					ParticleSystem.MainModule main = ps.main;
					ParticleSystem.MinMaxCurve size = main.startSize;
					size.constant = defaultSizes[ps.transform.name].constant * 0.6f;
					main.startSize = size;
					break;
				// Other sizes leave the copy at whatever size its last use set. A copy last played
				// as Small stays small.
				default:
					break;
			}
		}

		// Returns null when all PoolSize copies for the type are active. The Play coroutines then
		// only log and do nothing.
		return ps;
	}
	
	/// <summary>
	/// Does the same as the organic search but over the nonorganics pools, so it throws
	/// KeyNotFoundException for an unregistered type in the same way.
	/// </summary>
	private ParticleSystem FindNonOrganicDamageParticleSystem(HealthDamageType hdt, HealthDamageSize hds)
	{
		ParticleSystem ps = null;
		
		foreach(ParticleSystem p in nonorganics[hdt])
		{
			if(!p.gameObject.activeInHierarchy)
			{
				ps = p;
				break;
			}
		}
		
		if(ps)
		{	
			switch(hds)
			{
				case HealthDamageSize.Large:
					ParticleSystem.MainModule largeMain = ps.main;
					largeMain.startSize = defaultSizes[ps.transform.name];
					break;
				case HealthDamageSize.Small:
					ParticleSystem.MainModule main = ps.main;
					ParticleSystem.MinMaxCurve size = main.startSize;
					size.constant = defaultSizes[ps.transform.name].constant * 0.6f;
					main.startSize = size;
					break;
				default:
					break;
			}
		}

		return ps;
	}

	public virtual void Main(){}
}
