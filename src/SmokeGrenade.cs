/*
 * Controls a throwable smoke grenade and saves whether it has gone off. Activate starts
 * HandleSmokeParticles once, and that coroutine stores the exploded flag under the object's GUID,
 * swaps in the dead mesh, then runs the fuse effects. It also starts WatchPlayerHidden, which
 * marks the player hidden while enough smoke particles lie inside the player's collider bounds.
 * After the fuse ends and a further delay, TurnOff shuts the grenade down. On load, Start reads
 * the saved flag and puts an already-used grenade straight into its spent state.
 */
using Boo.Lang;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class SmokeGrenade : MonoBehaviour
{
	public AudioClip FuseSound;

	public float FuseVolume;

	public float FusePitch;

	public float FuseSpatialBlend;

	[Tooltip("How many particles need to show up in the player bounds for the player to be considered hidden")]
	public int PlayerMinContactCount;

	[Tooltip("Replace the original mesh with a death mesh.  If not set, no replacement takes place.")]
	public Mesh DeadMesh;

	private Transform _transform;

	private Rigidbody _rigidbody;

	private RigidbodyAudio _rigidbodyAudio;

	private ParticleSystem fuseParticles;

	private ParticleSystem smokeParticles;

	private GameObject fuseParticlesGO;

	private GameObject explosionParticlesGO;

	private Light fuseLight;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	private string guid;

	private AudioSource fuseAudio;

	private AudioSource explosiveAudio;

	private PlayerAttributes playerAttributes;

	private Collider playerCollider;

	private bool exploded;

	private bool deactivated;

	private Activatable activatable;

	private CullingManager cullingManager;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerManager playerManager;

	private bool released;

	private SkinnedMeshRenderer meshedRenderer;

	private MeshFilter meshedFilter;

	private Headbob playerHeadbob;

	private Transform[] childTransforms;

	private Transform player;

	/// <summary>
	/// Reusable buffer for GetParticles, sized in Start to the smoke system's maxParticles so a
	/// single call can copy every live particle.
	/// </summary>
	private ParticleSystem.Particle[] particles;

	private bool playerActivated;

	/// <summary>
	/// These defaults apply only until serialized Inspector values replace them.
	/// </summary>
	public SmokeGrenade()
	{
		FuseVolume = 0.7f;
		FusePitch = 0.9f;
		FuseSpatialBlend = 0.95f;
		PlayerMinContactCount = 2;
	}

	public virtual void Awake()
	{
		_transform = base.transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		_rigidbodyAudio = (RigidbodyAudio)_transform.GetComponent(typeof(RigidbodyAudio));
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		// Every lookup below, by name or tag, assumes the object exists in the scene, because the
		// results are dereferenced straight away.
		cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		activatable = (Activatable)_transform.GetComponent(typeof(Activatable));
		Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		AudioManager instance = AudioManager.GetInstance();
		fuseAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_smoke_fuse", cullee);
		fuseAudio.priority = 50;
		fuseAudio.volume = FuseVolume;
		fuseAudio.pitch = FusePitch;
		fuseAudio.spatialBlend = FuseSpatialBlend;
		fuseAudio.clip = FuseSound;
		fuseParticlesGO = _transform.Find("Fuse").gameObject;
		fuseParticles = (ParticleSystem)fuseParticlesGO.GetComponent(typeof(ParticleSystem));
		fuseLight = (Light)_transform.Find("FuseLight").GetComponent(typeof(Light));
		smokeParticles = (ParticleSystem)GameObject.Find("Smoke Particle System").GetComponent(typeof(ParticleSystem));
		ParticleSystem.EmissionModule emission = fuseParticles.emission;
		emission.enabled = true;
		playerManager = (PlayerManager)GameObject.FindWithTag("Player").GetComponent(typeof(PlayerManager));
		playerAttributes = playerManager.GetPlayerAttributes();
		playerCollider = playerManager.GetPlayerCollider();
		playerHeadbob = playerManager.GetHeadbob();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		meshedRenderer = (SkinnedMeshRenderer)_transform.GetComponentInChildren(typeof(SkinnedMeshRenderer));
		meshedFilter = (MeshFilter)_transform.GetComponentInChildren(typeof(MeshFilter));
		// GetComponentsInChildren includes the root transform, so this array covers the whole
		// hierarchy.
		childTransforms = _transform.GetComponentsInChildren<Transform>();
		// Subscribing to the static sceneLoaded event means OnDestroy must remove the handler
		// again.
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	public virtual void Start()
	{
		SmokeGrenade self = this;
		// Reads the saved flag under the key GUID + "_exploded", defaulting to false, so a grenade
		// already used in an earlier session does not fire again.
		particles = new ParticleSystem.Particle[smokeParticles.main.maxParticles];
		exploded = gameDataManager.GetData((string)Boo.Lang.Runtime.RuntimeServices.op_Addition(GetGUID(), "_exploded"), false);
		if (exploded)
		{
			self.UpdateDeadMesh();
			self.TurnOff();
		}
	}

	public virtual bool IsOutdoors()
	{
		// The listed scenes (the open terrain and the test scene) are the outdoor ones.
		return CollectionUtility.IndexOf(new string[3] { "Canyon", "LandingSite", "EmptyTest" }, SceneManager.GetActiveScene().name) != -1;
	}

	/// <summary>
	/// Polls every 0.05 s, and only while the scene's smoke system is playing, so it returns at
	/// once if the smoke is not running. The count must exceed PlayerMinContactCount: with the
	/// default of 2, three particles inside the collider bounds hide the player. The loop stops
	/// counting once that is reached, and on exit the player is always un-hidden.
	/// </summary>
	public virtual IEnumerator WatchPlayerHidden()
	{
		Debug.Log("SmokeGrenade: watching player hidden...");
		while (smokeParticles.isPlaying)
		{
			int numParticlesAlive = smokeParticles.GetParticles(particles);
			int contactedCount=0;
			for (int i = 0; i < numParticlesAlive; i++)
			{
				if (playerCollider.bounds.Contains(particles[i].position))
				{
					contactedCount++;
					if (contactedCount > PlayerMinContactCount)
					{
						break;
					}
				}
			}
			if (contactedCount > PlayerMinContactCount)
			{
				playerManager.SetHidden(true);
			}
			else
			{
				playerManager.SetHidden(false);
			}
			yield return (object)new WaitForSeconds(0.05f);
		}
		playerManager.SetHidden(false);
		Debug.Log("SmokeGrenade: finished watching player hidden");
	}

	public virtual IEnumerator HandleSmokeParticles()
	{
		// The flag is set before the first yield, and StartCoroutine runs up to that yield at
		// once, so a second Activate in the same frame already sees exploded and does not start
		// this again.
		exploded = true;
		gameDataManager.SetData((string)Boo.Lang.Runtime.RuntimeServices.op_Addition(GetGUID(), "_exploded"), exploded);
		Debug.Log((string)Boo.Lang.Runtime.RuntimeServices.op_Addition("SmokeGrenade: handling smoke particles - already exploded? ", exploded));
		UpdateDeadMesh();
		yield return (object)new WaitForSeconds(0.1f);
		// Outdoors the force-over-lifetime module is switched on and indoors it is off, so the
		// shared smoke system behaves differently depending on the active scene.
		if (IsOutdoors())
		{
			Debug.Log("SmokeGrenade: detonating outside");
			ParticleSystem.ForceOverLifetimeModule forceOverLifetime = smokeParticles.forceOverLifetime;
			forceOverLifetime.enabled = true;
		}
		else
		{
			ParticleSystem.ForceOverLifetimeModule forceOverLifetime2 = smokeParticles.forceOverLifetime;
			forceOverLifetime2.enabled = false;
		}
		fuseParticlesGO.SetActive(true);
		fuseLight.enabled = true;
		ParticleSystem.EmissionModule fem = fuseParticles.emission;
		fem.enabled = true;
		fuseParticles.Play();
		fuseAudio.Play();
		yield return (object)new WaitForSeconds(0.1f);
		StartCoroutine(WatchPlayerHidden());
		// Needs FuseSound to be assigned, because this wait reads the clip's length. The wait then
		// continues until the fuse particles stop, plus 5 s more.
		yield return (object)new WaitForSeconds(fuseAudio.clip.length);
		while (fuseParticles.isPlaying)
		{
			yield return null;
		}
		yield return (object)new WaitForSeconds(5f);
		TurnOff();
	}

	public virtual bool IsPlayerActivated()
	{
		return playerActivated;
	}

	/// <summary>
	/// Each call flips playerActivated, even after the grenade has exploded. The smoke only starts
	/// while exploded is false.
	/// </summary>
	public virtual IEnumerator Activate()
	{
		playerActivated = !playerActivated;
		if (!exploded)
		{
			StartCoroutine(HandleSmokeParticles());
		}
		yield return null;
	}

	private void UpdateLayerIgnoreRaycast()
	{
		// Moves the root object and every child to the built-in "Ignore Raycast" layer.
		int num = LayerMask.NameToLayer("Ignore Raycast");
		_transform.gameObject.layer = num;
		Transform[] array = childTransforms;
		int i = 0;
		Transform[] array2 = array;
		for (int length = array2.Length; i < length; i++)
		{
			array2[i].gameObject.layer = num;
		}
	}

	public virtual void Released()
	{
		released = true;
	}

	/// <summary>
	/// Used both at the end of detonation and in Start for a grenade that is already spent.
	/// Disabling the Activatable component keeps the grenade in its spent state.
	/// </summary>
	public virtual void TurnOff()
	{
		fuseAudio.Stop();
		fuseParticlesGO.SetActive(false);
		activatable.enabled = false;
	}

	/// <summary>
	/// The skinned renderer takes priority. The MeshFilter is changed only when there is no skinned
	/// renderer, and nothing changes when DeadMesh is unset.
	/// </summary>
	private void UpdateDeadMesh()
	{
		if ((bool)meshedRenderer && (bool)DeadMesh)
		{
			if (meshedRenderer.sharedMesh != DeadMesh)
			{
				meshedRenderer.sharedMesh = DeadMesh;
			}
		}
		else if ((bool)meshedFilter && (bool)DeadMesh && meshedFilter.sharedMesh != DeadMesh)
		{
			meshedFilter.sharedMesh = DeadMesh;
		}
	}

	private string GetGUID()
	{
		// The result is cached, so the first non-empty value is reused. If GameDataSerializable
		// has no GUID, GameDataManager supplies one for this object.
		if (string.IsNullOrEmpty(guid))
		{
			guid = gameDataSerializable.GUID;
			if (string.IsNullOrEmpty(guid))
			{
				guid = gameDataManager.GetGUID(_transform.gameObject);
			}
		}
		return guid;
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// On the "Death" or "ExitGame" scenes the handler unsubscribes itself, but it still
		// refreshes the CullingManager reference once more below.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		// Keeps the previous reference if the new scene has no CullingManager.
		GameObject gameObject = GameObject.Find("CullingManager");
		if ((bool)gameObject)
		{
			cullingManager = (CullingManager)gameObject.GetComponent(typeof(CullingManager));
		}
	}

	public virtual void Main()
	{
	}
}
