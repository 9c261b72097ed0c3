/*
 * Collects the scene's culling areas, finds the player, places the player at a spawn point and
 * then keeps every registered cullee's visibility in line with the state of its culling area.
 * Awake splits the enabled areas into indoor and outdoor sets, rejects overlapping outdoor areas
 * and sorts all enabled areas by normalized size. On a playable level with a player, Start runs
 * LoadCullingAreas, which gathers cullees, picks a spawn point from the scene helper's spawn type,
 * hides every area and, one frame later, shows the areas around the spawn through
 * HandleCullingAreaSpawn. Update does nothing until WaitInitialized sets the initialized flag, and
 * after that it reapplies area states only when SetCullingAreaWasModified has raised the dirty
 * flag.
 */
#pragma warning disable 109
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using TMPro;

[Serializable]
public class CullingManager : MonoBehaviour
{	
	/// <summary>
	/// Set in Start from the player's child named PlayerCullingVisibility, so it is null until
	/// then.
	/// </summary>
	[NonSerialized]
	public Transform PlayerCullingVisibility;

	/// <summary>
	/// LoadCullingAreas only loads cullees, places the player and initializes areas while this is
	/// true; ShowAllCullingAreas clears it and HideAllCullingAreas sets it.
	/// </summary>
	public Boolean Enabled = true;
	
	public LayerMask DistanceCullingLayerMasks;

	public Boolean ShowDebug;
	public Boolean PrintDebug;

	private Transform player;
	
	private PlayerManager playerManager;

	private Transform _transform;
	
	private GameDataManager gameDataManager;
	
	private AudioFilterManager audioFilterManager;
	
	/// <summary>
	/// Filled by GetCullee as colliders are resolved, so later lookups for the same collider skip
	/// the linear search.
	/// </summary>
	private Dictionary<Collider, Cullee> colliderCullees = new Dictionary<Collider, Cullee>();
	
	/// <summary>
	/// Filled once by LoadCullees, or set to an empty array in Start when no culling areas are
	/// loaded, so loops over it always have an array to iterate.
	/// </summary>
	private Cullee[] fixedStaticCullees;
	
	private Cullee[] fixedDynamicCullees;
	
	/// <summary>
	/// Holds non-static cullees registered through RegisterCullee that are not in
	/// fixedDynamicCullees.
	/// </summary>
	private List<Cullee> spawnedCullees = new List<Cullee>();
	
	private Boolean enableDistanceCulling = false;
	
	/// <summary>
	/// Holds every area that was enabled in Awake, indoor and outdoor together. RegisterCullee and
	/// FindInCullingArea take the first match in this order.
	/// </summary>
	private CullingArea[] sortedCullingAreas;
	
	private CullingArea[] outdoorCullingAreas;
	
	private CullingArea[] indoorCullingAreas;
	
	/// <summary>
	/// Areas that were not enabled in Awake; LoadCullingAreas initializes them with the player and
	/// then sets this field to null.
	/// </summary>
	private List<CullingArea> tmpDisabledCullingAreas = new List<CullingArea>();
	
	private PlayerHelmet playerHelmet;
	
	private Boolean ignoreHelmetIndoorCheck = false;
	
	/// <summary>
	/// Dirty flag read and cleared by Update.
	/// </summary>
	private Boolean cullingAreaWasModified = false;

	[Header("Culling Manager Update (Performance)")]
	public Boolean HandleUpdateCullingAreas = true;
	
	private Camera playerCamera;
	
	private Transform playerCameraTransform;
	
	private Dictionary<Color, String> colorNames;
	
	/// <summary>
	/// Stays false until WaitInitialized runs, 0.1 seconds after LoadCullingAreas finishes, so
	/// Update cannot touch cullees before that.
	/// </summary>
	private Boolean initialized = false;
	
	/// <summary>
	/// Instance IDs of colliders for which no cullee was found, so GetCullee searches and warns
	/// only once per collider.
	/// </summary>
	private List<int> missingCullees = new List<int>();
	
	/// <summary>
	/// Set by LoadCullees so that LoadCullingAreas gathers cullees only once.
	/// </summary>
	private Boolean loadedCullees = false;

	public virtual void Awake()
	{		
		_transform = transform;
		
		string[] names = new string[] { 
			"LandingSite",						
			"Canyon",
			"Bioreserve1",
			"CaveMain",
			"CaveSmall"
		};
		// The flag is raised only when the active scene name exactly matches one of the five names
		// above.
		if (Array.IndexOf(names, SceneManager.GetActiveScene().name) != -1) enableDistanceCulling = true;
		
		List<CullingArea> outdoor = new List<CullingArea>();
		List<CullingArea> indoor = new List<CullingArea>();
		CullingArea[] result = null;
		List<CullingArea> areas = new List<CullingArea>();
		Int32 j = 0;
		Int32 i;
		// InitializePrivate runs on each area, enabled or not, before its Enabled and Indoors
		// values are read.
		CullingArea[] tmp = (CullingArea[]) FindObjectsOfType(typeof(CullingArea));
		for (i = tmp.Length; j < i; j++) { 
			tmp[j].InitializePrivate();
			if (tmp[j].Enabled)
			{				
				areas.Add(tmp[j]);
				if (tmp[j].Indoors == false) outdoor.Add(tmp[j]); else indoor.Add(tmp[j]);
			}	
			else tmpDisabledCullingAreas.Add(tmp[j]);
		}
		result = areas.ToArray();
		areas.Clear();
		
		outdoorCullingAreas = outdoor.ToArray();
		outdoor.Clear();
		
		// Each ordered pair of outdoor areas is tested, so three areas make six checks. The first
		// intersection throws and stops the rest of Awake. Indoor areas may overlap anything.
		foreach (CullingArea ca2 in outdoorCullingAreas)
		{
			foreach (CullingArea ca3 in outdoorCullingAreas)
			{
				if (ca2 == ca3) continue;
				
				if (ca2.DoesCullingAreaIntersect(ca3)) throw new UnityException(ca2.transform.name + " intersects with " + ca3.transform.name);
			}
		}
		
		indoorCullingAreas = indoor.ToArray();
		indoor.Clear();
		
		// Sorting assigns each area its size index. Disabled areas are not in the sorted array.
		sortedCullingAreas = GetSortedCullingAreas(result);
	}

	/// <summary>
	/// The part before the first yield runs in the same frame as the start of the coroutine.
	/// </summary>
	public virtual IEnumerator Start()
	{
		// Runs alongside this coroutine; its second step fires one second later.
		StartCoroutine(FixRuntimeIssues());
		
		gameDataManager = GameDataManager.GetInstance();
		// Needs an object tagged GameDataManager that carries an AudioFilterManager;
		// audioFilterManager is used again after the wait below.
		audioFilterManager = (AudioFilterManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager));
		
		string[] names = new string[] { 
			"CaveMain",
			"CaveSmall"
		};
		if (Array.IndexOf(names, SceneManager.GetActiveScene().name) != -1) ignoreHelmetIndoorCheck = true;
		
		GameObject playerGO = GameObject.FindWithTag("Player");
		// Culling areas load only when the level is playable and a Player-tagged object exists.
		// Otherwise the cullee arrays are left empty.
		if (GameDataManager.IsLevelPlayable() && playerGO)
		{
			player = (Transform) playerGO.GetComponent(typeof(Transform));
			playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
			playerHelmet = playerManager.GetPlayerHelmet();
			PlayerCullingVisibility = player.Find("PlayerCullingVisibility");
			playerCameraTransform = player.Find("Neck/PlayerCamera").transform;
			playerCamera = (Camera) playerCameraTransform.GetComponent(typeof(Camera));
			
			// StartCoroutine runs LoadCullingAreas up to its first yield before returning, so the
			// player is already placed and every area hidden before inventory items load.
			StartCoroutine(LoadCullingAreas());
		
			if (!(GameDataManager.LoadedPlayerInventoryItems))
			{
				// The static flag on GameDataManager means spawn items load once, not once per
				// scene.
				LoadPlayerInventoryItems();
				GameDataManager.LoadedPlayerInventoryItems = true;
			}
			
			playerHelmet.ForceIndoorLevelDetection();
		}
		else
		{
			DebugLogging.LogWarning("Unable to LoadCullingAreas");
			// With these empty arrays, FindCullee and the Update loops iterate nothing in this
			// case.
			fixedStaticCullees = new Cullee[0];
			fixedDynamicCullees = new Cullee[0];
			
			if (playerGO)
			{
				player = (Transform) playerGO.GetComponent(typeof(Transform));
				playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
				playerHelmet = playerManager.GetPlayerHelmet();
				PlayerCullingVisibility = player.Find("PlayerCullingVisibility");
				playerCameraTransform = player.Find("Neck/PlayerCamera").transform;
				playerCamera = (Camera) playerCameraTransform.GetComponent(typeof(Camera));
				// Without loaded areas the player still gets a position, chosen at random among
				// SpawnPoint-tagged objects.
				Transform spawn = GetRandomSpawnPoint();
				playerManager.ToSpawnPoint(spawn);
				playerHelmet.ForceIndoorLevelDetection();
			}
		}
		
		// Audio filtering waits 0.1 seconds and is skipped in the Introduction scene.
		yield return new WaitForSeconds(0.1f);
		
		if (SceneManager.GetActiveScene().name != "Introduction")
		{
			audioFilterManager.HandleAudioFiltering();
		}
	}

	public virtual void OnDestroy()
	{
		fixedStaticCullees = null;
		fixedDynamicCullees = null;
		
		colliderCullees.Clear();
		spawnedCullees.Clear();
	}

	// avoid crash at runtime issues
	public virtual IEnumerator FixRuntimeIssues()
	{
		// NavMesh objects are hidden at once; TMP submesh shadows are switched off one second
		// later.
		HideNavMeshRenderers();
		
		yield return new WaitForSeconds(1f);
		
		DisableTMPSubMeshShadows();
	}

	/// <summary>
	/// Every sorted area is shown and automatic culling is marked off; HideAllCullingAreas below
	/// undoes both.
	/// </summary>
	public virtual void ShowAllCullingAreas()
	{
		Enabled = false;

		foreach (CullingArea ca in sortedCullingAreas) ca.SetCullingAreaState(CullingAreaState.Show);
	}

	public virtual void HideAllCullingAreas()
	{
		Enabled = true;

		foreach (CullingArea ca in sortedCullingAreas) ca.SetCullingAreaState(CullingAreaState.Hide);
	}
	
	public virtual void DisableTMPSubMeshShadows()
	{
		// FindObjectsOfTypeAll also returns inactive objects, so submeshes on inactive objects
		// lose their shadows too.
		foreach (TMP_SubMesh tmpSubMesh in FindObjectsOfTypeAll(typeof(TMP_SubMesh)))
		{
			Renderer renderer = (Renderer) tmpSubMesh.transform.GetComponent(typeof(Renderer));
			if (renderer) renderer.castShadows = false;
		}	
	}

	public virtual void HideNavMeshRenderers()
	{
		// Each tagged object stays active, but its renderer and collider are switched off when
		// present.
		foreach (GameObject navMesh in GameObject.FindGameObjectsWithTag("NavMesh"))
		{
			Renderer ren = (Renderer) navMesh.GetComponent(typeof(Renderer));
			if (ren) ren.enabled = false;
				
			Collider col = (Collider) navMesh.GetComponent(typeof(Collider));
			if (col) col.enabled = false;
		}	
	}

	public virtual void LoadPlayerInventoryItems()
	{
		gameDataManager.LoadSpawnItems();
	}

	public virtual Cullee[] GetFixedDynamicCullees()
	{
		return fixedDynamicCullees;
	}

	public virtual Cullee[] GetFixedStaticCullees()
	{
		return fixedStaticCullees;
	}

	public virtual List<Cullee> GetSpawnedCullees()
	{
		return spawnedCullees;
	}

	public virtual Transform GetPlayer()
	{
		return player;
	}
	
	public virtual CullingArea[] GetOutdoorCullingAreas()
	{
		return outdoorCullingAreas;
	}
	
	public virtual CullingArea[] GetIndoorCullingAreas()
	{
		return indoorCullingAreas;
	}
	
	private Boolean IsInViewOfPlayerCamera(Vector3 pos)
	{
		// The angle is measured from the player's forward direction, not the camera's, against
		// 1.25 times the camera's field of view. With a 60 degree field of view the limit is 75
		// degrees, so a point 80 degrees off forward returns false.
		if (Vector3.Angle(pos - player.position, player.forward) > (playerCamera.fieldOfView * 1.25f)) return false;
		
		return true;
	}

	public virtual void SetCullingAreaWasModified()
	{
		cullingAreaWasModified = true;
	}

	public virtual CullingArea GetPlayerCullingArea()
	{
		if (player)
		{
			// Indoor areas are tested before outdoor ones, so an indoor area inside an outdoor one
			// wins.
			foreach (CullingArea ca in indoorCullingAreas)
			{
				if (ca.IsInBounds(player.position)) return ca;
			}
			
			foreach (CullingArea ca in outdoorCullingAreas)
			{
				if (ca.IsInBounds(player.position)) return ca;
			}
		}
		
		return null;
	}

	// Handle culling better by checking and disabling objects outside areas an area is being exited, which helps
	// performance
	public virtual void Update()
	{
		// Each cullee list is walked in full once per modification. Cullees without an area are
		// skipped.
		if (HandleUpdateCullingAreas && initialized && cullingAreaWasModified)
		{
			for (Int32 z = 0; z < fixedStaticCullees.Length; z++)
			{
				Cullee cul = fixedStaticCullees[z];
			
				CullingArea ca = cul.GetCullingArea();
				if (ca) UpdateCullingAreaState(ca, cul);
			}
			
			for (Int32 z = 0; z < fixedDynamicCullees.Length; z++)
			{
				Cullee cul = fixedDynamicCullees[z];
			
				CullingArea ca = cul.GetCullingArea();
				if (ca) UpdateCullingAreaState(ca, cul);
			}
			
			for (Int32 z = 0; z < spawnedCullees.Count; z++)
			{
				Cullee cul = spawnedCullees[z];
			
				CullingArea ca = cul.GetCullingArea();
				if (ca) UpdateCullingAreaState(ca, cul);
			}
			
			cullingAreaWasModified = false;
		}
	}

	public virtual void UpdateCullingAreaState(CullingArea cullingArea, Cullee cullee)
	{
		// Items in the player's inventory are left as they are; neither branch below touches them.
		Boolean show = true;
		
		InventoryItem invItem = cullee.GetInventoryItem();
		if (invItem != null && invItem.InPlayerInventory()) show = false;
		
		if (show)
		{
			// In the Show state a disabled cullee is only enabled on this pass. Its shadows are
			// adjusted on a later pass, once it is already enabled, depending on whether the
			// player is within the area's shadow distance.
			CullingAreaState state = cullingArea.GetCullingAreaState();
			if (state == CullingAreaState.Show)
			{					
				// test fix for small lights flickering
				if (cullee.IsEnabled() == false) cullee.Enable();
				else
				if (cullee.HasShadows())
				{
					if (cullingArea.IsPlayerInShadowDistance())
					{
						if (!cullee.AreShadowsEnabled()) cullee.EnableShadows();
					}
					else
					if (cullee.AreShadowsEnabled()) cullee.DisableShadows();
				}
			} else
			if (state == CullingAreaState.Hide)
			{	
				// In the Hide state a cullee with more than one culling door stays enabled. One
				// door, or none, lets it be disabled.
				if (cullee.IsEnabled())
				{
					Boolean dispose = true;
					
					// keep small door lights from flickering
					CullingDoor[] doors = cullee.GetCullingDoors();
					if (doors != null && doors.Length > 1) dispose = false;
				
					if (dispose) cullee.Disable();
				}
			}
		}
	}

	private String GetColorName(Color c)
	{
		// The table is built on first use. Only exact matches of these ten colors are found, and
		// the dictionary indexer throws KeyNotFoundException for any other color.
		if (colorNames == null) 
		{
			colorNames = new Dictionary<Color,String>();
			colorNames.Add(Color.black, "black");
			colorNames.Add(Color.blue, "blue");
			colorNames.Add(Color.clear, "clear");
			colorNames.Add(Color.cyan, "cyan");
			colorNames.Add(Color.green, "green");
			colorNames.Add(Color.grey, "grey");
			colorNames.Add(Color.magenta, "magenta");
			colorNames.Add(Color.red, "red");
			colorNames.Add(Color.white, "white");
			colorNames.Add(Color.yellow, "yellow");
		}
		return colorNames[c];
	}
	
	public virtual CullingArea[] GetSortedCullingAreas()
	{
		return sortedCullingAreas;
	}
	
	public static CullingArea[] GetSortedCullingAreasByDistance(CullingArea[] sortCullingAreas, Transform target)
	{
		// Squared distances keep the cost of a square root out of each entry and give the same
		// order as true distances.
		List<CullingAreaDistance> list = new List<CullingAreaDistance>();
		
		foreach (CullingArea ca in sortCullingAreas)
		{
			CullingAreaDistance cad = new CullingAreaDistance();
			cad.cullingArea = ca;
			cad.distance = (ca.GetTransform().position - target.position).sqrMagnitude;
			
			list.Add(cad);
		}
		
		// The order comes from the comparison CullingAreaDistance implements. Each area's distance
		// index is then its position in that order, starting at 0.
		list.Sort();
		
		Int32 i = 0;
		List<CullingArea> cas = new List<CullingArea>();
		foreach (CullingAreaDistance cad in list)
		{
			CullingArea ca = cad.cullingArea;
			ca.SetDistanceIndex(i);
			cas.Add(ca);
			i++;
		}
	
		return cas.ToArray();
	}
	
	public static CullingArea[] GetSortedCullingAreas(CullingArea[] sortCullingAreas)
	{
		List<CullingAreaSize> list = new List<CullingAreaSize>();
		
		foreach (CullingArea ca in sortCullingAreas)
		{
			CullingAreaSize cas = new CullingAreaSize();
			cas.cullingArea = ca;
			cas.size = ca.GetSizeNormalized();
			
			list.Add(cas);
		}
		
		// Same pattern as the distance sort above: the order comes from CullingAreaSize's
		// comparison, and each area receives its position as its size index.
		list.Sort();
		
		Int32 i = 0;
		List<CullingArea> result = new List<CullingArea>();
		foreach (CullingAreaSize cas in list)
		{
			CullingArea ca = cas.cullingArea;
			ca.SetSizeIndex(i);
			result.Add(ca);
			i++;
		}
		
		return result.ToArray();
	}
	
	public virtual Boolean IsInitialized()
	{
		return initialized;
	}

	private void LoadCullees()
	{
		List<Cullee> dynamicCulls = new List<Cullee>();
		List<Cullee> staticCulls = new List<Cullee>();
	
		// Cullees under the player, inactive ones included, are taken first and count as dynamic
		// whether or not IsStatic is true.
		foreach (Cullee cull in player.GetComponentsInChildren(typeof(Cullee), true))
		{		
			if (!dynamicCulls.Contains(cull)) dynamicCulls.Add(cull);
		}
		
		// FindObjectsOfType returns only active cullees. The Contains checks keep cullees already
		// collected from the player from being added again.
		Cullee[] culls = (Cullee[]) FindObjectsOfType(typeof(Cullee));
		foreach (Cullee cull in culls)
		{
			if (cull.IsStatic())
			{
				if (!staticCulls.Contains(cull))
				{
					if (cull.DoDebug) DebugLogging.Log("CullingManager: <color=orange>Cullee</color> is static", DebugLevel.Editor);
					staticCulls.Add(cull);
				}
			} else
			{
				if (!dynamicCulls.Contains(cull))
				{
					if (cull.DoDebug) DebugLogging.Log("CullingManager: <color=orange>Cullee</color> is dynamic", DebugLevel.Editor);
					dynamicCulls.Add(cull);
				}
			}
		}
		
		// Both arrays are assigned before registration so that IsFixedDynamicCullee recognizes the
		// fixed dynamic cullees and RegisterCullee keeps them out of spawnedCullees.
		fixedStaticCullees = staticCulls.ToArray();
		fixedDynamicCullees = dynamicCulls.ToArray();
		staticCulls.Clear();
		dynamicCulls.Clear();
		
		for (Int32 i = 0; i < fixedStaticCullees.Length; i++) RegisterCullee(fixedStaticCullees[i]); 
		for (Int32 i = 0; i < fixedDynamicCullees.Length; i++) RegisterCullee(fixedDynamicCullees[i]); 
	
		loadedCullees = true;
	}

	/// <summary>
	/// A linear search through the static, fixed dynamic and spawned lists, in that order,
	/// returning the first cullee whose colliders include col.
	/// </summary>
	public virtual Cullee FindCullee(Collider col)
	{
		for (Int32 i = 0; i < fixedStaticCullees.Length; i++)
		{
			Cullee cull = fixedStaticCullees[i];
			
			if (CollectionUtility.IndexOf(cull.GetColliders(), col) != -1) return cull;
		}
		
		for (Int32 i = 0; i < fixedDynamicCullees.Length; i++)
		{
			Cullee cull = fixedDynamicCullees[i];
			
			if (CollectionUtility.IndexOf(cull.GetColliders(), col) != -1) return cull;
		}
		
		for (Int32 i = 0; i < spawnedCullees.Count; i++)
		{
			Cullee cull = spawnedCullees[i];
			
			if (CollectionUtility.IndexOf(cull.GetColliders(), col) != -1) return cull;
		}
	
		return null;
	}
	
	/// <summary>
	/// Same search order as the collider overload, matching on each cullee's game object instead.
	/// </summary>
	public virtual Cullee FindCullee(GameObject go)
	{
		for (Int32 i = 0; i < fixedStaticCullees.Length; i++)
		{
			Cullee cull = fixedStaticCullees[i];
			
			if (cull.GetGameObject() == go) return cull;
		}
		
		for (Int32 i = 0; i < fixedDynamicCullees.Length; i++)
		{
			Cullee cull = fixedDynamicCullees[i];
			
			if (cull.GetGameObject() == go) return cull;
		}
		
		for (Int32 i = 0; i < spawnedCullees.Count; i++)
		{
			Cullee cull = spawnedCullees[i];
			
			if (cull.GetGameObject() == go) return cull;
		}
	
		return null;
	}

	public virtual Cullee GetCullee(Collider col)
	{
		if (!col) DebugLogging.LogWarning(Time.time + " CullingManager: Missing collider!");
	
		// A cached hit returns at once. Otherwise, unless the collider was already recorded as
		// missing, FindCullee is tried and the result cached; a miss is recorded by instance ID so
		// later calls return null without searching.
		if (colliderCullees.ContainsKey(col))
		{
			return colliderCullees[col];
		} else
		if (!missingCullees.Contains(col.GetInstanceID()))
		{
			Cullee cullee = FindCullee(col);
			if (cullee)
			{
				colliderCullees.Add(col, cullee);
				
				return cullee;
			} else
			{
				missingCullees.Add(col.GetInstanceID());
				DebugLogging.LogWarning(Time.time + " CullingManager: cannot find cullee for collider " + 
					StringUtility.GetPath(col.transform));
			}
		}
		
		return null;
	}
	
	public virtual Boolean LoadBySavedPlayerPosition(String sceneName)
	{
		if (!String.IsNullOrEmpty(sceneName))
		{
			// True for Introduction or any name starting with VR, such as VRHub; null or empty
			// names give false.
			return (sceneName == "Introduction" || sceneName.StartsWith("VR"));
		}
		
		return false;
	}
	
	public virtual Boolean IsFixedDynamicCullee(Cullee cul)
	{
		// Before LoadCullees runs, the array is null and every cullee counts as not fixed.
		if (fixedDynamicCullees != null)
		{
			for (Int32 i = 0; i < fixedDynamicCullees.Length; i++)
			{
				Cullee tmp = fixedDynamicCullees[i];
				if (tmp == cul)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	public virtual void RegisterCullee(Cullee cullee)
	{		
		// Cullees are initialized on first registration only.
		if (!cullee.IsInitialized()) cullee.Initialize();
		
		if (!cullee.IsStatic() && 
			!IsFixedDynamicCullee(cullee)) 
		{
			spawnedCullees.Add(cullee);
		}

		// A preferred area wins. Otherwise the first sorted area containing the cullee's runtime
		// position is used; this search does not check whether that area component is enabled.
		// When nothing matches, no area is set and Update skips the cullee.
		if (cullee.PreferredCullingArea)
		{
			cullee.SetCullingArea(cullee.PreferredCullingArea);
		}
		else
		{
			for (Int32 i = 0; i < sortedCullingAreas.Length; i++)
			{
				CullingArea ca = sortedCullingAreas[i];
			
				if (ca.IsInBounds(cullee.GetRuntimePosition()))
				{
					cullee.SetCullingArea(ca);
					break;
				}
			}
		}
	}

	public virtual CullingArea FindInCullingArea(Vector3 pos)
	{
		for (Int32 i = 0; i < sortedCullingAreas.Length; i++)
		{
			CullingArea ca = sortedCullingAreas[i];
			
			// The enabled here is the component's enabled flag, not the area's Enabled field read
			// in Awake.
			if (ca && ca.enabled && ca.IsInBounds(pos))
			{
				return ca;
			}
		}

		return null;
	}
	
	public virtual Transform GetRandomSpawnPoint()
	{
		GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
		// Random.Range with integer arguments excludes the upper bound, so any tagged object can
		// be chosen.
		return spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].transform;
	}

	public virtual Transform GetSavedSpawnPoint()
	{
		// A new GameObject is created on each call just to carry the saved position and rotation.
		// Missing values default to zero, and LoadCullingAreas replaces a spawn point at the
		// origin with a random one.
		GameObject tmp = new GameObject();
		Transform result = (Transform) tmp.GetComponent(typeof(Transform));
		result.position = gameDataManager.GetPlayerData("saved_position", Vector3.zero);		
		result.rotation = Quaternion.Euler(gameDataManager.GetPlayerData("saved_rotation", Vector3.zero));
		return result;
	}
	
	public virtual Transform GetLastLevelSpawnPoint()
	{
		GameObject tmp = new GameObject();
		Transform result = (Transform) tmp.GetComponent(typeof(Transform));
		
		String guid = gameDataManager.GetGUID(player.gameObject);
		
		// The lookup key is the player's GUID joined with the active scene name, so each scene
		// keeps its own last position.
		result.position = gameDataManager.GetPositionByGUID(guid + SceneManager.GetActiveScene().name);
		Vector3 rotation = gameDataManager.GetEulerAnglesByGUID(guid + SceneManager.GetActiveScene().name);
		
		result.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
		
		return result;
	}

	public virtual Boolean DidLoadCullees()
	{
		return loadedCullees;
	}

	public virtual IEnumerator LoadCullingAreas()
	{
		SceneManagerHelper sceneManagerHelper = null;
		
		if (Enabled)
		{
			if (!loadedCullees) LoadCullees();
		
			if (!playerManager) playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
			sceneManagerHelper = playerManager.GetSceneManagerHelper();
			MouseController mc = playerManager.GetMouseController();
			Rigidbody playerRigidbody = playerManager.GetPlayerRigidbody();
			// Gravity on the player's rigidbody is switched off before the spawn point is chosen.
			playerRigidbody.useGravity = false;
			
			// spawn handling for all culling areas
			if (GameDataManager.IsLevelPlayable())
			{
				Transform spawnPoint = null;	
				GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
			
				// The spawn type decides the spawn point: New looks for SpawnPointIntroduction,
				// Continue uses the saved position, GameLevel matches names, InEditor is for
				// testing and DreamLevel uses a custom position.
				if (sceneManagerHelper.GetSpawnType() == SpawnType.MainMenuNew)
				{
					for (Int32 i2 = 0; i2 < spawnPoints.Length; i2++)
					{
						if (spawnPoints[i2].name == "SpawnPointIntroduction")
						{
							spawnPoint = (Transform) spawnPoints[i2].GetComponent(typeof(Transform));
							break;
						}
					}
				} else
				if (sceneManagerHelper.GetSpawnType() == SpawnType.MainMenuContinue)
				{
					spawnPoint = GetSavedSpawnPoint();
				}
				else
				if (sceneManagerHelper.GetSpawnType() == SpawnType.GameLevel)
				{
					GameObject sp2 = null;
					
					// find spawn point by name if found in scene
					foreach (GameObject sp in spawnPoints)
					{
						sp2 = sp;
						// A custom spawn point name set on SceneManagerHelper takes priority over
						// every other match.
						if (!String.IsNullOrEmpty(SceneManagerHelper.CustomSceneSpawnPointName) && sp2.name == SceneManagerHelper.CustomSceneSpawnPointName)
						{
							spawnPoint = (Transform) sp2.GetComponent(typeof(Transform));
							break;
						}
					}
					
					if (!spawnPoint) 
					{
						foreach (GameObject sp in spawnPoints)
						{
							sp2 = sp;
							
							// For a last scene named Canyon this looks for SpawnPointCanyon.
							// Whichever of that name or SpawnPointVR comes first in the array is
							// taken.
							if (sp2.name == "SpawnPoint" + sceneManagerHelper.LastSceneName)
							{
								spawnPoint = (Transform) sp2.GetComponent(typeof(Transform));
								break;
							} else
							if (sp2.name == "SpawnPointVR")
							{
								spawnPoint = (Transform) sp2.GetComponent(typeof(Transform));
								break;
							}
						}
					
						// Falls back to the position stored for this scene under the player's
						// GUID.
						if (!spawnPoint) spawnPoint = GetLastLevelSpawnPoint();
					}
					
					// A stored is_dead value overrides every spawn point chosen above.
					if (gameDataManager.HasPlayerDataValue("is_dead"))
					{
						spawnPoint = GameObject.Find("SpawnPointTerminalRecoveryUnit").transform;
					}
				} else
				if (sceneManagerHelper.GetSpawnType() == SpawnType.InEditor)
				{
					// for dev testing
					Transform spawnPointIntro = null;
					
					// find spawn point by name
					for (Int32 z = 0; z < spawnPoints.Length; z++)
					{
						if (spawnPoints[z].transform.name == "SpawnPointIntroduction")
						{
							spawnPointIntro = spawnPoints[z].transform;
							break;
						}
					}
					
					if (spawnPointIntro) spawnPoint = spawnPointIntro;
					else
					spawnPoint = (Transform) spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length - 1)].GetComponent(typeof(Transform));
					
					// Once did_game_intro is stored, the editor spawn becomes the saved position
					// when the saved scene is the active one, and a random spawn point otherwise.
					if (gameDataManager.HasPlayerDataValue("did_game_intro"))
					{
						if (gameDataManager.HasPlayerDataValue("saved_scene_name"))
						{
							if (SceneManager.GetActiveScene().name == gameDataManager.GetPlayerData("saved_scene_name", String.Empty))
							{
								spawnPoint = GetSavedSpawnPoint();
							} else
							{
								spawnPoint = GetRandomSpawnPoint();
							}
						} else
						{
							spawnPoint = GetRandomSpawnPoint();
						}
					}
				}
				else
				if (sceneManagerHelper.GetSpawnType() == SpawnType.DreamLevel)
				{
					// A new GameObject serves as a spawn point at the custom dream position.
					GameObject newSpawnPoint = new GameObject();
					newSpawnPoint.transform.position = SceneManagerHelper.CustomSpawnPosition;
					
					spawnPoint = newSpawnPoint.transform;
				}
					
				// Spawn points at the origin, such as a saved position defaulted to zero, are
				// replaced by a random one. If no spawn type above matched, spawnPoint is still
				// null here and is replaced by a random one as well.
				if (!spawnPoint || spawnPoint.position == Vector3.zero)
				{
					// spawn at random
					spawnPoint = (Transform) spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length - 1)].GetComponent(typeof(Transform));
				}
				
				playerManager.ToSpawnPoint(spawnPoint);
			}
			
			// Enabled areas are initialized first, then those that were disabled in Awake. All of
			// them get the player.
			for (Int32 z = 0; z < sortedCullingAreas.Length; z++)
			{
				if (sortedCullingAreas[z].enabled) sortedCullingAreas[z].Initialize(player);
			}
			
			foreach (CullingArea ca in tmpDisabledCullingAreas)
			{
				ca.Initialize(player);
			}
			
			tmpDisabledCullingAreas.Clear();
			tmpDisabledCullingAreas = null;
			
			// Every area is hidden, and one frame passes before HandleCullingAreaSpawn shows only
			// the areas around the player.
			foreach (CullingArea ca in sortedCullingAreas) ca.SetCullingAreaState(CullingAreaState.Hide);

			yield return null;
			
			CullingArea spawn = HandleCullingAreaSpawn(player);
		}
		
		// This part also runs when Enabled is false, and then sceneManagerHelper is fetched
		// before SetSpawnType is reached.
		CullingTrigger[] cullingTriggers = (CullingTrigger[]) FindObjectsOfType(typeof(CullingTrigger));
		// Culling triggers are initialized whether or not Enabled is true.
		for (Int32 i = 0; i < cullingTriggers.Length; i++) cullingTriggers[i].Initialize();
		
		if (sceneManagerHelper == null) sceneManagerHelper = playerManager.GetSceneManagerHelper();
		// The spawn type is reset to GameLevel, so later loads use the GameLevel branch unless
		// something sets another type first.
		sceneManagerHelper.SetSpawnType(SpawnType.GameLevel);
		
		// prep
		StartCoroutine(WaitInitialized());

		if (PlayerManager.IsEditor) StartCoroutine(TestSpawnTransport());
		
		// Marks the areas dirty so the first Update after initialization applies every cullee's
		// state.
		SetCullingAreaWasModified();
	}

	public virtual CullingArea FindCullingArea(Vector3 pos)
	{
		foreach (CullingArea ca in sortedCullingAreas)
		{
			if (ca.enabled && ca.IsInBounds(pos))
			{
				return ca;
			}
		}
		
		return null;
	}

	public virtual IEnumerator TestSpawnTransport()
	{
		Int32 testCounter = 0;
		
		AudioManager audioManager = AudioManager.GetInstance();
		
		// Editor-only test loop: each J press moves the player to the next spawn point in array
		// order, wrapping back to index 0 after the last one.
		GameObject[] gos = GameObject.FindGameObjectsWithTag("SpawnPoint");
		if (gos != null && gos.Length > 0)
		{
			Debug.Log("CullingManager: found " + gos.Length + " tmp spawn points");
		
			while (true)
			{
				if (Input.GetKeyDown(KeyCode.J))
				{
					Transform t = (Transform) gos[testCounter].GetComponent(typeof(Transform));
					Debug.Log("CullingManager: jumping to " + t.name + " at index " + testCounter);
					
					testCounter++;
					
					if (testCounter == gos.Length) testCounter = 0;
					
					// The player is detached from any parent and kept across scene loads before it
					// is moved.
					player.parent = null;
					DontDestroyOnLoad(player.gameObject);
					
					playerManager.ToSpawnPoint(t);
					
					foreach (CullingArea ca in sortedCullingAreas) ca.SetCullingAreaState(CullingAreaState.Hide);

					// One frame passes between hiding all areas and handling the spawn, as in
					// LoadCullingAreas.
					yield return null;

					HandleCullingAreaSpawn(player);
					playerHelmet.ForceIndoorLevelDetection();

					audioFilterManager.HandleAudioFiltering();
				}
				yield return null;
			}
		} else
		Debug.Log("CullingManager: <color=red>no spawn points could be found for J key</color>");
	}

	// finds nearest culling areas if player isn't in any
	public virtual List<CullingArea> FindNearestVisibleCullingAreas(Transform t)
	{
		// Eight rays, along t's forward, back, left, right and the four diagonals, start 2 units
		// above t. They reach the camera's far clip plane and use its culling mask. Only hits
		// whose transform carries a CullingArea are kept, each area once.
		List<CullingArea> visibles = new List<CullingArea>();
	
		RaycastHit hit = default(RaycastHit);
		CullingArea ca = null;

		Vector3[] dir = new Vector3[] { 
			t.TransformDirection(Vector3.forward), 
			t.TransformDirection(Vector3.back),
			t.TransformDirection(Vector3.left),
			t.TransformDirection(Vector3.right),
			t.TransformDirection(Vector3.forward + Vector3.left),
			t.TransformDirection(Vector3.forward + Vector3.right),
			t.TransformDirection(Vector3.back + Vector3.left),
			t.TransformDirection(Vector3.back + Vector3.right)
		};
		
		Camera playerCamera = (Camera) player.Find("Neck/PlayerCamera").GetComponent(typeof(Camera));
		
		foreach (Vector3 dirDir in dir)
		{
			if (Physics.Raycast(t.position + Vector3.up * 2f, dirDir, out hit, playerCamera.farClipPlane, playerCamera.cullingMask))
			{
				ca = (CullingArea) hit.transform.GetComponent(typeof(CullingArea));
				if (ca)
				{
					Boolean found = false;
					foreach (CullingArea existing in visibles)
					{
						if (existing == ca) 
						{
							found = true;
							break;
						}
					}
				
					if (!found) visibles.Add(ca);
				}
			}
		}
		
		return visibles;
	}
	
	public virtual CullingArea HandleCullingAreaSpawn(Transform t)
	{
		// call players HandleCullingManagerSpawn() each time a culling area is spawned on
		playerManager.HandleCullingManagerSpawn();
		
		// Spawn handling only considers sorted areas whose component is enabled and that contain
		// the position.
		CullingArea found = FindInCullingArea(t.position);
		
		if (found)
		{
			// The area's seam lights and its named shadow render checks are turned on before the
			// area is shown.
			foreach (ExtSeamLight esl in found.GetExtSeamLights())
			{
				esl.TurnOn();
			}
			
			foreach (ShadowRenderCheck rc in found.GetShadowRenderChecks("OldLabLight1"))
			{
				rc.TurnOn();
			}
			
			foreach (ShadowRenderCheck rc in found.GetShadowRenderChecks("OldLabLight2"))
			{
				if (rc) rc.TurnOn();
			}
			
			foreach (ShadowRenderCheck rc in found.GetShadowRenderChecks("OldLabLight3"))
			{
				if (rc) rc.TurnOn();
			}
			
			foreach (ShadowRenderCheck rc in found.GetShadowRenderChecks("Floodlight1"))
			{
				if (rc) rc.TurnOn();
			}
			
			found.SetCullingAreaState(CullingAreaState.Show);
			
			// update helmet indoor/outdoor checks
			playerHelmet.Refresh();
			if (found.Indoors) found.SetPlayerIndoors();
			
			// handle doors and elevators which always enable inclusive culling areas on spawn regardless of area spawning on
			CullingDoorHandler spawnCdh = found.GetSpawnCullingDoorHandler();
			// A spawn door handler enables inclusive areas when the found area is one of its
			// inclusive areas, and exclusive ones otherwise. Without a handler, the first elevator
			// trigger reporting the player inside its inclusive areas enables them.
			if (spawnCdh)
			{
				if (spawnCdh.IsInclusiveCullingArea(found)) spawnCdh.EnableInclusiveCullingAreas();
				else spawnCdh.EnableExclusiveCullingAreas();
			} else
			{		
				CullingElevatorTrigger[] elevatorTriggers = (CullingElevatorTrigger[]) FindObjectsOfType(typeof(CullingElevatorTrigger));
				for (Int32 i = 0; i < elevatorTriggers.Length; i++)
				{
					if (elevatorTriggers[i].IsPlayerInInculsiveCullingAreas())
					{
						elevatorTriggers[i].EnableInclusiveCullingAreas();
						break;
					}
				}
			}
			
			// Areas linked to this one for player spawns are shown as well.
			foreach (CullingArea ca in found.GetEnabledOnPlayerSpawn())
			{
				if (ca) ca.SetCullingAreaState(CullingAreaState.Show);
			}
		} else
		{
			// can't just handle indoor state because we don't know which area we are in so must wait for player to 
			// enter an area (or enter a CullingTrigger)
			playerHelmet.ForceIndoorLevelDetection();
			
			// spawn is somewhere that a culling area doesn't support
			// so find nearest culling areas and enable them, they will deal with actual visibility
			List<CullingArea> nears = FindNearestVisibleCullingAreas(t);
			// For each area hit by the rays, its linked spawn areas are shown before the area
			// itself.
			foreach (CullingArea ca in nears)
			{
				foreach (CullingArea ca2 in ca.GetEnabledOnPlayerSpawn())
				{
					ca2.SetCullingAreaState(CullingAreaState.Show);
				}
				
				ca.SetCullingAreaState(CullingAreaState.Show); 
			}
		}
		
		return found;
	}

	// prep waiting for initialized cullees
	public virtual IEnumerator WaitInitialized()
	{
		// prep
		yield return new WaitForSeconds(0.1f);
		
		// The 0.1 second wait above is the only delay before Update may start applying area
		// states.
		initialized = true;
	}

	//Required by UnityScript converter
	public virtual void Main() {}
}
